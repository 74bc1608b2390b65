/*
 * Plays a sound when a sweep is about to happen, if audio effects are on, and particles when it
 * happens.
 */
using UnityEngine;

public class SweepEffect : MonoBehaviour {
	public ParticleSystem m_ParticleSystem; 
	public AudioSource m_AudioSource;


	void OnAboutToSweep(ShuttlePawn pawn) {
		if(GameMusic.Instance().bPlayAudioEffect) {
			m_AudioSource.Play();
		}
	}

	void OnSweep(ShuttlePawn pawn) {
		m_ParticleSystem.Play();
	}
}
