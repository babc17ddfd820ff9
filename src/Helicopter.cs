using UnityEngine;

public class Helicopter : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Drops the net.
	/// </summary>
	public void DropNet()
	{
		// Forwards to GameManager, which uses the helicopter it last spawned.
		GameManager.instance.DropNet();
	}
}
