/*
 * Runs the in-game HUD and the screens around a run. Each frame it copies rage, studs and points
 * from GameManager into the HUD. It also steps through the pre-game panel, the tutorial video, the
 * end-of-run results, upgrade purchases and the credits as chains of iTween tweens. The steps are
 * linked by string-named "onupdate"/"oncomplete" callbacks and by Invoke, so renaming a private
 * method silently breaks its chain. ShowBeginningScreen leads to TweenBeginning, startGame,
 * ChangeGameStateToStart, then ShowVideo or TurnOnHud. ShowEndGameScreen leads to
 * animateEndGamePanel, TurnOnObj, moveDinoParts and hideDinoPart, with animateUpgrades scheduled
 * after them. Progress is kept in PlayerPrefs keys that other managers read too.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Start rather than Awake, so it is null until this component's Start has run.
    /// </summary>
    public static UIManager instance;

    public RectTransform mCanvasRect;

    public Camera mUICamera;

    public GameObject mCreditsCanvasGO;
    public GameObject mCreditsCameraGO;
    public GameObject mCreditsCameraManGO;
    public GameObject mVideoTextureCubeGO;
    public GameObject mVideoFrameGO;
    public GameObject mLetterBoxBackgroundGO;

    public Image mRageBackgroundSprite;
    public Image mRageFillSprite;
    public Text mStudsLabel;
    public Image mStudsSprite;
    public GameObject mStudGO;
    public Text mPointsLabel;
    public GameObject mEndGamePanel;
    public GameObject mEndGamePanelOnTop;
    public GameObject mEndGamePanel2;
    public GameObject mEndGameCreditsBackground;
    [Range(0, 3)]
    public float mEndGamePanelTweenDownTime = 0;
    public Text mEndGameStudsCollectedLabel;
    public Text mEndGameDestructionLabel;
    public Animator mKeyboardAnim;

    /// <summary>
    /// Stud count the HUD shows. It trails GameManager.mCurrentStuds: the count-up tween in
    /// AddStuds moves it through addUpStuds, and Update copies it into mStudsLabel.
    /// </summary>
    public int mDisplayedStuds = 0;
    /// <summary>
    /// Base delay before the results panels drop in ShowEndGameScreen; mEndGameDelayOffset is
    /// subtracted from it everywhere it is used.
    /// </summary>
    public float mDelayEndGame;
    public float mDelayEndGameCreditsAddedTime = 15;
    public float mDelayEndGameSuccess;
    private float mRageToDisplay = 0;

    /// <summary>
    /// Goal markers revealed by TurnOnObj after a successful run, chosen by
    /// GameManager.mPreviousGoal.
    /// </summary>
    public Image mFirstGoalDot, mSecondGoalDot, mThirdGoalDot;


    public bool UIStudVariables__________________________;
    [Range(0, 1)]
    public float mStudCountUpTimer;
    [Range(0, 3)]
    public float mStudLabelScaleToSize;
    [Range(0, 1)]
    public float mStudLabelScaleTime;
    [Range(0, 2)]
    public float mStudSpriteScaleToSize;
    [Range(0, 1)]
    public float mStudSpriteScaleTime;
    [Range(0, 3)]
    public float mStudMovetoUITime;
    [Range(0, 1)]
    public float mStudSpriteScaleTimeDown;
    [Range(0, 1)]
    public float mStudLabelScaleTimeDown;
    [Range(0, 1)]
    public float mStudSpriteScaleDelayTimeDown;
    [Range(0, 1)]
    public float mStudLabelScaleDelayTimeDown;

    [Range(0, 5)]
    public float mRageStartTimer;

    private Vector3 mstartpos;

    public float mCurrentTweenValue = 0;
    public float mNextTweenValue = 0;

    public MeshRenderer mMapSpline;

    public float mHelicopterTime = 3;
    
    public Transform mUpgradePos;
    public ParticleSystem mUpgradeParticleOnDisappear;
    float mRageMax = 0;

    public GameObject mUpgradeButton;
    public GameObject mPlayButton;

    public Image mBackgroundFade;

    public GameObject mPreGamePanel;
    public GameObject mSecondDotEmpty;
    public GameObject mThirdDotEmpty;
    public GameObject mFourthDotEmpty;
    public GameObject mSecondDotFilled;
    public GameObject mThirdDotFilled;
    public GameObject mFourthDotFilled;
    public MeshRenderer mBeginningMap;

    public GameObject mCurrObj, mMuteBtn, mPauseBtn;

    public ParticleSystem mSparkleParticles;

    public float mUpgradeOffset = 100;

    public bool mShouldUpgradePulse = false;

    public Vector3 mDestructionBeginPos;
    public Vector3 mDestructionEndPos;

    float mStudsToAddFromPoints = 0;

    /// <summary>
    /// Only its Count is read here: it bounds the loop in animateUpgrades, while the actual prices
    /// come from UpgradeCosts.UPGRADECOSTS.
    /// </summary>
    public List<float> mUpgradeCosts;

    public GameObject mShieldUpgradePrefab;
    public GameObject mRageUpgradePrefab;
    public GameObject mTurningUpgradePrefab;

    public GameObject mDiloUpgrades;
    public GameObject mTrexUpgrades;
    public GameObject mIrexUpgrades;

    public GameObject mDiloUpgradesEnd;
    public GameObject mTrexUpgradesEnd;
    public GameObject mIrexUpgradesEnd;


    public Transform mUpgradeSpawnPosition;

    public Image mMainBackground;

    public int mUpgradesEarned;

    public GameObject mCameraIcon;

    /// <summary>
    /// Animator state hash captured by turnOffBackground; adjustRage only fires the "Press" trigger
    /// while the keyboard prompt still reports this state.
    /// </summary>
    int mStartStateHash;

    public float mEndGameDelayOffset;

    /// <summary>
    /// Read in three blocks of three by spawnDinoParts (index j, j+3, j+6 for the three part sets),
    /// so it needs at least nine entries in that order.
    /// </summary>
    public List<GameObject> mUpgradesPrefabs;
    /// <summary>
    /// Part copies spawned by spawnDinoParts. moveDinoParts flies each one to its button, and its
    /// count sets the delay before animateUpgrades.
    /// </summary>
    public List<GameObject> mUpgradesGOs;

    /// <summary>
    /// Duration shared by the map-scroll tween and the fill-sound pitch tween in
    /// animateEndGamePanel, derived from the distance traveled.
    /// </summary>
    float mDistanceTweenTime = 0;

    public Transform mTempUpgradePosition;

    public Image mCreditsBackground;
    public Image mCreditsLogo;

    public GameObject mHud;
    public MovieTexture mTutMovie;
    float mTutPlayTime;

    public RageBarAudio mRageBarAudio;

    /// <summary>
    /// Looks up the object named "KeyboardAnimTrap" only when none was assigned in the Inspector,
    /// then deactivates it. Doing this in Awake hides it before any Start runs.
    /// </summary>
    private void Awake()
    {
        if (!mTrappedKeyboardAnim)
        {
            mTrappedKeyboardAnim = GameObject.Find("KeyboardAnimTrap");
            if (mTrappedKeyboardAnim)
            {
                mTrappedKeyboardAnim.SetActive(false);
            }
        }
    }

    void Start()
    {
        instance = this;

        // Clamps the saved goal index to the last index of GameManager.mGoals; with three goals a
        // saved 5 becomes 2. This depends on GameManager.instance already existing when this Start
        // runs.
        if (PlayerPrefs.GetInt("CurrentGoal") > GameManager.instance.mGoals.Count - 1)
            PlayerPrefs.SetInt("CurrentGoal", GameManager.instance.mGoals.Count - 1);
    }
    
    void Update()
    {
        // Once the run reaches endRun the HUD is no longer refreshed, so the last rage, stud and
        // point values stay on screen.
        if (GameManager.instance.currentState == GameManager.GameState.endRun)
        {
            return;
        }

        //scale ui bar to current rage
            mRageFillSprite.fillAmount = GameManager.instance.mCurrentDinoController.mCurrentRage / GameManager.instance.mCurrentDinoController.mRageMax;

        //Change displayed stud count
        mStudsLabel.text = mDisplayedStuds.ToString();
                // The points label is parsed back with int.Parse by ShowEndGameScreen and
                // countDownStuds, so it has to stay a plain integer string.
                mPointsLabel.text = GameManager.instance.mCurrentPoints.ToString();

        // Slides each rage-end particle along the bar with the fill: x = ratio * 307 - 145. Empty
        // rage gives -145, full rage gives 162, and a ratio of 0.5 gives 8.5; y is kept.
        for (int i = 0; i < GameManager.instance.mRageParticlesEnd.Count; i++)
        {
            GameManager.instance.mRageParticlesEnd[i].transform.localPosition = new Vector3((GameManager.instance.mCurrentDinoController.mCurrentRage / GameManager.instance.mCurrentDinoController.mRageMax) * 307 - 145, GameManager.instance.mRageParticlesEnd[i].transform.localPosition.y, 0);
        }

        // Same mapping as above, applied to the shock particles.
        for (int i = 0; i < GameManager.instance.mRageParticlesShockEnd.Count; i++)
        {
            GameManager.instance.mRageParticlesShockEnd[i].transform.localPosition = new Vector3((GameManager.instance.mCurrentDinoController.mCurrentRage / GameManager.instance.mCurrentDinoController.mRageMax) * 307 - 145, GameManager.instance.mRageParticlesShockEnd[i].transform.localPosition.y, 0);
        }
    }

    /// <summary>
    /// onupdate target of the background fade in startGame; writes a white color with the tweened
    /// alpha.
    /// </summary>
    void fadeBackground(float _value)
    {
        Color colorRef = Color.white;
        colorRef.a = _value;
        mBackgroundFade.color = colorRef;
    }

    /// <summary>
    /// Returns early while the movie is already playing. Otherwise it pauses the background music,
    /// shows the video frame, cube and letterbox, and hides the HUD and the idle dino. It then
    /// freezes the game with timeScale 0, so every tween here sets ignoretimescale. A firstTime of
    /// 0 also fades the letterbox in to 0.7. ChangeGameStateToStart passes 1 because
    /// ShowBeginningScreen has already faded the letterbox on that path.
    /// </summary>
    public void ShowVideo(float firstTime)
    {
        if (mTutMovie.isPlaying)
        {
            return;
        }

        SoundManager.instance.mBackgroundMusic.Pause();

        mVideoFrameGO.SetActive(true);
        mVideoTextureCubeGO.SetActive(true);
        mLetterBoxBackgroundGO.SetActive(true);
        mHud.SetActive(false);

        DinosaurCustomizerManager.instance.mIdleDino.SetActive(false);
        Time.timeScale = 0;

        // Slides the frame to the local origin over 1 s, keeping its z.
        iTween.MoveTo(mVideoFrameGO, iTween.Hash("position", new Vector3(0, 0, mVideoFrameGO.transform.localPosition.z), "islocal", true, "time", 1, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
        // When the cube arrives, TurnOffHud starts the movie and its audio, so playback begins
        // only after the slide-in has finished.
        iTween.MoveTo(mVideoTextureCubeGO, iTween.Hash("position", new Vector3(0, 0, mVideoTextureCubeGO.transform.localPosition.z), "islocal", true, "time", 1, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "TurnOffHud", "oncompletetarget", gameObject));
        if (firstTime == 0)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 0.7f, "time", 1, "ignoretimescale", true, "onupdate", "fadeVideoBackground", "onupdatetarget", gameObject));
        }
        // This named tween works as a timer of movie duration plus 1 s, and its completion calls
        // StopVideo. StopVideo stops it by name, so calling StopVideo early does not run it a
        // second time.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", mTutMovie.duration + 1f, "ignoretimescale", true, "name", "dummy", "onupdate", "dummy1", "onupdatetarget", gameObject, "oncomplete", "StopVideo", "oncompletetarget", gameObject));
    }

    void TurnOffHud()
    {
        mTutMovie.Play();
        mVideoAudio.Play();
    }

    /// <summary>
    /// Cancels the timer and slides the frame and cube up to y = 800 over 2 s. It also fades the
    /// letterbox from 0.7 to 0, and TurnOnHud runs when that fade ends. The movie and its audio
    /// stop immediately, while the slide-out is still running.
    /// </summary>
    public void StopVideo()
    {

        iTween.StopByName("dummy");

        iTween.MoveTo(mVideoFrameGO, iTween.Hash("position", new Vector3(0, 800, mVideoFrameGO.transform.localPosition.z), "islocal", true, "time", 2, "easetype", iTween.EaseType.easeOutQuad, "ignoretimescale", true));
        iTween.MoveTo(mVideoTextureCubeGO, iTween.Hash("position", new Vector3(0, 800, mVideoTextureCubeGO.transform.localPosition.z), "islocal", true, "time", 2, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.7f, "to", 0, "time", 2, "ignoretimescale", true, "onupdate", "fadeVideoBackground", "onupdatetarget", gameObject, "oncomplete", "TurnOnHud", "oncompletetarget", gameObject));

        mTutMovie.Stop();
        mVideoAudio.Stop();
    }

    void TurnOnHud()
    {
        // Music resumes only when the run has already launched; in any other state it stays as
        // ShowVideo left it.
        if (GameManager.instance.currentState == GameManager.GameState.launched)
        {
            SoundManager.instance.mAmbientMusic.Play();
            SoundManager.instance.mBackgroundMusic.Play();
        }

        mStudGO.gameObject.SetActive(true);
        mHud.SetActive(true);
        mVideoFrameGO.SetActive(false);
        mVideoTextureCubeGO.SetActive(false);
        mLetterBoxBackgroundGO.SetActive(false);

        DinosaurCustomizerManager.instance.mIdleDino.SetActive(true);

        // mIsAnimatingRage is set by AnimateRageBarStart and never cleared in this class, so the
        // rage-bar start runs once, after the first video closes.
        if (!mIsAnimatingRage)
        {
            AnimateRageBarStart();
        }

        // Undoes ShowVideo's freeze according to the pause flag, so a paused game stays paused.
        if (GameManager.instance.mIsPaused)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Letterbox fade callback; mLetterBoxBackgroundGO must carry an Image component.
    /// </summary>
    void fadeVideoBackground(float _alpha)
    {
        Color colorRef = Color.white;
        colorRef.a = _alpha;
        mLetterBoxBackgroundGO.GetComponent<Image>().color = colorRef;
    }

    /// <summary>
    /// Hides the HUD, results panel, keyboard prompt, pre-game panel and fade, and shows
    /// UpgradeManager's current dino. It snaps the second end panel to (0,0,-10), the same spot
    /// ShowEndGameScreen tweens it to.
    /// </summary>
    public void ShowUpgradeScreen()
    {
        mHud.gameObject.SetActive(false);
        mEndGamePanel.gameObject.SetActive(false);
        mKeyboardAnim.gameObject.SetActive(false);
        mPreGamePanel.gameObject.SetActive(false);
        mBackgroundFade.gameObject.SetActive(false);

        UpgradeManager.instance.mCurrentDino.gameObject.SetActive(true);

        mEndGamePanel2.transform.localPosition = new Vector3(0,0,-10);
        mCreditsLogo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the keyboard prompt and starts the background music.
    /// </summary>
    public void HideInstructions()
    {
        mKeyboardAnim.gameObject.SetActive(false);

        SoundManager.instance.mBackgroundMusic.Play();
    }

    /// <summary>
    /// Lays out the pre-game goal map from the saved goal index. Index 0 shows the first icon set,
    /// 1 adds the second and 2 adds the third, and "filled" dots mark the goals passed. mCurrObj
    /// becomes the next empty dot, which animateObj later pulses. Any other index leaves the dots
    /// and mCurrObj unchanged.
    /// </summary>
    public void ShowBeginningScreen()
    {

        // Runs first so that icons of already unlocked parts are deactivated; activating their
        // parent groups below does not re-enable those children.
        checkUpgradeIconsToBeShown();

        if (PlayerPrefs.GetInt("CurrentGoal") == 0)
        {
            mSecondDotFilled.gameObject.SetActive(false);
            mThirdDotFilled.gameObject.SetActive(false);
            mFourthDotFilled.gameObject.SetActive(false);
            mDiloUpgrades.gameObject.SetActive(true);
            mTrexUpgrades.gameObject.SetActive(false);
            mIrexUpgrades.gameObject.SetActive(false);
            mCurrObj = mSecondDotEmpty;
        }
        else if (PlayerPrefs.GetInt("CurrentGoal") == 1)
        {
            mSecondDotFilled.gameObject.SetActive(true);
            mThirdDotFilled.gameObject.SetActive(false);
            mFourthDotFilled.gameObject.SetActive(false);
            mDiloUpgrades.gameObject.SetActive(true);
            mTrexUpgrades.gameObject.SetActive(true);
            mIrexUpgrades.gameObject.SetActive(false);
            mCurrObj = mThirdDotEmpty;
        }
        else if (PlayerPrefs.GetInt("CurrentGoal") == 2)
        {
            mSecondDotFilled.gameObject.SetActive(true);
            mThirdDotFilled.gameObject.SetActive(true);
            mFourthDotFilled.gameObject.SetActive(false);
            mDiloUpgrades.gameObject.SetActive(true);
            mTrexUpgrades.gameObject.SetActive(true);
            mIrexUpgrades.gameObject.SetActive(true);
            mCurrObj = mFourthDotEmpty;
        }

        // Resets the map texture scroll to its start.
        mBeginningMap.material.SetTextureOffset("_MainTex", new Vector2(0, 0));

        // When treetarget is 0, the letterbox becomes transparent and the pre-game panel is placed
        // off-screen at y = 800. After 2 s the letterbox fades to 0.7 over 3 s while the panel
        // drops in over 1 s, and its arrival calls TweenBeginning. Otherwise the panel is left
        // where it is and TweenBeginning runs after 1.75 s.
        if (PlayerPrefs.GetInt("treetarget") == 0)
        {

            Color colorRef = Color.white;
            colorRef.a = 0;
            mLetterBoxBackgroundGO.GetComponent<Image>().color = colorRef;
            mPreGamePanel.transform.localPosition = new Vector3(2.34f, 800, -38.9f);
            mHud.gameObject.SetActive(false);
            mBackgroundFade.gameObject.SetActive(false);
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 0.7f, "time", 3, "easetype", iTween.EaseType.easeOutQuad, "delay", 2f, "onupdate", "fadeVideoBackground", "onupdatetarget", gameObject));
            iTween.MoveTo(mPreGamePanel, iTween.Hash("position", new Vector3(mPreGamePanel.transform.localPosition.x, 0, mPreGamePanel.transform.localPosition.z), "time", 1, "delay", 2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "TweenBeginning", "oncompletetarget", gameObject));

        }
        else
        {

            Invoke("TweenBeginning", 1.75f);
        }
    }

    //sets into tween for the beginning UI information
    void TweenBeginning()
    {

        // Pulses the next-goal dot, ping-ponging its size between 96 and 192 every 0.2 s; the loop
        // continues until it is stopped.
        iTween.ValueTo(gameObject, iTween.Hash("from", 96, "to", 192f, "time", 0.2f, "delay", 0, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "onupdate", "animateObj", "onupdatetarget", gameObject));
        // Runs right away, but startGame delays the panel's exit by 2 s, so the pulse is visible
        // first.
        startGame();
    }

    /// <summary>
    /// Sets width and height of mCurrObj's RectTransform to the same value, so mCurrObj must have a
    /// RectTransform.
    /// </summary>
    void animateObj(float _value) {
        
        mCurrObj.GetComponent<RectTransform>().sizeDelta = new Vector2(_value, _value);
    }
    
    void startGame()
    {
        // Lifts the panel to y = 800 after 2 s over mEndGamePanelTweenDownTime; its arrival calls
        // ChangeGameStateToStart.
        iTween.MoveTo(mPreGamePanel, iTween.Hash("position", new Vector3(0, 800, -40), "islocal", true, "time", mEndGamePanelTweenDownTime, "easetype", iTween.EaseType.easeInQuad, "delay", 2f, "oncomplete", "ChangeGameStateToStart", "oncompletetarget", gameObject));
        // Fades the background from its current alpha to 0 over the same time; turnOffBackground
        // runs when the fade ends.
        iTween.ValueTo(gameObject, iTween.Hash("from", mBackgroundFade.color.a, "to", 0f, "time", mEndGamePanelTweenDownTime, "delay", 2f, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInQuad, "onupdate", "fadeBackground", "onupdatetarget", gameObject, "oncomplete", "turnOffBackground", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Shows the keyboard prompt and records the Animator state it reports right after activation,
    /// which adjustRage treats as the not-yet-pressed state. The HUD is switched on and off again
    /// here, so it ends hidden until TurnOnHud.
    /// </summary>
    void turnOffBackground()
    {
        mBackgroundFade.gameObject.SetActive(false);
        mHud.gameObject.SetActive(true);
        mKeyboardAnim.gameObject.SetActive(true);
        mStartStateHash = mKeyboardAnim.GetCurrentAnimatorStateInfo(0).nameHash;

        mHud.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the game from idle to preLaunch and leaves any other state alone. Then it shows the
    /// tutorial when treetarget is 0; otherwise it fades the letterbox from 0.7 to 0 and calls
    /// TurnOnHud.
    /// </summary>
    void ChangeGameStateToStart()
    {

        if (GameManager.instance.currentState == GameManager.GameState.idle)
        {
            GameManager.instance.currentState = GameManager.GameState.preLaunch;
        }

        if (PlayerPrefs.GetInt("treetarget") == 0)
        {
            ShowVideo(1);
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0.7f, "to", 0, "time", 1, "ignoretimescale", true, "onupdate", "fadeVideoBackground", "onupdatetarget", gameObject, "oncomplete", "TurnOnHud", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// Starts the results sequence: it saves collected parts, fills the result labels, drops three
    /// panels after the delay and checks whether the upgrade button should pulse. On failure it
    /// passes 2 to TweenMenuMusicUp. On success it passes the panel delay minus 1; with
    /// mDelayEndGame 5 and offset 1, that is 3.
    /// </summary>
    public void ShowEndGameScreen()
    {

        checkUpgradeIconsToBeShown();
        if (GameManager.instance.mSuccess == false) {
            SoundManager.instance.TweenMenuMusicUp(2);
        }
        else {
            SoundManager.instance.TweenMenuMusicUp(mDelayEndGame - mEndGameDelayOffset - 1);
        }

        //Lock in upgrades earned
        for (int i = 0; i < GameManager.instance.mUpgradesCollected.Count; i++)
        {

            // These lines sit inside the loop, so the play button is hidden and parked at y = -400
            // only when at least one upgrade was collected; hideDinoPart brings it back up to
            // -176.
            mUpgradePlayButton.gameObject.SetActive(false);
            mUpgradePlayButton.transform.localPosition = new Vector3(mUpgradePlayButton.transform.localPosition.x, -400, mUpgradePlayButton.transform.localPosition.z);
            // Compares the pickup's type name with each enum name. On a match it saves the part as
            // unlocked and as "Seen" in PlayerPrefs, and logs an unlock event when analytics is
            // present.
            for (int j = 0; j < Enum.GetValues(typeof(UpgradeType.Upgrade)).Length; j++)
            {
                if (GameManager.instance.mUpgradesCollected[i].GetComponent<PickUp>().mUpgradeType.type.ToString() == Enum.GetName(typeof(UpgradeType.Upgrade), j))
                {
                    PlayerPrefs.SetInt(GameManager.instance.mUpgradesCollected[i].GetComponent<PickUp>().mUpgradeType.type.ToString(), 1);

                    PlayerPrefs.SetInt(GameManager.instance.mUpgradesCollected[i].GetComponent<PickUp>().mUpgradeType.type.ToString() + "Seen", 1);
                    if (GoogleAnalyticsV3.instance)
                    {
                        GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
                      .SetEventCategory("JurassicWorld")
                      .SetEventAction("UnlockDinoPart")
                      .SetEventLabel(GameManager.instance.mUpgradesCollected[i].GetComponent<PickUp>().mUpgradeType.type.ToString()));
                    }
                }
            }
        }

        // Round-trips the points label through int.Parse, so a non-integer label throws here.
        mEndGameDestructionLabel.text = int.Parse(mPointsLabel.text).ToString("0");
        mEndGameStudsCollectedLabel.text = GameManager.instance.mCurrentStuds.ToString("0");
        // Saves the run's stud total; animateUpgrades overwrites it after spending.
        PlayerPrefs.SetInt("StudsCollected", GameManager.instance.mCurrentStuds);
        // All three panels drop together after mDelayEndGame - mEndGameDelayOffset, with
        // easeOutBack overshooting their target. Only this first tween has callbacks: its start
        // enables the UI camera and its end continues the chain in animateEndGamePanel.
        iTween.MoveTo(mEndGamePanel, iTween.Hash("position", new Vector3(0, 0, -85), "islocal", true, "time", mEndGamePanelTweenDownTime, "easetype", iTween.EaseType.easeOutBack, "delay", mDelayEndGame - mEndGameDelayOffset, "oncomplete", "animateEndGamePanel", "oncompletetarget", gameObject, "onstart", "showUICamera", "onstarttarget", gameObject));
        iTween.MoveTo(mEndGamePanel2, iTween.Hash("position", new Vector3(0, 0, -10), "islocal", true, "time", mEndGamePanelTweenDownTime, "easetype", iTween.EaseType.easeOutBack, "delay", mDelayEndGame - mEndGameDelayOffset));
        iTween.MoveTo(mEndGamePanelOnTop, iTween.Hash("position", new Vector3(0, 0, -85f), "islocal", true, "time", mEndGamePanelTweenDownTime, "easetype", iTween.EaseType.easeOutBack, "delay", mDelayEndGame - mEndGameDelayOffset));

        // The background fade starts 0.4 s after the panels begin moving.
        Invoke("HideDino", mDelayEndGame + .4f - mEndGameDelayOffset);

        // Checks the "Seen" flags of Body, Legs and Head for sets 2 to 4; any one of them sets the
        // pulse flag. Nothing in this class resets the flag to false.
        for (int i = 2; i < 5; i++)
        {
            if (PlayerPrefs.GetInt("Body" + i + "Seen") == 1)
            {
                mShouldUpgradePulse = true;
            }

            if (PlayerPrefs.GetInt("Legs" + i + "Seen") == 1)
            {
                mShouldUpgradePulse = true;
            }
            if (PlayerPrefs.GetInt("Head" + i + "Seen") == 1)
            {
                mShouldUpgradePulse = true;
            }
        }

        // Price of the next upgrade at the saved level. The buttons are made interactable, and the
        // sparkle played, only when studs are below this price. When studs are at or above it, the
        // buttons stay as they were and animateUpgrades spends the studs later.
        float upgradeCost = UpgradeCosts.UPGRADECOSTS[PlayerPrefs.GetInt("CurrentUpgradeLevel")];
        if (GameManager.instance.mCurrentStuds < upgradeCost)
        {
            if (instance.mShouldUpgradePulse)
            {
                mSparkleParticles.Play();
            }
            mUpgradeButton.GetComponent<Button>().interactable = true;
            mPlayButton.GetComponent<Button>().interactable = true;
        }

        if (GoogleAnalyticsV3.instance)
        {
            // Buckets the score down to a multiple of 10 before logging: 437 becomes 43.7, then
            // 43, then 430.
            float floatPoints = (float.Parse(mPointsLabel.text) / 10);
            int pointsInterval = Mathf.FloorToInt(floatPoints) * 10;
            GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
              .SetEventCategory("JurassicWorld")
              .SetEventAction("EndGame")
              .SetEventLabel("Score")
              .SetEventValue(pointsInterval));
            // Buckets the distance down to a multiple of 100: 1234.5 becomes 12.345, then 12, then
            // 1200.
            float floatDistance = GameManager.instance.mCurrentDinoController.mDistanceTraveled / 100;
            int distanceInterval = Mathf.FloorToInt(floatDistance) * 100;
            GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
              .SetEventCategory("JurassicWorld")
              .SetEventAction("EndGame")
              .SetEventLabel("Distance")
              .SetEventValue(distanceInterval));
        }
        
    }

    /// <summary>
    /// onstart callback of the first end panel tween; turns the UI camera on as the panels begin to
    /// move.
    /// </summary>
    void showUICamera()
    {
        mUICamera.enabled = true;
    }

    /// <summary>
    /// Hides the camera icon and fades the main background from its current alpha to 0.95 over 1 s.
    /// </summary>
    void HideDino() {

        mCameraIcon.gameObject.SetActive(false);
        iTween.ValueTo(gameObject, iTween.Hash("from", mMainBackground.color.a, "to", .95f, "time", 1, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "fadeMainBackground", "onupdatetarget", gameObject));
    }
    
    void fadeMainBackground(float _value) {

        Color colorRef = Color.white;
        colorRef.a = _value;
        mMainBackground.color = colorRef;
    }

    /// <summary>
    /// Runs once the results panels have arrived. It scrolls the distance map, plays a rising fill
    /// sound and spawns the collected part copies, all at the same time.
    /// </summary>
    void animateEndGamePanel()
    {
        mCreditsLogo.gameObject.SetActive(false);

        // Duration grows with distance: 1000 units gives 1000 / 500 + 0.3 = 2.3 s.
        mDistanceTweenTime = ((GameManager.instance.mCurrentDinoController.mDistanceTraveled / 500) + .3f);

        // Maps distance onto the texture offset so that 3046 units reaches 0.495; 1523 gives
        // 0.2475. Anything below roughly 123 units is raised to the 0.02 floor, and the tween
        // always starts from 0.016.
        float distTween = ((GameManager.instance.mCurrentDinoController.mDistanceTraveled / 3046) * .495f);
        if (distTween < 0.02f)
        {
            distTween = .02f;
        }
        iTween.ValueTo(gameObject, iTween.Hash("from", .016f, "to", distTween, "time", mDistanceTweenTime, "easetype", iTween.EaseType.linear, "onupdate", "changeOffset", "onupdatetarget", gameObject, "oncomplete", "TurnOnObj", "oncompletetarget", gameObject));

        //Play fill up sound
        SoundManager.instance.PlayClipLooping(SoundManager.instance.mFillSound, 0.5f);
        // Raises the pitch from 0.5 to 1.5 over the same duration; tweenAudioPitch writes
        // SoundManager.audio2, which TurnOnObj stops.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.5f, "to", 1.5f, "time", mDistanceTweenTime, "easetype", iTween.EaseType.linear, "onupdate", "tweenAudioPitch", "onupdatetarget", gameObject));

        spawnDinoParts();

    }

    void tweenAudioPitch(float _pitch)
    {
        SoundManager.instance.audio2.pitch = _pitch;
    }

    /// <summary>
    /// Buys as many upgrades as the studs cover, starting at the saved level and ending before
    /// mUpgradeCosts.Count. The price is re-read at the saved level on every pass, and that level
    /// goes up after each purchase, so each pass prices the next level. Once one pass cannot afford
    /// its level, the studs no longer drop and no later pass can either. The kind cycles by level
    /// mod 3: 0 is shield, 1 is rage, 2 is turning, so level 4 gives rage.
    /// </summary>
    void animateUpgrades() {


        float tweenTime = 0.4f;

        for (int i = PlayerPrefs.GetInt("CurrentUpgradeLevel"); i < mUpgradeCosts.Count; i++)
        {

            float upgradeCost = UpgradeCosts.UPGRADECOSTS[PlayerPrefs.GetInt("CurrentUpgradeLevel")];

            //Check to see if player has enought studs to spawn upgrade
            if (GameManager.instance.mCurrentStuds >= upgradeCost)
            {
                float _currentStuds = GameManager.instance.mCurrentStuds;
                // The float price is truncated to an int before it is subtracted.
                GameManager.instance.mCurrentStuds -= (int)upgradeCost;
                // Incremented before spawnUpgrade, so the first purchase of a fresh count spawns
                // after 0.4 s while its count-down tween below starts at 0.
                mUpgradesEarned++;

                if (PlayerPrefs.GetInt("CurrentUpgradeLevel") % 3 == 0)
                {
                    spawnUpgrade(mShieldUpgradePrefab, upgradeCost, tweenTime);
                    PlayerPrefs.SetInt("Destruction", PlayerPrefs.GetInt("Destruction") + 1);
                }
                else if (PlayerPrefs.GetInt("CurrentUpgradeLevel") % 3 == 1)
                {
                    spawnUpgrade(mRageUpgradePrefab, upgradeCost, tweenTime);
                    PlayerPrefs.SetInt("Rage", PlayerPrefs.GetInt("Rage") + 1);
                }
                else
                {
                    spawnUpgrade(mTurningUpgradePrefab, upgradeCost, tweenTime);
                    PlayerPrefs.SetInt("Turning", PlayerPrefs.GetInt("Turning") + 1);
                }

                iTween.ValueTo(gameObject, iTween.Hash("from", _currentStuds, "to", GameManager.instance.mCurrentStuds, "time", tweenTime, "delay", tweenTime * (mUpgradesEarned - 1), "onupdate", "updateStudCount", "onupdatetarget", gameObject));
                // Pops the stud label to 1.1, then eases it back to 1 0.1 s later, timed to each
                // purchase.
                iTween.ScaleTo(mEndGameStudsCollectedLabel.gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f), "time", 0.01f, "delay", tweenTime * mUpgradesEarned));
                iTween.ScaleTo(mEndGameStudsCollectedLabel.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", tweenTime * 0.5f, "delay", (tweenTime * mUpgradesEarned) + 0.1f));
                PlayerPrefs.SetInt("CurrentUpgradeLevel", PlayerPrefs.GetInt("CurrentUpgradeLevel") + 1);
            }
        }
        // Saves the studs left after all purchases.
        PlayerPrefs.SetInt("StudsCollected", GameManager.instance.mCurrentStuds);
    }

    /// <summary>
    /// Truncates the tweened value toward zero for display.
    /// </summary>
    void updateStudCount(float _value) {

        mEndGameStudsCollectedLabel.text = ((int)_value).ToString("0");
    }

    /// <summary>
    /// Spawns the upgrade under the spawn point, 10 units right, at near-zero scale. After its
    /// delay it grows to 2 and rises 100 units with a sideways curve of -50 for shield, 0 for rage
    /// or +50 for turning. It holds for 0.05 s, then flies to its icon in 0.5 s and calls
    /// hideUpgrade on arrival.
    /// </summary>
    void spawnUpgrade(GameObject _upgradeGameObject, float _cost, float _durationBetweenSpawns) {
        float riseDuration = 0.5f;
        float holdDuration = 0.05f;
        float flyDuration = 0.5f;

        GameObject _upgrade = (GameObject)Instantiate(_upgradeGameObject, Vector3.zero, transform.rotation);
        _upgrade.transform.SetParent(mUpgradeSpawnPosition, false);
        _upgrade.transform.localPosition = Vector3.zero + new Vector3(10, 0, 0);
        _upgrade.transform.localScale = new Vector3(.001f, .001f, .001f);
        Vector3 arcadeEndPos;
        float curveAmount;

        // The kind is read from the clone name: Instantiate appends "(Clone)", so the prefabs must
        // be named ShieldUpgrade or RageUpgrade, and anything else counts as turning.
        if (_upgrade.name == "ShieldUpgrade(Clone)")
        {
            arcadeEndPos = UpgradeManager.instance.mShieldIcon.transform.position;
            curveAmount = -50;

        }
        else if (_upgrade.name == "RageUpgrade(Clone)")
        {
            arcadeEndPos = UpgradeManager.instance.mRageIcon.transform.position;
            curveAmount = 0;
        }
        else
        {
            arcadeEndPos = UpgradeManager.instance.mTurningIcon.transform.position;
            curveAmount = 50;
        }

        iTween.ScaleTo(_upgrade, iTween.Hash("scale", new Vector3(2, 2, 2), "time", riseDuration, "delay", mUpgradesEarned * _durationBetweenSpawns, "easetype", iTween.EaseType.easeOutBack, "onstart", "spinUpgrade", "onstartparams", _upgrade, "onstarttarget", gameObject, "oncomplete", "scaleUpgrade", "oncompleteparams", _upgrade, "oncompletetarget", gameObject));
        iTween.MoveTo(_upgrade, iTween.Hash("position", _upgrade.transform.localPosition + new Vector3(curveAmount, 100, 0), "time", riseDuration, "islocal", true, "delay", mUpgradesEarned * _durationBetweenSpawns));
        // No islocal here because the target is the icon's world position.
        iTween.MoveTo(_upgrade, iTween.Hash("position", arcadeEndPos, "time", flyDuration, "delay", (mUpgradesEarned * _durationBetweenSpawns) + riseDuration + holdDuration, "easetype", iTween.EaseType.easeInQuint, "oncomplete", "hideUpgrade", "oncompletetarget", gameObject, "oncompleteparams", _upgrade));

    }

    /// <summary>
    /// Settles the upgrade back to scale 1 after the rise reaches 2.
    /// </summary>
    void scaleUpgrade(GameObject _upgrade) {

        iTween.ScaleTo(_upgrade, iTween.Hash("scale", new Vector3(1, 1, 1), "time", .5f, "delay", 0, "easetype", iTween.EaseType.easeOutBack));
    }

    /// <summary>
    /// Needs a child named "Model" with an Animator, and at least two entries in
    /// SoundManager.mStudPickup.
    /// </summary>
    void spinUpgrade(GameObject _upgrade) {

        _upgrade.transform.FindChild("Model").GetComponent<Animator>().SetTrigger("Spin");
        SoundManager.instance.PlayClip(SoundManager.instance.mStudPickup[1], 1f);
    }

    /// <summary>
    /// Parses the current label and subtracts the truncated cost; the label must hold an integer
    /// string.
    /// </summary>
    void subtractStudLabel(float _cost) {

        mEndGameStudsCollectedLabel.text = (int.Parse(mEndGameStudsCollectedLabel.text) - (int)_cost).ToString("0");

        
    }

    /// <summary>
    /// Returns the stud label to scale 1 in 0.075 s.
    /// </summary>
    void scaleStudDown() {

        iTween.ScaleTo(mEndGameStudsCollectedLabel.gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", .075f, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Adds one to the base-stat key matching the clone name, deactivates the object without
    /// destroying it, and asks UpgradeManager to refresh its bars.
    /// </summary>
    void hideUpgrade(GameObject _upgrade) {

        //add full stat to pref for upgrade
        if (_upgrade.name == "ShieldUpgrade(Clone)")
        {
            PlayerPrefs.SetInt("DestructionBaseStat", PlayerPrefs.GetInt("DestructionBaseStat") + 1);
        }
        else if(_upgrade.name == "RageUpgrade(Clone)")
        {
            PlayerPrefs.SetInt("RageBaseStat", PlayerPrefs.GetInt("RageBaseStat") + 1);
        }
        else
        {
            PlayerPrefs.SetInt("TurningBaseStat", PlayerPrefs.GetInt("TurningBaseStat") + 1);
        }
        _upgrade.SetActive(false);
        UpgradeManager.instance.loadBarProgress();
        }

    /// <summary>
    /// Counts the stud label down from the points label value to 0 over 1 s after a 0.5 s delay,
    /// and schedules playStudParticle at 0.75 s.
    /// </summary>
    void countDownStuds() {

        iTween.ValueTo(gameObject, iTween.Hash("from", int.Parse(mPointsLabel.text), "to", 0, "time", 1f, "delay", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "changeStuds", "onupdatetarget", gameObject));
        Invoke("playStudParticle", 0.75f);

    }
    void changeStuds(float _value)
    {
        mEndGameStudsCollectedLabel.text = _value.ToString("0");
    }

    void changeDestruction(float _value)
    {
        mEndGameDestructionLabel.text = _value.ToString("0");
    }

    /// <summary>
    /// Scrolls the map spline's main texture vertically.
    /// </summary>
    void changeOffset(float _value)
    {
        instance.mMapSpline.material.SetTextureOffset("_MainTex", new Vector2(0, _value));
    }

    /// <summary>
    /// Stops the fill sound and lifts both results panels out after 1.5 s; the first panel's
    /// arrival calls moveDinoParts. The fail stinger plays before the success check, so it plays on
    /// every run. On success it reveals the dot for the previous goal and scales in the next set's
    /// three icons, 0.2 s apart; goal 2 only reveals the third dot.
    /// </summary>
    void TurnOnObj()
    {
        SoundManager.instance.audio2.Stop();
        iTween.MoveTo(mEndGamePanel, iTween.Hash("position", new Vector3(0, 800, -85), "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeInBack, "delay", 1.5f, "oncomplete", "moveDinoParts", "oncompletetarget", gameObject));
        iTween.MoveTo(mEndGamePanelOnTop, iTween.Hash("position", new Vector3(0, 800, -85), "islocal", true, "time", 1.5f, "easetype", iTween.EaseType.easeInBack, "delay", 1.5f));
        SoundManager.instance.PlayClip(SoundManager.instance.mStingerFail, 1f, 1f);
        if (GameManager.instance.mSuccess == false)
            return;

        if (GameManager.instance.mPreviousGoal == 0)
        {
            mFirstGoalDot.gameObject.SetActive(true);
            for (int i = 0; i < 3; i++)
            {
                instance.mTrexUpgradesEnd.gameObject.SetActive(true);
                instance.mTrexUpgradesEnd.transform.GetChild(i).localScale = new Vector3(.001f, .001f, .001f);
                iTween.ScaleTo(instance.mTrexUpgradesEnd.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 1f, "delay", i * 0.2f));
            }
            instance.mTrexUpgradesEnd.SetActive(true);
        }
        else if (GameManager.instance.mPreviousGoal == 1)
        {
            mSecondGoalDot.gameObject.SetActive(true);
            for (int i = 0; i < 3; i++)
            {
                instance.mIrexUpgradesEnd.gameObject.SetActive(true);
                instance.mIrexUpgradesEnd.transform.GetChild(i).localScale = new Vector3(.001f, .001f, .001f);
                iTween.ScaleTo(instance.mIrexUpgradesEnd.transform.GetChild(i).gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 1f, "delay", i * 0.2f));
            }
            instance.mIrexUpgradesEnd.SetActive(true);
        }
        else if (GameManager.instance.mPreviousGoal == 2)
        {
            mThirdGoalDot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For each collected pickup, the character at index 4 of its name picks the set: 2, 3 or 4, so
    /// "Legs3" picks the second set. A name shorter than five characters, or one without a digit
    /// there, throws. Each end-panel child with the same name is hidden, and the prefab at j, j + 3
    /// or j + 6 is spawned in its place.
    /// </summary>
    void spawnDinoParts() {

        for (int i = 0; i < GameManager.instance.mUpgradesCollected.Count; i++)
        {
            GameObject currentDinoPart = null;

            if (int.Parse(GameManager.instance.mUpgradesCollected[i].name.Substring(4,1)) == 2)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (mDiloUpgradesEnd.transform.GetChild(j).name == GameManager.instance.mUpgradesCollected[i].name)
                    {
                        mDiloUpgradesEnd.transform.GetChild(j).gameObject.SetActive(false);
                        currentDinoPart = (GameObject)Instantiate(mUpgradesPrefabs[j], Vector3.zero, transform.rotation);
                        // The copy is placed by parenting it to the icon and zeroing it, then
                        // moved under mEndGamePanel2. Setting parent keeps its world position, so
                        // it starts where the icon was but stays visible while the icon is
                        // inactive.
                        currentDinoPart.transform.parent = mDiloUpgradesEnd.transform.GetChild(j);
                        currentDinoPart.transform.localScale = Vector3.one;
                        currentDinoPart.transform.localPosition = new Vector3(0, 0, 0);
                        currentDinoPart.transform.parent = mEndGamePanel2.transform;                        
                        currentDinoPart.transform.name = mUpgradesPrefabs[j].name;
                        mUpgradesGOs.Add(currentDinoPart);
                    }
                }
            }
            if (int.Parse(GameManager.instance.mUpgradesCollected[i].name.Substring(4, 1)) == 3)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (mTrexUpgradesEnd.transform.GetChild(j).name == GameManager.instance.mUpgradesCollected[i].name)
                    {
                        mTrexUpgradesEnd.transform.GetChild(j).gameObject.SetActive(false);
                        currentDinoPart = (GameObject)Instantiate(mUpgradesPrefabs[j + 3], Vector3.zero, transform.rotation);
                        currentDinoPart.transform.parent = mTrexUpgradesEnd.transform.GetChild(j);
                        currentDinoPart.transform.localScale = Vector3.one;
                        currentDinoPart.transform.localPosition = new Vector3(0, 0, 0);
                        currentDinoPart.transform.parent = mEndGamePanel2.transform;                        
                        currentDinoPart.transform.name = mUpgradesPrefabs[j + 3].name;
                        mUpgradesGOs.Add(currentDinoPart);
                    }
                }
            }
            if (int.Parse(GameManager.instance.mUpgradesCollected[i].name.Substring(4, 1)) == 4)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (mIrexUpgradesEnd.transform.GetChild(j).name == GameManager.instance.mUpgradesCollected[i].name)
                    {
                        mIrexUpgradesEnd.transform.GetChild(j).gameObject.SetActive(false);
                        currentDinoPart = (GameObject)Instantiate(mUpgradesPrefabs[j + 6], Vector3.zero, transform.rotation);
                        currentDinoPart.transform.parent = mIrexUpgradesEnd.transform.GetChild(j);
                        currentDinoPart.transform.localScale = Vector3.one;
                        currentDinoPart.transform.localPosition = new Vector3(0, 0, 0);
                        currentDinoPart.transform.parent = mEndGamePanel2.transform;
                        currentDinoPart.transform.name = mUpgradesPrefabs[j + 6].name;
                        mUpgradesGOs.Add(currentDinoPart);
                    }
                }
            }

            // Each copy then drifts toward a staging point offset 10 units per index, staggered
            // 0.25 s apart; when nothing matched, no tween starts.
            Vector3 tempPosition = mTempUpgradePosition.position + new Vector3(i * 10, 0, 0);
            if (currentDinoPart)
            {
                iTween.MoveTo(currentDinoPart, iTween.Hash("position", tempPosition, "time", 1, "delay", i * 0.25f, "easetype", iTween.EaseType.easeInQuad));
            }
        }
    }

    /// <summary>
    /// Shows the current dino and schedules animateUpgrades one second past the part count, so two
    /// parts give 3 s. Each part flies to the right-side button chosen by the character at index 7
    /// of its name: H for head, B for body, L for legs, and anything else goes to the world origin.
    /// The flights are staggered 0.5 s apart, with hideDinoPart on arrival.
    /// </summary>
    void moveDinoParts() {
        UpgradeManager.instance.mCurrentDino.SetActive(true);

        Invoke("animateUpgrades", mUpgradesGOs.Count + 1);

        for (int i = 0; i < mUpgradesGOs.Count; i++)
        {
            Vector3 moveTo = new Vector3(0, 0, 0);

            if (mUpgradesGOs[i].name.Substring(7, 1) == "H")
            {
                moveTo = UpgradeManager.instance.mRightHeadButton.transform.position;
            }
            else if (mUpgradesGOs[i].name.Substring(7, 1) == "B")
            {
                moveTo = UpgradeManager.instance.mRightBodyButton.transform.position;
            }
            else if (mUpgradesGOs[i].name.Substring(7, 1) == "L")
            {
                moveTo = UpgradeManager.instance.mRightLegsButton.transform.position;
            }

            iTween.MoveTo(mUpgradesGOs[i].gameObject, iTween.Hash("position", moveTo, "time", 1, "delay", i * 0.5f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "hideDinoPart", "oncompletetarget", gameObject, "oncompleteparams", mUpgradesGOs[i].gameObject));
        }
    }

    /// <summary>
    /// Picks the button pair from the character at index 7; anything other than H or B is treated
    /// as legs. The last character of the name is parsed as the part number for UpgradeManager, so
    /// it must be a digit. It then pulses both buttons, clicks, and slides the play button up to y
    /// = -176 over 2 s.
    /// </summary>
    void hideDinoPart(GameObject _dinoPart) {
        _dinoPart.SetActive(false);
        GameObject currentButton;
        GameObject otherButton;

        if (_dinoPart.name.Substring(7, 1) == "H")
        {
            currentButton = UpgradeManager.instance.mRightHeadButton;
            otherButton = UpgradeManager.instance.mLeftHeadButton;
            UpgradeManager.instance.SetHeadPart(int.Parse(_dinoPart.name.Substring(_dinoPart.name.Length - 1, 1)));
        }
        else if (_dinoPart.name.Substring(7, 1) == "B")
        {
            currentButton = UpgradeManager.instance.mRightBodyButton;
            otherButton = UpgradeManager.instance.mLeftBodyButton;
            UpgradeManager.instance.SetBodyPart(int.Parse(_dinoPart.name.Substring(_dinoPart.name.Length - 1, 1)));
        }
        else
        {
            currentButton = UpgradeManager.instance.mRightLegsButton;
            otherButton = UpgradeManager.instance.mLeftLegsButton;
            UpgradeManager.instance.SetLegsPart(int.Parse(_dinoPart.name.Substring(_dinoPart.name.Length - 1, 1)));
        }

        UpgradeManager.instance.pulseButton(currentButton);
        UpgradeManager.instance.pulseButton(otherButton);
        SoundManager.instance.PlayClip(SoundManager.instance.mLoudClick, 1f);       
        mUpgradePlayButton.gameObject.SetActive(true);
        iTween.MoveTo(mUpgradePlayButton, iTween.Hash("position", new Vector3(mUpgradePlayButton.transform.localPosition.x, -176f, mUpgradePlayButton.transform.localPosition.z), "islocal", true, "time", 2, "easetype", iTween.EaseType.easeOutQuad));
    }

    /// <summary>
    /// Adds to GameManager's total right away, and the HUD counts up to it from whatever it
    /// currently shows. When a stud object is given, it flies to the stud target and grows to scale
    /// 5, and destroyStud removes it on arrival.
    /// </summary>
    public void AddStuds(int _studs, GameObject _studObject = null)
    {
        if (!gameObject)
        {
            return;
        }
        GameManager.instance.mCurrentStuds += _studs;

        iTween.ValueTo(gameObject, iTween.Hash("from", mDisplayedStuds, "to", GameManager.instance.mCurrentStuds, "time", mStudCountUpTimer, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "addUpStuds", "onupdatetarget", gameObject));

        if (_studObject)
        {
            // Parenting to the main camera makes the camera-local target follow the camera while
            // the stud flies.
            _studObject.transform.parent = Camera.main.transform;
            iTween.MoveTo(_studObject, iTween.Hash("position", CameraFollowScript.instance.mStudTweenLocation.localPosition, "islocal", true, "time", mStudMovetoUITime, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "destroyStud", "oncompletetarget", gameObject, "oncompleteparams", _studObject));
            iTween.ScaleTo(_studObject, iTween.Hash("scale", new Vector3(5, 5, 5), "time", mStudMovetoUITime, "easetype", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// Set by AnimateRageBarStart so TurnOnHud starts the rage bar only once.
    /// </summary>
    bool mIsAnimatingRage = false;
    public AudioSource mVideoAudio;
    public AudioSource mStartAudio;

    /// <summary>
    /// Sets rage to 75% of its maximum, so a max of 100 gives 75, and plays the start sound.
    /// </summary>
    public void AnimateRageBarStart()
    {
        mIsAnimatingRage = true;
        GameManager.instance.mCurrentDinoController.mCurrentRage = GameManager.instance.mCurrentDinoController.mRageMax * 0.75f;
        mStartAudio.Play();

    }

    void PlayRageSound()
    {
        mRageBarAudio.PlaySound();
    }

    /// <summary>
    /// Always writes the value into the dino's rage. It can first fire the keyboard "Press"
    /// trigger: this needs preLaunch, a value above 55% of max and the prompt still in its recorded
    /// start state. The value must also be rising, and the prompt active in the hierarchy.
    /// </summary>
    void adjustRage(float _value) {

        //if in beginning of game and above beginning amount and the keyboardkeyvisual is active, then animate
        if(GameManager.instance.currentState == GameManager.GameState.preLaunch)
        if (_value > .55 * GameManager.instance.mCurrentDinoController.mRageMax &&
            mKeyboardAnim.GetCurrentAnimatorStateInfo(0).nameHash == mStartStateHash)
        {
            // Compared before the assignment below, so this detects a rise: with max 100, going
            // from 58 to 60 presses.
            if (_value > GameManager.instance.mCurrentDinoController.mCurrentRage && mKeyboardAnim.gameObject.activeInHierarchy)
            {
                    mKeyboardAnim.SetTrigger("Press");
            }
        }
        GameManager.instance.mCurrentDinoController.mCurrentRage = _value;
   
   }

    /// <summary>
    /// Pops the HUD stud icon to 300 in 0.1 s, then tweenDown returns it to 200; the flown stud is
    /// destroyed at once.
    /// </summary>
    void destroyStud(GameObject _collectedStud)
    {
        
        iTween.ScaleTo(mStudGO, iTween.Hash("scale", new Vector3(300, 300, 300), "time", 0.1f, "delay", 0, "easetype", iTween.EaseType.linear, "oncomplete", "tweenDown", "oncompletetarget", gameObject));
        Destroy(_collectedStud);
    }

    void tweenDown()
    {
        iTween.ScaleTo(mStudGO, iTween.Hash("scale", new Vector3(200, 200, 200), "time", 0.1f, "delay", 0, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Returns the stud label and sprite to scale 1, each with its own time and delay.
    /// </summary>
    void tweenStudUIDown()
    {
        iTween.ScaleTo(mStudsLabel.gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", mStudLabelScaleTimeDown, "delay", mStudLabelScaleDelayTimeDown, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(mStudsSprite.gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", mStudSpriteScaleTimeDown, "delay", mStudSpriteScaleDelayTimeDown, "easetype", iTween.EaseType.easeOutQuad));
    }
    /// <summary>
    /// Floors the tweened value so the HUD shows whole studs.
    /// </summary>
    void addUpStuds(float _value)
    {
        mDisplayedStuds = Mathf.FloorToInt(_value);
    }

    /// <summary>
    /// Adds the points to GameManager's total; Update shows them on the next frame.
    /// </summary>
    public void AddDestructionPoints(int _points, Transform _worldPos)
    {
        showDestructionLabel(_points, _worldPos);
    }

    void showDestructionLabel(int _points, Transform _worldPos) {
        
        GameManager.instance.mCurrentPoints += _points;
    }

    void addPoints(int _points) {

        GameManager.instance.mCurrentPoints += _points;


    }

    void hideLabel(GameObject _go)
    {
        _go.SetActive(false);
    }

    /// <summary>
    /// The logo fades in over 2.5 s after 1 s and holds full alpha until 6 s. It then fades out
    /// over 1 s, and showEndingCutscene runs at 7 s. The two tweens do not overlap because the
    /// first ends at 3.5 s.
    /// </summary>
    public void FadeToCredits()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 2.5f, "delay", 1f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "fadeCreditsIn", "onupdatetarget", gameObject));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "delay", 6f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "fadeCreditsOut", "onupdatetarget", gameObject, "oncomplete", "showEndingCutscene", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Hides the logo and goes straight on to prepForEndGameResults.
    /// </summary>
    void showEndingCutscene()
    {
        mUICamera.enabled = false;
        mCreditsLogo.gameObject.SetActive(false);
        prepForEndGameResults();
    }

    /// <summary>
    /// Hides the credits canvas and camera, turns the UI camera on and the HUD off, and shows the
    /// end credits background. It then runs a 1 s fade whose completion turns mCreditsBackground
    /// off.
    /// </summary>
    void prepForEndGameResults()
    {
        mCreditsCanvasGO.gameObject.SetActive(false);
        mCreditsCameraGO.SetActive(false);
        mUICamera.enabled = true;
        mHud.gameObject.SetActive(false);

        mEndGameCreditsBackground.SetActive(true);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 1f, "delay", 0f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "fadeCreditsOut", "onupdatetarget", gameObject, "oncomplete", "turnBackgroundOff", "oncompletetarget", gameObject));

    }

    void turnBackgroundOff()
    {
        mCreditsBackground.gameObject.SetActive(false);
    }

    /// <summary>
    /// Logo fade-in callback; writes white with the given alpha.
    /// </summary>
    void fadeCreditsIn(float _value)
    {
        Color colorRef = Color.white;
        colorRef.a = _value;
        mCreditsLogo.color = colorRef;
    }
    /// <summary>
    /// Same body as fadeCreditsIn, used by the fade-out tweens.
    /// </summary>
    void fadeCreditsOut(float _value)
    {
        Color colorRef = Color.white;
        colorRef.a = _value;
        mCreditsLogo.color = colorRef;
    }

    /// <summary>
    /// Found by name in Awake when left unassigned.
    /// </summary>
    public GameObject mTrappedKeyboardAnim;
    /// <summary>
    /// Hidden and parked low in ShowEndGameScreen, then raised by hideDinoPart.
    /// </summary>
    public GameObject mUpgradePlayButton;

    /// <summary>
    /// For each of Legs, Head and Body with set digit 2, 3 or 4 saved as 1, this finds the child of
    /// that name among the first three in the matching End group. It hides that child and the child
    /// at the same index in the pre-game group, so both groups must list their parts in the same
    /// order. Nothing here shows them again.
    /// </summary>
    void checkUpgradeIconsToBeShown()
    {

        if (PlayerPrefs.GetInt("Legs2") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mDiloUpgradesEnd.transform.GetChild(i).name == "Legs2")
                {
                    mDiloUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mDiloUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        if (PlayerPrefs.GetInt("Head2") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mDiloUpgradesEnd.transform.GetChild(i).name == "Head2")
                {
                    mDiloUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mDiloUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        if (PlayerPrefs.GetInt("Body2") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mDiloUpgradesEnd.transform.GetChild(i).name == "Body2")
                {
                    mDiloUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mDiloUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // Set 3 compares against mTrexUpgradesEnd, the same group spawnDinoParts uses for digit 3.
        if (PlayerPrefs.GetInt("Legs3") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mTrexUpgradesEnd.transform.GetChild(i).name == "Legs3")
                {
                    mTrexUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mTrexUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        if (PlayerPrefs.GetInt("Body3") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mTrexUpgradesEnd.transform.GetChild(i).name == "Body3")
                {
                    mTrexUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mTrexUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        if (PlayerPrefs.GetInt("Head3") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mTrexUpgradesEnd.transform.GetChild(i).name == "Head3")
                {
                    mTrexUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mTrexUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // Set 4 compares against mIrexUpgradesEnd, matching digit 4 in spawnDinoParts.
        if (PlayerPrefs.GetInt("Legs4") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mIrexUpgradesEnd.transform.GetChild(i).name == "Legs4")
                {
                    mIrexUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mIrexUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        if (PlayerPrefs.GetInt("Body4") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mIrexUpgradesEnd.transform.GetChild(i).name == "Body4")
                {
                    mIrexUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mIrexUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        if (PlayerPrefs.GetInt("Head4") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                if (mIrexUpgradesEnd.transform.GetChild(i).name == "Head4")
                {
                    mIrexUpgrades.transform.GetChild(i).gameObject.SetActive(false);
                    mIrexUpgradesEnd.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
        }
    }
