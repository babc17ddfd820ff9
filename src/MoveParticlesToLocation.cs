/*
 * Steers every live particle toward the dinosaur's position offset by (0, 2, 3) at a fixed speed,
 * and destroys itself after half a second.
 */
using UnityEngine;

public class MoveParticlesToLocation : MonoBehaviour {

	public Transform target;

	public float mVelocityFactor;

	// Use this for initialization
	void Start () 
	{
		target = GameManager.instance.mCurrentDinoGO.transform;
		Destroy(gameObject,.5f);
	}
	
	// Update is called once per frame
	void Update () 
	{

		// GetParticles returns how many it copied; only that many are steered and written back.
		ParticleSystem.Particle[] arr = new ParticleSystem.Particle[GetComponent<ParticleSystem>().particleCount + 1];
		int length = GetComponent<ParticleSystem>().GetParticles(arr);
		for (int i = 0 ; i < length ; i++) {
			arr[i].velocity = Vector3.Normalize(target.position + new Vector3(0,2,3) - arr[i].position) * mVelocityFactor;

		}
		GetComponent<ParticleSystem>().SetParticles(arr, length);
	}
}
