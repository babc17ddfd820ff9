using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour {


	public List<GameObject> mGroundSegments;

	/// <summary>
	/// Starts at 1 because Start enables segments 0 and 1.
	/// </summary>
	private int mCurrentIndex = 1;

	public List<GameObject> mGroundGo;


	// Use this for initialization
	void Start () 
	{
		// Rebuilt from the children in hierarchy order. At least two children are required.
		mGroundSegments.Clear();

		//iterate through the ground children and get the prefabs
		for(int i = 0; i < transform.childCount; i ++)
		{
			//add them to the list
			mGroundSegments.Add(transform.GetChild(i).gameObject);
		}

		mGroundSegments[0].gameObject.SetActive(true);
		mGroundSegments[0].transform.GetChild(0).gameObject.SetActive(true);
		mGroundSegments[1].gameObject.SetActive(true);
		mGroundSegments[1].transform.GetChild(0).gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		//we need at least one segment behind us
		if(mCurrentIndex < mGroundSegments.Count-1)
		{
			// Enables the next segment once the dinosaur passes the current one's z. This moves at
			// most one step per frame and never disables segments.
			if(GameManager.instance.mCurrentDinoGO.transform.position.z > mGroundSegments[mCurrentIndex].transform.position.z)
			{

				mCurrentIndex ++;
				//need to make the switch 

				mGroundSegments[mCurrentIndex].SetActive(true);
				mGroundSegments[mCurrentIndex].transform.GetChild(0).gameObject.SetActive(true);
				

			}

		}

	}
}
