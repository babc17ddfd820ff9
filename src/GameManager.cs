/*
 * Runs a single round of the game as a scene-wide singleton that other scripts reach through its
 * static instance. Start seeds saved progress on first play, resets any locked part left equipped,
 * marks the goal that the saved CurrentGoal points at and hides finished tutorial arrows. It then
 * opens either the beginning screen or the upgrade screen. Update drives a small state machine: in
 * preLaunch it waits for Space to launch the dinosaur and start a decaying speed boost, and in
 * launched it drains the dinosaur's rage each frame. EndGameSuccess and EndGame close the run, set
 * map and upgrade panels by goal index and show the end screen; DropNet and HitThingsUp act on
 * what those two leave behind.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so readers must wait until Start or later; a second GameManager in the
	/// scene would replace it.
	/// </summary>
	public static GameManager instance;

	public List<GameObject> mUpgradesCollected;

	/// <summary>
	/// Update only acts in preLaunch and launched; both end methods set endRun, which stops the
	/// rage drain.
	/// </summary>
	public enum GameState
	{
		idle,
		preLaunch,
		launched,
		endRun
	}

	/// <summary>
	/// Switched to launched by preLaunchChecks and to endRun by EndGameSuccess and EndGame.
	/// </summary>
	public GameState currentState;

	public int mCurrentStuds;

	public int mCurrentPoints;

	/// <summary>
	/// Copy of the stud count taken in startGame, before any studs are earned in the run.
	/// </summary>
	public int mStudsOnLoad;

	public GameObject mHelicopter;

	/// <summary>
	/// Spawned by EndGame; DropNet reads it, so DropNet needs EndGame to have taken its helicopter
	/// branch first.
	/// </summary>
	private GameObject mCurrHeli;

	public GameObject mBlastParticle;

	public GameObject mSingleObjectParticle;

	/// <summary>
	/// Tutorial arrows; Start hides each one whose saved target flag equals 1.
	/// </summary>
	public GameObject mTutGyro;

	public GameObject mTutGyro2;

	public GameObject mTutTree;

	public GameObject mTutFence;

	public GameObject mTutSecondFence;

	/// <summary>
	/// Indexed by the saved CurrentGoal; each entry needs a child named GoalTarget, which Start
	/// activates for the current goal.
	/// </summary>
	public List<GameObject> mGoals;

	public Camera[] cinematicCameras;

	public List<Transform> mGoalTransforms;

	[Range (0,10)]
	public float mBuildRageTime = 3;

	public GameObject mCurrentDinoGO;

	public DinosaurController mCurrentDinoController;

	
	[Range (1,30)]
	public float mDestructionLevelDivisor;

	/// <summary>
	/// Multiplies both parts of the rage drain in postLaunchChecks; 1 leaves the drain unchanged.
	/// </summary>
	public float mTrappedMultiplier = 1;

	private bool mPlayerBoosted;

	public bool mSuccess;

	/// <summary>
	/// Goal index read at the end of a run, before EndGameSuccess advances CurrentGoal, so
	/// HitThingsUp works on the goal just reached.
	/// </summary>
	public int mPreviousGoal;

	public Material mDiloMat;

	public Material mTrexMat;

	public Material mIrexMat;


	//pausing variables
	public GameObject mPauseBtn;
	/// <summary>
	/// PauseGame puts the play icon on the pause button's first child image while paused and the
	/// pause icon while running.
	/// </summary>
	public Sprite mPauseHover;
	public Sprite mPlayHover;
	public Sprite mPlayNormal;
	public Sprite mPauseNormal;
	public SpriteState mPlaySpriteState;
	public SpriteState mPauseSpriteState;

	public List<ParticleSystem>mRageParticles;
	public List<ParticleSystem>mRageParticlesEnd;

	public List<ParticleSystem>mRageParticlesShock;
	public List<ParticleSystem>mRageParticlesShockEnd;

	public RuntimeAnimatorController mSmallDinoIconController;
	public RuntimeAnimatorController mLargeDinoIconController;

	//testing variable

	public bool mHitKillVolume;

	//testing goals

	public bool mTestGoal1;
	/// <summary>
	/// Each test switch overrides CurrentGoal in Start and moves the dinosaur to a fixed spot; if
	/// several are on, the last one checked wins.
	/// </summary>
	public bool mTestGoal2;
	public bool mTestGoal3;

	public Camera mBiteCamera;

	/// <summary>
	/// Mirrors Time.timeScale == 0 as toggled by PauseGame.
	/// </summary>
	public bool mIsPaused;

	void Awake()
	{
		instance = this;

	}

	void Start () 
	{

		// iTween.AudioTo takes volume, pitch and time, so the fade object's audio goes to volume 0
		// at normal pitch over one second.
		if(Fade.instance)
			iTween.AudioTo(Fade.instance.gameObject, 0,1,1);
		// A missing key reads as 0, so a normal load runs startGame and only a stored 1 opens the
		// upgrade screen; Restart clears that flag before reloading.
		if(PlayerPrefs.GetInt("startwithupgrade") == 0)
		{
			startGame();
		}
		else // we need to adjust light/UI stuff when we start on the upgrade screen
		{
			UIManager.instance.mLetterBoxBackgroundGO.GetComponent<Image>().color = Color.white;
			UIManager.instance.ShowUpgradeScreen();
		}
		// Legs1 is written as 1 here, so it reads 0 only when no save exists yet; the block seeds
		// zero studs, first-tier parts unlocked and equipped, higher tiers locked and unseen,
		// stats at 1 and goal 0.
		if(PlayerPrefs.GetInt("Legs1") == 0)
		{
			PlayerPrefs.SetInt("StudsCollected",0);
			PlayerPrefs.SetInt("Legs1",1);
			PlayerPrefs.SetInt("Head1",1);
			PlayerPrefs.SetInt("Body1",1);
			PlayerPrefs.SetInt("Legs2",0);
			PlayerPrefs.SetInt("Head2",0);
			PlayerPrefs.SetInt("Body2",0);
			PlayerPrefs.SetInt("Legs3",0);
			PlayerPrefs.SetInt("Head3",0);
			PlayerPrefs.SetInt("Body3",0);
			PlayerPrefs.SetInt("Legs4",0);
			PlayerPrefs.SetInt("Head4",0);
			PlayerPrefs.SetInt("Body4",0);
			PlayerPrefs.SetInt("Legs2Seen",0);
			PlayerPrefs.SetInt("Head2Seen",0);
			PlayerPrefs.SetInt("Body2Seen",0);
			PlayerPrefs.SetInt("Legs3Seen",0);
			PlayerPrefs.SetInt("Head3Seen",0);
			PlayerPrefs.SetInt("Body3Seen",0);
			PlayerPrefs.SetInt("Legs4Seen",0);
			PlayerPrefs.SetInt("Head4Seen",0);
			PlayerPrefs.SetInt("Body4Seen",0);
			PlayerPrefs.SetInt("DestructionBaseStat",1);
			PlayerPrefs.SetInt("RageBaseStat",1);
			PlayerPrefs.SetInt("TurningBaseStat",1);
			PlayerPrefs.SetInt("LegsCurrent",1);
			PlayerPrefs.SetInt("HeadCurrent",1);
			PlayerPrefs.SetInt("BodyCurrent",1);
			PlayerPrefs.SetInt("Destruction",1);
			PlayerPrefs.SetInt("Rage",1);
			PlayerPrefs.SetInt("Turning",1);
			PlayerPrefs.SetInt("CurrentGoal",0);
		}


		//If we have upgrades unlocked already, we need to make sure to pull them off cooldown
		if(PlayerPrefs.GetInt("Legs" + UpgradeManager.instance.mCurrentLegsIndex) == 0 && PlayerPrefs.GetInt("startwithupgrade") == 0)
		{
			// Reached when the equipped legs tier has no unlock flag on a normal start; e.g. index
			// 3 with Legs3 at 0 falls back to tier 1 and hides the locked overlay. Body and head
			// follow the same rule.
			PlayerPrefs.SetInt("LegsCurrent", 1);
			UpgradeManager.instance.mCurrentLegsIndex = 1;
			UpgradeManager.instance.mLegsLockedImage.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("Body" + UpgradeManager.instance.mCurrentBodyIndex) == 0 && PlayerPrefs.GetInt("startwithupgrade") == 0)
		{
			PlayerPrefs.SetInt("BodyCurrent", 1);
			UpgradeManager.instance.mCurrentBodyIndex = 1;
			UpgradeManager.instance.mBodyLockedImage.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("Head" + UpgradeManager.instance.mCurrentHeadIndex) == 0 && PlayerPrefs.GetInt("startwithupgrade") == 0)
		{
			PlayerPrefs.SetInt("HeadCurrent", 1);
			UpgradeManager.instance.mCurrentHeadIndex = 1;
			UpgradeManager.instance.mHeadLockedImage.gameObject.SetActive(false);
		}

		// These run after first-play seeding so it cannot overwrite them, and before the goal loop
		// so the overridden CurrentGoal picks the target shown.
		if(mTestGoal1)
		{
			PlayerPrefs.SetInt("CurrentGoal",0);
			mCurrentDinoGO.transform.position = new Vector3(6,-15,612);
		}
		if(mTestGoal2)
		{
			PlayerPrefs.SetInt("CurrentGoal",1);
			mCurrentDinoGO.transform.position = new Vector3(9,-45,1772);
		}
		if(mTestGoal3)
		{
			PlayerPrefs.SetInt("CurrentGoal",2);
			mCurrentDinoGO.transform.position = new Vector3(13,-45,3015);
		}

		for(int i = 0; i < mGoals.Count; i ++)
		{
			if(PlayerPrefs.GetInt("CurrentGoal") == i)
			{
				mGoals[i].transform.FindChild("GoalTarget").gameObject.SetActive(true);
			}
		}

		//disable tutorial arrows if we've already completed them
		if(PlayerPrefs.GetInt("gyrotarget") == 1)
		{
			mTutGyro.gameObject.SetActive(false);
			mTutGyro2.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("treetarget") == 1)
		{
			mTutTree.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("fencetarget") == 1)
		{
			mTutFence.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("secondfencetarget") == 1)
		{
			mTutSecondFence.gameObject.SetActive(false);
		}

	}


	void Update()
	{
		if(currentState == GameState.preLaunch)
		{
			preLaunchChecks();
		}
		else if(currentState == GameState.launched) 
		{
			postLaunchChecks();
		}
	}

	void postLaunchChecks()
	{
		if(mCurrentDinoController.mCurrentRage > 0)
		{
			// The hit timer counts down by frame time and is set to 0 the frame after it runs out.
			if(mCurrentDinoController.mLastHitCurrentTime > 0)
			{
				mCurrentDinoController.mLastHitCurrentTime-=Time.deltaTime;
			}
			else
			{
				mCurrentDinoController.mLastHitCurrentTime = 0;
			}
			// Share of the hit timer already spent: 0 when it is full at mLastHitTimeMax, 1 once
			// it has run to 0.
			float timeLeft = 1 - mCurrentDinoController.mLastHitCurrentTime / mCurrentDinoController.mLastHitTimeMax;
			// Drain per second is min rate times multiplier, plus spent share times multiplier
			// times (max minus min) over (5 minus rageMax times 0.8 over 115). With min 1, max 5,
			// multiplier 1, rageMax 115 and an empty timer: 1 + 4 / 4.2, about 1.95 per second; a
			// full timer gives 1.
			mCurrentDinoController.mCurrentRage-=Time.deltaTime * mCurrentDinoController.mRageDecMultiplierMin * mTrappedMultiplier + 
				timeLeft * mTrappedMultiplier * (mCurrentDinoController.mRageDecMultiplierMax-mCurrentDinoController.mRageDecMultiplierMin) * Time.deltaTime /
					(5 - mCurrentDinoController.mRageMax * 0.8f / 115);
		}

	}

	void preLaunchChecks()
	{
		// Launch needs Space this frame, a HUD object, an unpaused game (timeScale exactly 1) and
		// more than 10 rage.
		if(Input.GetKeyDown(KeyCode.Space) && UIManager.instance.mHud && Time.timeScale == 1 && mCurrentDinoController.mCurrentRage > 10)
		{
			UIManager.instance.HideInstructions();
			currentState = GameState.launched;
			mCurrentDinoController.LaunchDinosaur();
			startBoost();
		}
	}




	public void startBoost()
	{

		// Linear tween from 3 to 0 over 3 seconds calling boostPlayer every frame, so the boost
		// falls by 1 per second, e.g. 1.5 halfway.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from",3,
			"to", 0,
			"time", 3,
			"easetype", iTween.EaseType.linear,
			"onupdate", "boostPlayer",
			"onupdatetarget", gameObject));

	}

	void boostPlayer(float _value)
	{
		// Once the run leaves launched, later tween updates are ignored and the last boost written
		// stays on the controller.
		if(currentState == GameState.launched)
		{
			mCurrentDinoController.mSpeedBoost = _value;
		}
	}

	

	void startGame()
	{
		UIManager.instance.ShowBeginningScreen();
		UIManager.instance.mDisplayedStuds = PlayerPrefs.GetInt("StudsCollected");
		mCurrentStuds = PlayerPrefs.GetInt("StudsCollected");
		mStudsOnLoad = mCurrentStuds;
		// Joins the three one-based part indices as digits in legs, body, head order: indices 0,
		// 2, 1 give "132", logged as 132.
		string _gaString = (UpgradeManager.instance.mCurrentLegsIndex +1).ToString();
		_gaString +=(UpgradeManager.instance.mCurrentBodyIndex +1).ToString();
		_gaString +=(UpgradeManager.instance.mCurrentHeadIndex +1).ToString();
		if(GoogleAnalyticsV3.instance)
		{
			GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
				.SetEventCategory("JurassicWorld")
				.SetEventAction("GameStarted")
				.SetEventLabel("DinoChosen")
				.SetEventValue(int.Parse(_gaString)));
		}
	}
	//PauseButton
	public void PauseGame()
	{
		// A timeScale of 0 counts as paused, so this call resumes; any other value pauses.
		if(Time.timeScale == 0)
		{
			//scale it up
			Time.timeScale = 1;
			mIsPaused = false;
			// Resuming sets volume from the sound manager's mute flag rather than always to 1.
			if(SoundManager.instance.mIsMuted)
			{
				AudioListener.volume = 0;
			}
			else
			{
				AudioListener.volume = 1;
			}
			mPauseBtn.transform.GetChild(0).GetComponent<Image>().sprite = mPauseNormal;
			mPauseBtn.GetComponent<Button>().spriteState = mPauseSpriteState;
			if(GoogleAnalyticsV3.instance)
			{
				GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
					.SetEventCategory("JurassicWorld")
					.SetEventAction("UnpauseGame"));
			}
		}
		else
		{
			Time.timeScale = 0;
			mIsPaused = true;
			AudioListener.volume = 0;
			mPauseBtn.transform.GetChild(0).GetComponent<Image>().sprite = mPlayNormal;
			mPauseBtn.GetComponent<Button>().spriteState = mPlaySpriteState;
			if(GoogleAnalyticsV3.instance)
			{
				GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
					.SetEventCategory("JurassicWorld")
					.SetEventAction("PauseGame"));
			}
		}

	}


	void changeCameraOffset(float _value)
	{
		CameraFollowScript.instance.mZFollowOffset = _value;
	}



	/// <summary>
	/// Uses mPreviousGoal, so it must run after EndGameSuccess or EndGame has set it.
	/// </summary>
	public void HitThingsUp()
	{

		foreach(Obstacle _ob in mGoals[mPreviousGoal].GetComponentsInChildren<Obstacle>())
		{
			_ob.EnableChildCollision();
		}
		foreach(Rigidbody _rb in mGoals[mPreviousGoal].GetComponentsInChildren<Rigidbody>())
		{
			// The light mass lets the push scatter the pieces; integer Random.Range excludes its
			// maximum, giving sideways force from -100 to 99 and upward force from 100 to 299.
			_rb.mass = .07f;
			_rb.AddForce(new Vector3(Random.Range(-100,100),Random.Range(100,300),Random.Range(-100,100)));
		}
	}

	

	void tweenSoundsDownVictory()
	{
		SoundManager.instance.TweenSoundsDown();
	}


	public void EndGameSuccess()
	{
		UIManager.instance.mUICamera.enabled = false;
		// A kinematic rigidbody stops physics from moving the dinosaur under the end screen.
		mCurrentDinoGO.rigidbody.isKinematic = true;
		SoundManager.instance.PlayClip(SoundManager.instance.mStingerFail,0.8f);
		UIManager.instance.mCameraIcon.SetActive(false);
		SoundManager.instance.TweenSoundsDown();
		mSuccess = true;
		UIManager.instance.AddStuds(100, null);
		mCurrentDinoController.mAnim.speed = 1;
		UIManager.instance.mDelayEndGame = UIManager.instance.mDelayEndGameSuccess;
		// Goal 0 lights no map dots and one upgrade panel; each later goal adds a dot and a panel,
		// up to three of each. Indices above 3 leave them as they were.
		int _goalIndex = PlayerPrefs.GetInt("CurrentGoal");
		mPreviousGoal = _goalIndex;
		if(_goalIndex == 0)
		{
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(false);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(false);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(false);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(false);
			UIManager.instance.mIrexUpgradesEnd.SetActive(false);
			UIManager.instance.mMapSpline.material.SetTextureOffset("_MainTex", new Vector2(0,0));
		}
		else if(_goalIndex == 1)
		{
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(true);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(false);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(false);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(true);
			UIManager.instance.mIrexUpgradesEnd.SetActive(false);
			UIManager.instance.mMapSpline.material.SetTextureOffset("_MainTex", new Vector2(0,0));
		}
		else if(_goalIndex == 2)
		{
			// Only the third goal adds the credits time to the end delay.
			UIManager.instance.mDelayEndGame += UIManager.instance.mDelayEndGameCreditsAddedTime;
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(true);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(true);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(false);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(true);
			UIManager.instance.mIrexUpgradesEnd.SetActive(true);
			UIManager.instance.mMapSpline.material.SetTextureOffset("_MainTex", new Vector2(0,0));
		}
		else if(_goalIndex == 3)
		{
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(true);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(true);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(true);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(true);
			UIManager.instance.mIrexUpgradesEnd.SetActive(true);
			UIManager.instance.mMapSpline.material.SetTextureOffset("_MainTex", new Vector2(0,0));
		}
		if(GoogleAnalyticsV3.instance)
		{
			GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder()
				.SetEventCategory("JurassicWorld")
				.SetEventAction("EndGameSuccess")
				.SetEventLabel("Goal")
				.SetEventValue(_goalIndex));
		}
		//if we're not already on the last goal, move to the next goal
		if(_goalIndex < mGoals.Count)
		{
			
			// With three goals, index 2 is below the count, so CurrentGoal becomes 3; index 3 is
			// not, so it stays 3.
			PlayerPrefs.SetInt("CurrentGoal",_goalIndex+1);
		}

		// Setting endRun before the end screen stops Update's rage drain.
		currentState = GameState.endRun;
		UIManager.instance.ShowEndGameScreen();

	}

	/// <summary>
	/// Failed run: plays a growl sized by body tier and the fail stinger, stops music and sets map
	/// and panels like EndGameSuccess for goals 0 to 2, leaving CurrentGoal unchanged.
	/// </summary>
	public void EndGame()
	{

		int _goalIndex = PlayerPrefs.GetInt("CurrentGoal");

		mPreviousGoal = _goalIndex;

		if(UIManager.instance.mTrappedKeyboardAnim)
		{
			UIManager.instance.mTrappedKeyboardAnim.SetActive(false);
		}
		
		//if its a big model
		if(PlayerPrefs.GetInt("BodyCurrent") > 2)
		{
			// Body tiers 3 and up use the big growl, tiers 1 and 2 the small one.
			SoundManager.instance.PlayClip(SoundManager.instance.mBigDinoGrowl, 1f);
		}
		else
		{
			SoundManager.instance.PlayClip(SoundManager.instance.mSmallDinoGrowl, 1f);
		}
	
		SoundManager.instance.PlayClip(SoundManager.instance.mStingerFail,0.8f);
		SoundManager.instance.mBackgroundMusic.Stop();
		SoundManager.instance.TweenSoundsDown();

		if(_goalIndex == 0)
		{
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(false);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(false);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(false);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(false);
			UIManager.instance.mIrexUpgradesEnd.SetActive(false);
		}
		else if(_goalIndex == 1)
		{
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(true);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(false);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(false);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(true);
			UIManager.instance.mIrexUpgradesEnd.SetActive(false);
		}
		else if(_goalIndex == 2)
		{
			UIManager.instance.mFirstGoalDot.gameObject.SetActive(true);
			UIManager.instance.mSecondGoalDot.gameObject.SetActive(true);
			UIManager.instance.mThirdGoalDot.gameObject.SetActive(false);
			UIManager.instance.mDiloUpgradesEnd.SetActive(true);
			UIManager.instance.mTrexUpgradesEnd.SetActive(true);
			UIManager.instance.mIrexUpgradesEnd.SetActive(true);
		}
		currentState = GameState.endRun;
		if(!mHitKillVolume)
		{
			// With mHitKillVolume set no helicopter spawns; otherwise it appears 30 units below
			// the dinosaur and is parented to it so it follows, and the end delay offset is
			// zeroed.
			mCurrHeli = Instantiate(mHelicopter,mCurrentDinoGO.transform.position + new Vector3(0,-30,0),transform.rotation) as GameObject;
			mCurrHeli.transform.parent = instance.mCurrentDinoGO.transform;
			UIManager.instance.mEndGameDelayOffset = 0;
		}

		UIManager.instance.ShowEndGameScreen();

	}


	public void DropNet()
	{
		//set net to visible
		mCurrHeli.transform.GetChild(0).gameObject.SetActive(true);
		// Depends on the helicopter's child order: child 0 is the net shown, child 1 falls under
		// gravity with its collider off.
		mCurrHeli.transform.GetChild(1).rigidbody.isKinematic = false;
		mCurrHeli.transform.GetChild(1).rigidbody.useGravity = true;
		mCurrHeli.transform.GetChild(1).collider.enabled = false;
		SoundManager.instance.PlayClip(SoundManager.instance.mNetDrop, 1f);
	}

	public void RestartLevel()
	{
		SoundManager.instance.PlayClip(SoundManager.instance.mLoudClick, 1f);
		SoundManager.instance.TweenAllSoundsDown();
		// Invoke runs on scaled time, so this half-second wait does not elapse while timeScale is
		// 0.
		Invoke("Restart",.5f);
	}
	public void Restart()
	{
		// Clearing the flag makes the reloaded scene go through startGame instead of opening on
		// the upgrade screen.
		if(PlayerPrefs.GetInt("startwithupgrade") == 1)
		{
			PlayerPrefs.SetInt("startwithupgrade",0);
		}
		if(Fade.instance)
		{
			Fade.instance.FadeAndLoad(Application.loadedLevelName);
		}
		else
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}




}
