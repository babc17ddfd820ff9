/*
 * Keeps the analytics object alive across scenes, then waits four seconds and fades into the title
 * scene.
 */
using UnityEngine;
using System.Collections;

public class InitialLoadingMananger : MonoBehaviour {

    public GameObject logos1;
    public GameObject googleAnalyticsObject;


    void Start()
    {
        DontDestroyOnLoad(googleAnalyticsObject);
        LoadNextScene();
    }

    void LoadSecondLogos()
    {
        StartCoroutine(LoadSecondLogosWithDelay(2));
    }

    /// <summary>
    /// Fades out after the delay, hides the first logos during a one-second gap, fades back in,
    /// then starts the four-second wait before the title scene.
    /// </summary>
    IEnumerator LoadSecondLogosWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        Fade.instance.FadeOut();
        yield return new WaitForSeconds(1);
        logos1.SetActive(false);
        Fade.instance.FadeIn();

        LoadNextScene();
        
    }
    
    void LoadNextScene()
    {
        StartCoroutine(LoadNextSceneWithDelay(4));
    }

    IEnumerator LoadNextSceneWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        //finally load the title scene after the delay
        Fade.instance.FadeAndLoad("TitleScene");
    }
  
}
