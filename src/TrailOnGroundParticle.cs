/*
 * Wraps the particle system on this object so callers can tint it and start or stop it.
 */
using UnityEngine;

public class TrailOnGroundParticle : MonoBehaviour {
	private ParticleSystem m_ParticleSystem;

	// Use this for initialization
	void Awake () {
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}

	public void SetColor(Color color) {
		m_ParticleSystem.startColor = color;
	}

	public void OnGroundStart() {
		m_ParticleSystem.Play();
	}
	public void OnGroundStop() {
		m_ParticleSystem.Stop();
	}
	
}
