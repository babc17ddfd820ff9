/*
 * Central game audio. A shared instance holds the clip lists and plays one-shots through its own
 * AudioSource, with pitch tied to Time.timeScale, and plays a looping clip through audio2. It
 * fades music in with iTween value tweens, fades scene sources out, and toggles a global mute that
 * swaps the mute button's sprites. Ambient music starts fading in one second after Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

	public static SoundManager instance;

    //Ubiquitous UI sounds
    public AudioClip mLoudClick;
    public AudioClip mSoftClick;
    public AudioClip mHover;

    //Dino Steps
    public List<AudioClip> mBigFootSteps;
    public List<AudioClip> mSmallFootSteps;

    //Obstacles
    public List<AudioClip> mFenceBreaks;
    public Vector2 mFenceBreakVol;
    public Vector2 mFenceBreakPitch;
    public List<AudioClip> mTreeBreaks;
    public Vector2 mTreeBreakVol;
    public Vector2 mTreeBreakPitch;

    //Studs
    public List<AudioClip> mStudPickup;
    public Vector2 mStudPickupVol;
    public Vector2 mStudPickupPitch;

    //Dino Growls
    public AudioClip mBigDinoGrowl;
    public AudioClip mSmallDinoGrowl;

    //Electrical Generator
    public AudioClip mElectricalFuse;
    public AudioClip mElectricalShort;
    public AudioClip mNetDrop;

    //Stingers
    public AudioClip mStingerUpgrader;
    public AudioClip mStingerFail;

    //Audio On/Off Button
    public bool mIsMuted;
    public Sprite mAudioOn;
    public Sprite mAudioOff;

    public SpriteState mAudioOnState;
    public SpriteState mAudioOffState;
    
    //Music
    public AudioSource mAmbientMusic;
    public float mAmbientVol;
    public AudioSource mBackgroundMusic;
    public float mBackgroundVol;
	public AudioSource mMenuMusic;
	public float mMenuVol;
    [Range(0.0f, 5.0f)]
    public float mAudioTweenTime = 0;


	// Use this for initialization
	void Start () {
		// This is set in Start, so code that runs before this Start sees a null instance.
		instance = this;
        Invoke("tweenAmbientMusicUp",1.0f);

        if (AudioListener.volume == 0)
        {
            // Toggling shows an already silent listener on the button. This relies on mIsMuted
            // being false here, so that the toggle lands on the muted branch.
            MuteSound(mMuteBtn);
        }
	}

    public void TweenAllSoundsDown()
    {
        AudioSource[] sources = FindObjectsOfType<AudioSource>();
        foreach (AudioSource a in sources)
        {
            iTween.AudioTo(a.gameObject, 0, 1, 0.5f);
        }
    }
	
    void tweenAmbientMusicUp()
    {
        mAmbientMusic.Play();
        // iTween calls the "onupdate" method by name each step, so renaming changeAmbientAudio or
        // its siblings silently stops the fade. Volume rises from 0 to the target over
        // mAudioTweenTime.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", mAmbientVol, "time", mAudioTweenTime, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "changeAmbientAudio", "onupdatetarget", gameObject));
    }
    void tweenBackgroundMusicUp()
    {
        mBackgroundMusic.Play();
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", mBackgroundVol, "time", mAudioTweenTime, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "changeBackgroundAudio", "onupdatetarget", gameObject));
    }

    public void TweenSoundsDown()
    {
        AudioSource[] sources = FindObjectsOfType<AudioSource>();
        foreach (AudioSource a in sources)
        {
            // Sources on objects named exactly UpgradeManager, Managers or SoundManager keep their
            // volume, so renaming those objects changes what fades.
            if ((a.gameObject.name != "UpgradeManager") && (a.gameObject.name != "Managers") && (a.gameObject.name != "SoundManager"))
            {
                iTween.AudioTo(a.gameObject, 0, 1, 0.5f);
            }
        }
    }

    public void TweenMenuMusicUp(float _delay)
    {
        mMenuMusic.Play();
        // Play starts at once, and the fade from 0 begins only after _delay seconds.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", mMenuVol, "time", mAudioTweenTime, "delay",_delay, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "changeMenuAudio", "onupdatetarget", gameObject));
    }
	
    void changeAmbientAudio(float _volume)
    {
        mAmbientMusic.volume = _volume;
    }
    void changeBackgroundAudio(float _volume)
    {
        mBackgroundMusic.volume = _volume;
    }
	void changeMenuAudio(float _volume)
    {
		mMenuMusic.volume = _volume;
	}

    public void PlayClip(AudioClip _clip, float vol)
    {
        // Pitch follows Time.timeScale, so one-shots slow down with the game. Example: timeScale
        // 0.5 with _pitch 1.2 gives 0.6. The setting is on the shared source, so it also affects
        // one-shots still playing.
        audio.pitch = Time.timeScale;
        audio.PlayOneShot(_clip,vol);
    }
    public void PlayClip(AudioClip _clip, float vol, float _pitch)
    {
        audio.pitch = Time.timeScale * _pitch;
        audio.PlayOneShot(_clip, vol);
    }
    public void PlayClipLooping(AudioClip _clip, float vol)
    {
        // Whether the clip repeats depends on audio2's own loop setting, which is not set here.
        audio2.clip = _clip;
        audio2.volume = vol;
        audio2.Play();
    }

    public AudioSource audio2;

    public void MuteSound(GameObject btn)
    {
        // Sets the global AudioListener volume to 0 or 1. btn needs a Button and a first child
        // with an Image.
        mIsMuted = !mIsMuted;
        if (mIsMuted)
        {
            AudioListener.volume = 0;
            btn.transform.GetChild(0).GetComponent<Image>().sprite = mAudioOff;
            btn.GetComponent<Button>().spriteState = mAudioOffState;
        }
        else
        {
            AudioListener.volume = 1;
            btn.transform.GetChild(0).GetComponent<Image>().sprite = mAudioOn;
            btn.GetComponent<Button>().spriteState = mAudioOnState;
        }
    }
    public GameObject mMuteBtn;

    public AudioClip mFillSound;
    public AudioClip mCageSound;
    public AudioClip mBiteSound;
}
