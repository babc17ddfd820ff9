/*
 * Rebuilds the player's dinosaur from part choices saved in PlayerPrefs under BodyCurrent,
 * LegsCurrent and HeadCurrent. A body index above 2 picks the large prefab and anything else picks
 * the small one. The prefab is spawned at the pose of GameManager's current dinosaur and every
 * mesh part is hidden. Parts are then re-shown when their first four characters match the chosen
 * prefix and their name ends in a part suffix. The result replaces GameManager's dinosaur and
 * controller, and is cloned as an inactive, frozen icon copy on layer 4 with a posed icon camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinosaurCustomizerManager : MonoBehaviour {
    [Range (1, 4)]	public int mCurrentLegs;
	[Range (1, 4)]	public int mCurrentBody;
	[Range (1, 4)]	public int mCurrentHead;
	
	/// <summary>
	/// Indexed directly by the saved part numbers, and each entry is compared to the first four
	/// characters of a part name, so only four-character entries can ever match.
	/// </summary>
	public List<string> mDinoPrefixes;
	
	public GameObject mLargeDinosaurGO;
	public GameObject mSmallDinosaurGO;
	
	public List<GameObject> mDinoParts;
	
	public Vector3 mSmallDinoColliderPos;
	
	public GameObject mIdleDino;
	
	/// <summary>
	/// Assigned in Start, so any script reading it before this Start has run sees null.
	/// </summary>
	public static DinosaurCustomizerManager instance;	

	/// <summary>
	/// Needs GameManager.instance and UIManager.instance to be set already, because
	/// LoadDinosaurParts uses both.
	/// </summary>
	void Start () {
        instance = this;
		LoadDinosaurParts();
	}

	void LoadDinosaurParts (){
		GameObject tempDinosaur;

		// PlayerPrefs.GetInt returns 0 for a missing key, so with no saved body the small prefab
		// is used and getDinoPrefix reads index 0.
		if(PlayerPrefs.GetInt("BodyCurrent") > 2){
			tempDinosaur = Instantiate(mLargeDinosaurGO, GameManager.instance.mCurrentDinoGO.transform.position, GameManager.instance.mCurrentDinoGO.transform.rotation) as GameObject;

			mDinoParts.Clear();

			// Only this large branch skips children named "Cube", so they stay active; the small
			// branch collects every renderer.
			foreach(MeshRenderer tempMesh in tempDinosaur.GetComponentsInChildren<MeshRenderer>()){
				if(tempMesh.gameObject.name != "Cube"){
					mDinoParts.Add(tempMesh.gameObject);
				}
			}

			// Hiding everything first means only the parts matched below end up visible.
			for(int i = 0; i < mDinoParts.Count; i++){
				mDinoParts[i].SetActive(false);
			}

			for(int i=0; i < mDinoParts.Count; i++){
				// Every part name must be at least four characters long, or Substring throws.
				// Example: if the body prefix is "ABCD", then "ABCD_TAIL" is shown, but
				// "ABCD_LEG_LEFT" is left to the legs check.
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("BodyCurrent"))){
					// Each length guard stops Substring from getting a negative start index for
					// names shorter than the suffix.
					if((mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4) == "BODY") || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4) == "TAIL" || (mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8) == "ARM_LEFT" || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9) == "ARM_RIGHT")))){
						mDinoParts[i].SetActive(true);
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("LegsCurrent"))){
					if((mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8) == "LEG_LEFT" || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9) == "LEG_RIGHT"))){
						mDinoParts[i].SetActive(true);
					}
					// This runs for every part whose prefix matches, whatever its suffix. A leg
					// index of 1 or 2 moves the collider center to mSmallDinoColliderPos.
					if(PlayerPrefs.GetInt("LegsCurrent") < 3){
						tempDinosaur.GetComponent<CapsuleCollider>().center = mSmallDinoColliderPos;
					}
				}
				// The body, legs and head checks are independent, so one part can be re-shown by
				// more than one of them when prefixes coincide.
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("HeadCurrent"))){
					if((mDinoParts[i].name.Length > 3 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 3) == "JAW" || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4) == "HEAD"))){
						mDinoParts[i].SetActive(true);
					}
				}
			}
		}else{
			// Same matching as the large branch, except that no parts are excluded by name.
			tempDinosaur = Instantiate(mSmallDinosaurGO, GameManager.instance.mCurrentDinoGO.transform.position, GameManager.instance.mCurrentDinoGO.transform.rotation) as GameObject;

			mDinoParts.Clear();
						
			foreach(MeshRenderer tempMesh in tempDinosaur.GetComponentsInChildren<MeshRenderer>()){
				mDinoParts.Add(tempMesh.gameObject);
			}
			
			for(int i = 0; i < mDinoParts.Count; i++){
				mDinoParts[i].SetActive(false);
			}
			
			for(int i=0; i < mDinoParts.Count; i++){
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("BodyCurrent"))){
					if((mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4) == "BODY") || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4) == "TAIL" || (mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8) == "ARM_LEFT" || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9) == "ARM_RIGHT")))){
						mDinoParts[i].SetActive(true);
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("LegsCurrent"))){
					if((mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8) == "LEG_LEFT" || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9) == "LEG_RIGHT"))){
						mDinoParts[i].SetActive(true);
					}
					if(PlayerPrefs.GetInt("LegsCurrent") < 3){
						tempDinosaur.GetComponent<CapsuleCollider>().center = mSmallDinoColliderPos;
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("HeadCurrent"))){
					if((mDinoParts[i].name.Length > 3 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 3) == "JAW" || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4) == "HEAD"))){
						mDinoParts[i].SetActive(true);
					}
				}
			}
		}

		// The new dinosaur has already copied the old one's position and rotation, so the old one
		// can be destroyed now.
		Destroy(GameManager.instance.mCurrentDinoGO);

		tempDinosaur.GetComponent<Animator>().applyRootMotion=false;
		GameManager.instance.mCurrentDinoGO = tempDinosaur;
		GameManager.instance.mCurrentDinoController = tempDinosaur.GetComponent<DinosaurController>();

		// Cloned after the part visibility is set, so the icon copy shows the same parts; it is
		// placed at the world origin.
		mIdleDino = Instantiate(GameManager.instance.mCurrentDinoGO, new Vector3(0, 0, 0), GameManager.instance.mCurrentDinoGO.transform.rotation) as GameObject;

        Camera tempCam = UIManager.instance.mCameraIcon.GetComponent<Camera>();

        // Detaches the icon camera and makes it render straight to the screen, clearing only
        // depth, with depth 0.
        tempCam.transform.parent = null;
        tempCam.fieldOfView = 40;
        tempCam.clearFlags = CameraClearFlags.Depth;
        tempCam.targetTexture = null;
        tempCam.depth = 0;

        // Uses the same body threshold as the prefab choice, so the icon animator and camera pose
        // match the prefab size.
        if (PlayerPrefs.GetInt("BodyCurrent") > 2)
        {
            mIdleDino.GetComponent<Animator>().runtimeAnimatorController = GameManager.instance.mLargeDinoIconController;
            tempCam.transform.position = new Vector3(1.76f, 2.13f, 8.18f);
            tempCam.transform.localEulerAngles = new Vector3(349, 215, 0.5f);
        }
        else {
            mIdleDino.GetComponent<Animator>().runtimeAnimatorController = GameManager.instance.mSmallDinoIconController;
            tempCam.transform.position = new Vector3(1.57f, 1.23f, 6.31f);
            tempCam.transform.localEulerAngles = new Vector3(343, 219, 351);
        }	

		// Turning off the controller and gravity keeps the icon copy still.
		mIdleDino.GetComponent<DinosaurController>().enabled=false;
		mIdleDino.rigidbody.useGravity=false;
		mIdleDino.layer=4;

		// Layer is set on every descendant, since setting it on the root alone does not change the
		// children.
		foreach(Transform child in mIdleDino.GetComponentsInChildren<Transform>()){
			child.gameObject.layer=4;
		}

		mIdleDino.SetActive(false);
	}
	
	
	
	/// <summary>
	/// There is no bounds check; an index outside mDinoPrefixes throws ArgumentOutOfRangeException.
	/// </summary>
	public string getDinoPrefix(int _prefixNum){
		return mDinoPrefixes[_prefixNum];
	}
}
