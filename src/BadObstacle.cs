using UnityEngine;

/// <summary>
/// An obstacle that costs the dinosaur a share of its maximum rage when it runs into it, once.
/// Once the gyroball has disabled it (Obstacle.OnTriggerEnter), it pays out like a normal obstacle
/// instead.
/// </summary>
public class BadObstacle : MonoBehaviour {

	public bool mHasBeenHit = false;
	public bool mHasBeenDisabled = false;

	[Range(0.0f, 100.0f)]
	public float rageDecreasePercentageOfMax = 0;

	/// <summary>
	/// Obstacle.OnBecameVisible switches the trigger back on when the obstacle wakes; one that has
	/// already cost rage or been disabled keeps it off, so it stays harmless.
	/// </summary>
	public void BecameVisible()
	{
		if (mHasBeenHit || mHasBeenDisabled)
		{
			GetComponent<Collider>().enabled = false;
		}
	}
}
