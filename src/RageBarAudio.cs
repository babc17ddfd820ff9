/*
 * Plays the rage bar clip on demand and follows the game state. When play leaves preLaunch it
 * stops the audio and destroys the arrow keys object five seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RageBarAudio : MonoBehaviour {

	public AudioClip clip;
    public GameObject arrowKeysObject;
	
	private AudioSource audioSource;
	private Image image;
	private bool playing;

	// Use this for initialization
	void Awake () {
        // A stored "treetarget" of 1 hides the arrow keys object from the start.
        if (PlayerPrefs.GetInt("treetarget") == 1)
        {
            arrowKeysObject.SetActive(false);
        }
        audioSource = GetComponent<AudioSource>();
		image = GetComponent<Image>();
        audioSource.volume = 1f;

	}
	
	// Update is called once per frame
	void Update () {

		// Entering preLaunch only sets the flag; the stop runs once, on the first frame outside
		// it.
		if (!playing && GameManager.instance.currentState == GameManager.GameState.preLaunch)
        {
			playing = true;
		} else if (playing && GameManager.instance.currentState != GameManager.GameState.preLaunch) 
        {
			playing = false;
			audioSource.Stop();
			Destroy(arrowKeysObject.gameObject, 5);
		}
	}

	IEnumerator DestroyArrowKeys (){
        yield return new WaitForSeconds(5);
        arrowKeysObject.SetActive(false);
        enabled = false;
    }
    public float soundInterval = 0.1f;
	private float soundTimer;
	public void PlaySound(){
		audioSource.PlayOneShot(clip);
	}
}
