/*
 * LoadLevel saves the target level in a static field and opens the Loading scene, while Start
 * loads the saved level asynchronously and Update shows its progress in the bar.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AutoLoader : MonoBehaviour {

	private int loader;
	AsyncOperation loadOp;
	public Image progressBar;
	public static Image mFadeImage;
	public static string LevelToLoad;

	public static AutoLoader instance;

	IEnumerator Start()
	{
		loadOp = Application.LoadLevelAsync (LevelToLoad);
		yield return loadOp;
	}

	void Awake () {
		instance = this;
	}

	void Update () 
	{
		progressBar.fillAmount = loadOp.progress;
	}

	public static void LoadLevel(string level)
	{
		// The field is static so the value survives the scene change.
		LevelToLoad = level;
		Application.LoadLevel ("Loading");
	}

}
