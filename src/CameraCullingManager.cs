/*
 * Gives layer 12 a 100-unit cull distance; zero entries use the far clip plane.
 */
using UnityEngine;

public class CameraCullingManager : MonoBehaviour {

	// Use this for initialization
	void Awake () {

		float[] range = new float [32];

		range[12] = 100;

		gameObject.GetComponent<Camera>().layerCullDistances = range;

	}
}
