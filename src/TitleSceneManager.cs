/*
 * Title screen controller. It registers itself as instance, caps the frame rate at 30, and starts
 * the music on the Fade object half a second later. Buttons play click sounds, open help and
 * toggle a global mute. Starting the game saves a flag, waits 0.25 s, sets up first-run
 * PlayerPrefs and fades into the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleSceneManager : MonoBehaviour {

    public AudioClip mSoftClick;
    public AudioClip mLoudClick;
    public AudioClip mTickClick;
    public AudioClip mHover;
    public AudioClip mUnhover;
    public static TitleSceneManager instance;
    public Sprite mAudioOn;
    public Sprite mAudioOff;
    private bool mIsMuted;

    public SpriteState mAudioOnState;
    public SpriteState mAudioOffState;

    public AudioSource mMusic;

    void Awake()
    {
        instance = this;
        Application.targetFrameRate = 30;
        // Invoke finds turnOnMusic and LoadGame by name, so renaming them silently stops these
        // calls.
        Invoke("turnOnMusic", 0.5f);
    }

    void turnOnMusic()
    {
        if (Fade.instance)
        {
            Fade.instance.gameObject.audio.Play();
            // The Fade object's audio starts and its volume is tweened to 1 over one second; with
            // no Fade instance there is no music.
            iTween.AudioTo(Fade.instance.gameObject, 1, 1, 1);
        }
    }

    public void PlayLoudClick()
    {
        audio.PlayOneShot(mSoftClick);
    }

    public void PlaySoftClick()
    {
        audio.PlayOneShot(mTickClick);
    }

    public void PlayGame()
    {
        PlayLoudClick();
        if (PlayerPrefs.GetInt("treetarget") == 1)
        {
            PlayerPrefs.SetInt("startwithupgrade",1);
        }
        Invoke("LoadGame", 0.25f);
    }

    public void LoadGame()
    {
        // GetInt returns 0 for a missing key, so this block runs on the first launch and sets
        // StudsCollected and CurrentGoal to zero.
        if (PlayerPrefs.GetInt("FirstTime") == 0)
        {
            Debug.Log("FirstTime");
            PlayerPrefs.SetInt("FirstTime", 1);
            PlayerPrefs.SetInt("StudsCollected", 0);
            PlayerPrefs.SetInt("CurrentGoal", 0);
        }
        if (Fade.instance)
        {
            // Without a Fade instance, nothing loads.
            Fade.instance.FadeAndLoad("JurassicWorldLevel");
        }
    }

    public void OpenHelp()
    {
        PlaySoftClick();
        HelpManager.Instance.OpenHelp();
    }

    public void HoverSound()
    {
        audio.PlayOneShot(mHover, 1.0f);
    }

    public void UnhoverSound()
    {
        audio.PlayOneShot(mUnhover, 1.0f);
    }

    public void MuteSound(GameObject btn)
    {
        mIsMuted = !mIsMuted;
        if (mIsMuted)
        {
            AudioListener.volume = 0;
            // Both the button and its parent need an Image, since each gets the sprite.
            btn.GetComponent<Image>().sprite = mAudioOff;
            btn.transform.parent.GetComponent<Image>().sprite = mAudioOff;
            btn.GetComponent<Button>().spriteState = mAudioOffState;
        }
        else
        {
            AudioListener.volume = 1;
            btn.GetComponent<Image>().sprite = mAudioOn;
            btn.transform.parent.GetComponent<Image>().sprite = mAudioOn;
            btn.GetComponent<Button>().spriteState = mAudioOnState;
        }
    }
}
