/*
 * Persistent fader that animates the alpha of a black Image on its first child over about one
 * second. FadeAndLoad fades to black, then calls AutoLoader.LoadLevel. Each loaded level clears
 * the fading flag and fades back in, except "Loading", which turns transparent at once. FadeOut
 * and FadeIn run the same ramps without loading or checking the flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Fade : MonoBehaviour {	
	public static Fade instance;
	
	/// <summary>
	/// Blocks a second FadeAndLoad during a fade; it is cleared only in OnLevelWasLoaded.
	/// </summary>
	bool mIsFading;
	Image mFadeImage;

	void Awake () {
		instance = this;

		// Requires the first child to carry an Image.
		mFadeImage = transform.GetChild(0).GetComponent<Image>();
		DontDestroyOnLoad(gameObject);
	}

	void OnLevelWasLoaded () {
		mIsFading = false;

		if(Application.loadedLevelName == "Loading"){
			mFadeImage.color = new Color(0, 0, 0, 0f);
		}else{
			StartCoroutine(FadeFromBlackCo());
		}
	}

	public void FadeAndLoad (string _level) {
		if(mIsFading) return;
		StartCoroutine(FadeAndLoadCo(_level));
	}

	IEnumerator FadeAndLoadCo (string _level) {
		mIsFading = true;

		float alpha = 0;
		float t = 0;
		// Alpha is only written while t < 1, so the last frame written stays just below full, e.g.
		// 0.98 when t is 0.98.
		while(t < 1f){
			Color newColor = new Color(0, 0, 0, Mathf.Lerp(alpha, 1, t));
			mFadeImage.color = newColor;
			yield return null;
			t += Time.deltaTime / 1f;
		}

		AutoLoader.LoadLevel(_level);
	}

	IEnumerator FadeFromBlackCo () {
		float alpha = 1;
		float t = 0;
		while(t < 1f){
			// Mirrors the fade-out, so the last alpha written stays just above 0.
			Color newColor = new Color(0, 0, 0, Mathf.Lerp(alpha, 0, t));
			mFadeImage.color = newColor;
			yield return null;
			t += Time.deltaTime / 1f;
		}
	}
	
	public void FadeOut () {
		StartCoroutine(FadeOutCo());
	}

	IEnumerator FadeOutCo () {
		float alpha = 0;
		float t = 0;
		while(t < 1f){
			Color newColor = new Color(0, 0, 0, Mathf.Lerp(alpha, 1, t));
			mFadeImage.color = newColor;
			yield return null;
			t += Time.deltaTime / 1f;
		}
	}

	public void FadeIn () {
		StartCoroutine(FadeInCo());
	}

	IEnumerator FadeInCo () {
		float alpha = 1;
		float t = 0;
		while(t < 1f){
			Color newColor = new Color(0, 0, 0, Mathf.Lerp(alpha, 0, t));
			mFadeImage.color = newColor;
			yield return null;
			t += Time.deltaTime / 1f;
		}
	}
}
