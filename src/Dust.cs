/*
 * Starts its particle system with a random seed and, every frame, moves it to one unit beyond the
 * camera's right screen bound, leaving y and z unchanged.
 */
using UnityEngine;

public class Dust : MonoBehaviour 
{
    // Use this for initialization
	void Start () 
    {
        Play();
	}

    private void Update()
    {
        float screenX = GameCamera.Singleton.BoundScreenMaxX;
        Vector3 pos = transform.position;
        pos.x = screenX + 1;
        transform.position = pos;
    }
    

    public void Play()
    {
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();
        particleSystem.randomSeed =  (uint)Random.Range(0, int.MaxValue);
        particleSystem.Play();
    }

    public void Stop()
    {
        ParticleSystem particleSystem = GetComponent<ParticleSystem>();
        particleSystem.Stop();
    }
}
