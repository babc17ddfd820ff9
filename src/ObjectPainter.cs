using UnityEngine;

//!
//! This class can be used to paint objects in a 3D scene.
//!

public class ObjectPainter : MonoBehaviour{

	//!
	//! Reference to the gameobject that we want to place (could come from prefab).
	//!
	public GameObject objectToPaint;

	//!
	//! Scale the object in a uniform way ?
	//!
	public bool uniformScale = false;

	//!@{ 
	//! Instantiated object will have random rotation / scale between min & max values
	public Vector3 minRotation = Vector3.zero;
	public Vector3 maxRotation = Vector3.zero;
	/// <summary>
	/// Scale bounds default to one and rotation bounds to zero, so there is no variation until
	/// these bounds are widened.
	/// </summary>
	public Vector3 minScale = Vector3.one;
	public Vector3 maxScale = Vector3.one;
	//!@}

	
}
