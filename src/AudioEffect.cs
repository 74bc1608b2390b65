/*
 * Plays a clip and destroys its GameObject on any frame the source is missing or silent.
 */
using UnityEngine;

public class AudioEffect : MonoBehaviour 
{
	public AudioSource m_AudioSource;
	
	public void PlayEffect(AudioClip clip)
	{
		m_AudioSource.clip = clip;
		m_AudioSource.Play();
	}
	
	void Update()
	{
		if(m_AudioSource == null || m_AudioSource.isPlaying == false) Destroy(gameObject);
	}
}
