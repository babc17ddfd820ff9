/*
 * Drives the player's dinosaur during a run. Rage sets how fast the animator plays, keyboard input
 * steers through a Turn animator parameter, and physics contacts and triggers raise or lower rage,
 * award points, collect pickups and end the run. Start derives tuning once from saved PlayerPrefs
 * upgrade levels. Rage changes go through EnrageDinosaur, which caps the value at mRageMax and
 * writes mCurrentRage through an immediate iTween callback; Update reads that value and ends the
 * run once it reaches zero. Outcomes are reported to the GameManager singleton, while a second
 * idle dinosaur from DinosaurCustomizerManager copies this animator's speed and triggers.
 */
using UnityEngine;
using System;

public class DinosaurController : MonoBehaviour
{
	
	[Range(0.0f,100.0f)]
	public float mRageMax;
	
	[Range(0.0f,5.0f)]
	public float mRageInc;
	
	[Range(0.0f,5.0f)]
	public float mRageDecTimerDelay;
	
	[Range(0.0f,5.0f)]
	public float mRageDecMultiplierMin;
	
	[Range(0.0f,500.0f)]
	public float mRageDecMultiplierMax;
	
	[Range(0.0f,100.0f)]
	public float mCurrentRage;
	
	/// <summary>
	/// Exponent applied to the scaled rage ratio when computing animator speed; values below 1
	/// flatten the curve so low rage still gives noticeable speed.
	/// </summary>
	[Range(0.0f,1.0f)]
	public float mSpeedFallOff;
	
	/// <summary>
	/// Overwritten in Start from the saved Rage level, so the inspector value has no effect at
	/// runtime.
	/// </summary>
	[Range(0.0f,50.0f)]
	public float mSpeedMultiplier;
	
	[Range(0.0f,10.0f)]
	public float mLastHitTimeMax;
	
	/// <summary>
	/// Divides the saved Rage level to get the extra fraction of gain added to each positive rage
	/// change while launched.
	/// </summary>
	[Range(0.0f,100.0f)]
	public float mRageAdditionDivisor;
	
	[Range(0.0f,1.0f)]
	public float mTurnSpeed = 1.0f;
	
	public float mLastHitCurrentTime;
	
	/// <summary>
	/// Captured in Start and used to measure straight-line distance when the run fails, reaches a
	/// goal or hits a kill volume.
	/// </summary>
	private Vector3 mStartLoc;
	
	public float mDistanceTraveled;
	
	public Animator mAnim;
	
	public Transform mRayPos;
	
	public float mDistanceToGoal;
	
	public bool mInvincible;
	
	public LayerMask mLayerMask;
	
	/// <summary>
	/// Added to mSpeedMultiplier before the rage ratio is raised to mSpeedFallOff.
	/// </summary>
	public float mSpeedBoost;
	
	public GameObject mShockParticleEffect;
	
	public ParticleSystem mDustParticle;
	
	public ParticleSystem mBigDustParticle;
	
	public ParticleSystem mUpgradeParticle;
	
	public GameObject mUpgradeParticleOnDisappear;
	
	/// <summary>
	/// Used only by DeparentCameras; SetCamera and BiteCamera work on GameManager's own
	/// cinematicCameras array instead.
	/// </summary>
	public Camera[] cinematicCameras;
	
	/// <summary>
	/// Remembers the last upgrade pickup so the spinUpgrade tween callback knows whose animator to
	/// speed up.
	/// </summary>
	private GameObject mCurrUpgrade;
	
	/// <summary>
	/// Cleared by the rage fail path; once false, Update does nothing for the rest of the run.
	/// </summary>
	private bool dinoAlive = true;
    void SetCamera(int cam)
    {
        // Every cinematic camera is switched off first, so exactly one of them ends up enabled.
        for (int i = 0; i < GameManager.instance.cinematicCameras.Length; i++)
        {
            GameManager.instance.cinematicCameras[i].enabled = false;
        }
        // The array is treated as consecutive blocks of Length/3 cameras, one block per goal. With
        // 9 cameras, goal 2 and cam 1, the index is 1 + 3 * 2 = 7.
        GameManager.instance.cinematicCameras[cam + (GameManager.instance.cinematicCameras.Length / 3) * GameManager.instance.mPreviousGoal].enabled = true;

        if (Camera.main)
        {
            Camera.main.enabled = false;
        }


    }
	
	public void BiteCamera()
	{
		// The bite sequence only runs at goal index 2; at any other goal the call does nothing.
		if(GameManager.instance.mPreviousGoal == 2)
		{
			for (int i = 0; i < GameManager.instance.cinematicCameras.Length; i++)
	        {
	            GameManager.instance.cinematicCameras[i].enabled = false;
	        }
			
			GameManager.instance.mBiteCamera.enabled = true;
			mAnim.SetTrigger("FinalGoal");
			SoundManager.instance.PlayClip(SoundManager.instance.mBiteSound,1.0f);
			
			// Invoke calls FadeToCredits by name after 0.75 seconds, giving the bite animation and
			// sound time to play before the screen changes.
			Invoke("FadeToCredits",.75f);
		}
	}
	
	/// <summary>
	/// Swaps the bite camera for the UI camera and shows the credits background before UIManager
	/// starts its fade.
	/// </summary>
	public void FadeToCredits()
	{
		GameManager.instance.mBiteCamera.enabled = false;
		UIManager.instance.mUICamera.enabled = true;
		UIManager.instance.mCreditsBackground.gameObject.SetActive(true);
		
		UIManager.instance.FadeToCredits();
	}

    /// <summary>
    /// An argument of -1 detaches every camera in this object's array; any other value detaches
    /// only that index. Detached cameras stop following this transform.
    /// </summary>
    public void DeparentCameras(int cam)
    {
        if (cam == -1)
        {
            for (int i = 0; i < cinematicCameras.Length; i++)
            {
                cinematicCameras[i].transform.parent = null;
            }
        }
        else
        {
            cinematicCameras[cam].transform.parent = null;
        }
    }

    void Start()
    {

        mAnim = GetComponent<Animator>();
        // 0.5 is the centred value of Turn; the steering code in Update keeps it between roughly
        // 0.175 and 0.825.
        mAnim.SetFloat("Turn", .5f);

        mStartLoc = transform.position;

        // PlayerPrefs.GetInt returns 0 for a missing key, so turn speed starts at 0.05. A Turning
        // level of 25 gives 25 / 50 + 0.05 = 0.55 per second.
        mTurnSpeed = ((float)PlayerPrefs.GetInt("Turning") / 50) + .05f;

        // mRageMax and mRageInc are added to their inspector values, while the next two values are
        // replaced outright. With a Rage level of 10, mRageMax gains 70 - 30 = 40 and mRageInc
        // gains 3 + 10 / 2 = 8; the division is integer division, so level 11 also gives 5.
        mRageMax += (PlayerPrefs.GetInt("Rage") * 7) - 30;
        mRageInc += 3 + (PlayerPrefs.GetInt("Rage") / 2);
        // With a Rage level of 10, this gives 0.5 + 0.4 = 0.9.
        mSpeedMultiplier = 0.5f + ((float)PlayerPrefs.GetInt("Rage") / 25);
        if (!PlayerPrefs.HasKey("CurrentGoal"))
            PlayerPrefs.SetInt("CurrentGoal", 0);

        // With a Rage level of 10, this gives 2 + 0.1 = 2.1 seconds.
        mLastHitTimeMax = 2f + ((float)PlayerPrefs.GetInt("Rage") / 100);
    }

    void Update()
    {
        if (!dinoAlive)
            return;

        // The idle dinosaur's animator copies this animator's speed every frame so both play in
        // step.
        DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().speed = mAnim.speed;

        // Rage at or below zero ends the run. The dinosaur is frozen by making the rigidbody
        // kinematic without gravity, and dinoAlive stops any further updates.
        if (mCurrentRage <= 0.0f && GameManager.instance.currentState == GameManager.GameState.launched) //Fail Condition
        {
            mAnim.speed = 1.0f;
            mAnim.SetFloat("Rage", 0);

            mDistanceTraveled = Vector3.Distance(mStartLoc, transform.position);

            GameManager.instance.EndGame();
            mAnim.SetTrigger("Fail");

            DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().speed = 1.0f;
            DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().SetTrigger("Fail");

            GetComponent<Rigidbody>().useGravity = false;
            GetComponent<Rigidbody>().isKinematic = true;

            dinoAlive = false;
            return;
        }

        //Speed control based on rage vs maxrage
        if (GameManager.instance.currentState == GameManager.GameState.launched
            && Mathf.Pow(((mCurrentRage / mRageMax) * 5.0f), mSpeedFallOff) > .01f)
        {
            if (mInvincible)
            {
                // Speed is ((rage / max) * (multiplier + boost)) ^ falloff. With rage 50, max 100,
                // multiplier 0.9, boost 0 and falloff 0.5, the speed is 0.45 ^ 0.5, about 0.67.
                // Below the 0.01 gate the speed is left at its previous value.
                mAnim.speed = Mathf.Pow(((mCurrentRage / mRageMax) * (mSpeedMultiplier + mSpeedBoost)), mSpeedFallOff);
            }
            else
            {
                mAnim.speed = Mathf.Pow(((mCurrentRage / mRageMax) * (mSpeedMultiplier + mSpeedBoost)), mSpeedFallOff);
            }

            mAnim.SetFloat("Rage", mCurrentRage);
        }

        if (GameManager.instance.currentState == GameManager.GameState.launched)
        {
            //Turning!
            if ((Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) && mAnim.GetFloat("Turn") > .175f)
            {
                // Left input takes priority. At the left limit, the else branch can still apply
                // right input, and each step can overshoot the limit by one frame's change.
                mAnim.SetFloat("Turn", mAnim.GetFloat("Turn") - Time.deltaTime * mTurnSpeed);
            }
            else if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
            {
                if (mAnim.GetFloat("Turn") < .825f)
                {
                    mAnim.SetFloat("Turn", mAnim.GetFloat("Turn") + Time.deltaTime * mTurnSpeed);
                }
            }
        }

        RaycastHit _hit;
        Vector3 _pos = transform.position + new Vector3(0.0f, 1.0f, 0.0f);

        // The ray starts one unit above the pivot, aims at mRayPos and reaches at most 15 units on
        // mLayerMask layers. When nothing is hit, _hit.collider stays null.
        Physics.Raycast(_pos, mRayPos.position - _pos, out _hit, 15.0f, mLayerMask);

        if (_hit.collider)
        {
            // The offset is 90 minus the angle between the ground normal and the facing direction.
            // Flat ground gives 0, a 20 degree uphill gives -20 and a 20 degree downhill gives
            // +20.
            CameraFollowScript.instance.mCameraUphillOffset = -Vector3.Angle(_hit.normal, transform.forward) + 90.0f;
            
			// Unless the slope is steeper than about 10 degrees uphill, a downward force of 10000
			// is added every frame. Because it is applied per frame, the total push depends on
			// frame rate.
			if (CameraFollowScript.instance.mCameraUphillOffset > -10.0f)
            {
                GetComponent<Rigidbody>().AddForce(new Vector3(0.0f, -1.0f, 0.0f) * 10000.0f);
            }
        }
        else if (GameManager.instance.currentState != GameManager.GameState.endRun)
        {
            // The camera offset is left alone after the run ends, so the end-of-run framing keeps
            // its last value.
            CameraFollowScript.instance.mCameraUphillOffset = 0.0f;
        }
    }

    public void HitStuffUp()
    {
        GameManager.instance.HitThingsUp();
    }
	
	public void PlayRoar()
	{
		if (PlayerPrefs.GetInt("BodyCurrent") > 2)
            SoundManager.instance.PlayClip(SoundManager.instance.mBigDinoGrowl, 1.0f);
        else
            SoundManager.instance.PlayClip(SoundManager.instance.mSmallDinoGrowl, 1.0f);
	}

    public void LaunchDinosaur()
    {
        // Root motion lets the run animation move the body, so animator speed set from rage
        // becomes ground speed.
        mAnim.applyRootMotion = true;
        mAnim.speed = mCurrentRage / mRageMax;
        // Restores the full hit timer at launch, the same reset applied on every rage gain.
        mLastHitCurrentTime = mLastHitTimeMax;
		
		iTween.Stop(UIManager.instance.gameObject);
		
		DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().SetTrigger("Run");
    }

    /// <summary>
    /// Rage changes are ignored once the run has ended. A zero or positive amount counts as a gain
    /// and a negative amount as a shock. Only the upper bound is capped, so a large shock can push
    /// rage below zero, which Update then treats as failure.
    /// </summary>
    public void EnrageDinosaur(float _rage)
    {
        if (GameManager.instance.currentState == GameManager.GameState.endRun)
            return;

        if (_rage >= 0.0f)
        {
            mLastHitCurrentTime = mLastHitTimeMax;

            for (int i = 0; i < GameManager.instance.mRageParticles.Count; i++)
            {
                GameManager.instance.mRageParticles[i].Play();
            }
            for (int i = 0; i < GameManager.instance.mRageParticlesEnd.Count; i++)
            {
                GameManager.instance.mRageParticlesEnd[i].Play();
            }

            if (GameManager.instance.currentState == GameManager.GameState.launched)
            {
                // Gains while launched are scaled by 1 + Rage / mRageAdditionDivisor. With Rage
                // 10, divisor 20 and input 5, the change becomes 5 + 0.5 * 5 = 7.5.
                _rage += (PlayerPrefs.GetInt("Rage") / mRageAdditionDivisor) * _rage;
            }
        }
        else
        {
            for (int i = 0; i < GameManager.instance.mRageParticlesShock.Count; i++)
            {
                GameManager.instance.mRageParticlesShock[i].Play();
            }
            for (int i = 0; i < GameManager.instance.mRageParticlesShockEnd.Count; i++)
            {
                GameManager.instance.mRageParticlesShockEnd[i].Play();
            }

            mShockParticleEffect.GetComponent<ParticleSystem>().Play();

            SoundManager.instance.PlayClip(SoundManager.instance.mElectricalShort, 0.75f);

            mAnim.SetTrigger("Shock");
			
			// Shock effects are repeated on the idle dinosaur so both show the hit.
			DinosaurCustomizerManager.instance.mIdleDino.GetComponent<DinosaurController>().mShockParticleEffect.GetComponent<ParticleSystem>().Play();
			DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().SetTrigger("Shock");
        }

        if (mCurrentRage + _rage > mRageMax)
        {
            // A zero-length iTween ValueTo delivers the target value straight to changeRage, which
            // is the only place mCurrentRage changes after a hit.
            iTween.ValueTo(gameObject, iTween.Hash("from", mCurrentRage, "to", mRageMax, "time", .0f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "changeRage", "onupdatetarget", gameObject));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", mCurrentRage, "to", mCurrentRage + _rage, "time", .0f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "changeRage", "onupdatetarget", gameObject));
        }
    }

    /// <summary>
    /// Called by name from iTween's onupdate.
    /// </summary>
    void changeRage(float _value)
    {
        mCurrentRage = _value;
    }

    public void CutToCinematicCamera()
    {
        Camera.main.enabled = false;
        // Enables the first Camera found under the current goal object after switching off the
        // main camera.
        GameManager.instance.mGoals[GameManager.instance.mPreviousGoal].GetComponentInChildren<Camera>().enabled = true;
    }

    public void SetTimeScale(float _time)
    {
        Time.timeScale = _time;
        // fixedDeltaTime scales with timeScale, keeping physics steps per real second constant: a
        // time scale of 0.5 gives a step of 0.01.
        Time.fixedDeltaTime = 0.02F * Time.timeScale;
    }

    public void PlayDustParticle()
    {
        // After a kill volume has been hit, footstep dust and sound stop.
        if (GameManager.instance.mHitKillVolume)
        {
            return;
        }

        mDustParticle.Play();
        if (PlayerPrefs.GetInt("BodyCurrent") > 2)
            SoundManager.instance.PlayClip(SoundManager.instance.mBigFootSteps[UnityEngine.Random.Range(0, 4)], 0.25f);
        else
            SoundManager.instance.PlayClip(SoundManager.instance.mSmallFootSteps[UnityEngine.Random.Range(0, 2)], 0.25f);
    }

    public void PlayBigDustParticle()
    {
        mBigDustParticle.Play();
        if (PlayerPrefs.GetInt("BodyCurrent") > 2)
            SoundManager.instance.PlayClip(SoundManager.instance.mBigFootSteps[UnityEngine.Random.Range(0, 4)], 1.0f, 1.0f);
        else
            SoundManager.instance.PlayClip(SoundManager.instance.mSmallFootSteps[UnityEngine.Random.Range(0, 2)], 0.75f, 1.0f);
    }

    void OnCollisionEnter(Collision _other)
    {
        // After a failed run, collisions are ignored; after a successful one they still register.
        if (GameManager.instance.currentState == GameManager.GameState.endRun && !GameManager.instance.mSuccess)
        {
            return;
        }

        // First case: the collider's parent has an Obstacle that has not yet been hit and a
        // BadObstacle that has been disabled. It gives rage and points like an ordinary obstacle.
        // If the parent's BadObstacle is not disabled, only the last case below can still apply,
        // and only when the collider itself carries an Obstacle.
        if (_other.transform.parent && _other.transform.parent.GetComponent<Obstacle>() && !_other.transform.parent.GetComponent<Obstacle>().mHasBeenHit && _other.transform.parent.GetComponent<BadObstacle>() && _other.transform.parent.GetComponent<BadObstacle>().mHasBeenDisabled)
        {
            EnrageDinosaur(_other.transform.parent.GetComponent<Obstacle>().mRageInc);
            UIManager.instance.AddDestructionPoints(_other.transform.parent.GetComponent<Obstacle>().mPointsInc, _other.transform);
            // Setting mHasBeenHit stops later contacts with the same obstacle from scoring again.
            _other.transform.parent.GetComponent<Obstacle>().mHasBeenHit = true;

            GameObject go = Instantiate(GameManager.instance.mBlastParticle,
                                        _other.transform.position + new Vector3(0.0f, .5f, 3.0f),
                                        _other.transform.rotation) as GameObject;
            go.audio.clip = SoundManager.instance.mFenceBreaks[UnityEngine.Random.Range(0, SoundManager.instance.mFenceBreaks.Count)];
            go.audio.volume = UnityEngine.Random.Range(SoundManager.instance.mFenceBreakVol.x, SoundManager.instance.mFenceBreakVol.y);
            go.audio.pitch = UnityEngine.Random.Range(SoundManager.instance.mFenceBreakPitch.x, SoundManager.instance.mFenceBreakPitch.y);
            go.audio.Play();

            // The spawned blast object and its sound are removed after two seconds.
            Destroy(go, 2.0f);
        }
        else if (_other.transform.parent && _other.transform.parent.GetComponent<Obstacle>() && !_other.transform.parent.GetComponent<Obstacle>().mHasBeenHit && !_other.transform.parent.GetComponent<BadObstacle>())
        {
            if (_other.transform.parent.GetComponent<Obstacle>().mIsElectric)
            {
                float _destruction = PlayerPrefs.GetInt("Destruction");
                // The loss is mRageMax * percent / 100, multiplied four times by (100 -
                // Destruction) / 100. With max 100, 20 percent and Destruction 50, the loss is -20
                // * 0.0625 = -1.25. At Destruction 100 it becomes 0 and the call is skipped.
                float _rageDec = -mRageMax * _other.transform.parent.GetComponent<Obstacle>().mRageDecreasePercentageOfMax / 100;
                _rageDec *= ((100.0f - _destruction) / 100.0f);
                _rageDec *= ((100.0f - _destruction) / 100.0f);
                _rageDec *= ((100.0f - _destruction) / 100.0f);
                _rageDec *= ((100.0f - _destruction) / 100.0f);
                if (_rageDec < 0.0f)
                {
                    EnrageDinosaur(_rageDec);
                }
            }
            else
            {
                EnrageDinosaur(_other.transform.parent.GetComponent<Obstacle>().mRageInc);
                UIManager.instance.AddDestructionPoints(_other.transform.parent.GetComponent<Obstacle>().mPointsInc, _other.transform);
            }

            _other.transform.parent.GetComponent<Obstacle>().mHasBeenHit = true;

            if (_other.transform.parent.GetComponent<Obstacle>().mIsGenerator)
            {
                // Hitting a generator switches off its electricity.
                _other.transform.parent.GetComponent<Obstacle>().TurnOffElectricity();
            }

            GameObject go = Instantiate(GameManager.instance.mBlastParticle,
                                        _other.transform.position + new Vector3(0.0f, .5f, 3.0f),
                                        _other.transform.rotation) as GameObject;

            go.audio.clip = SoundManager.instance.mFenceBreaks[UnityEngine.Random.Range(0, SoundManager.instance.mFenceBreaks.Count)];
            go.audio.volume = UnityEngine.Random.Range(SoundManager.instance.mFenceBreakVol.x, SoundManager.instance.mFenceBreakVol.y);
            // The pitch is multiplied by timeScale so the break sound matches slow motion.
            go.audio.pitch = UnityEngine.Random.Range(SoundManager.instance.mFenceBreakPitch.x, SoundManager.instance.mFenceBreakPitch.y) * Time.timeScale;
            go.audio.Play();

            Destroy(go, 2.0f);
        }
        else if (_other.gameObject.GetComponent<Obstacle>() && !_other.gameObject.GetComponent<Obstacle>().mHasBeenHit)
        {
            EnrageDinosaur(_other.gameObject.GetComponent<Obstacle>().mRageInc);
            UIManager.instance.AddDestructionPoints(_other.gameObject.GetComponent<Obstacle>().mPointsInc, _other.transform);

            _other.gameObject.GetComponent<Obstacle>().mHasBeenHit = true;
			
			GameObject go = Instantiate(GameManager.instance.mSingleObjectParticle,
                                        _other.transform.position + new Vector3(0.0f, .5f, 1.0f),
                                        _other.transform.rotation) as GameObject;

            go.audio.clip = SoundManager.instance.mTreeBreaks[UnityEngine.Random.Range(0, SoundManager.instance.mTreeBreaks.Count)];
            go.audio.volume = UnityEngine.Random.Range(SoundManager.instance.mTreeBreakVol.x, SoundManager.instance.mTreeBreakVol.y);
            go.audio.pitch = UnityEngine.Random.Range(SoundManager.instance.mTreeBreakPitch.x, SoundManager.instance.mTreeBreakPitch.y);
            go.audio.Play();

            Destroy(go, 2.0f);
        }

        if (_other.transform.parent && _other.transform.parent.name == "gyroball")
        {
            _other.rigidbody.isKinematic = false;
            // The gyroball is pushed sideways away from the dinosaur and forward. A ball 2 units
            // to the right receives (2, 0, 10) * 500 = (1000, 0, 5000).
            _other.rigidbody.AddForce(new Vector3(_other.transform.position.x - transform.position.x, 0.0f, 10.0f) * 500.0f);
        }
    }

    void OnTriggerEnter(Collider _other)
    {
        if (_other.GetComponent<Obstacle>() && _other.GetComponent<Obstacle>().mIsFence)
        {
            // Fence triggers only enable the fence's child collision; they change no rage.
            _other.GetComponent<Obstacle>().EnableChildCollision();
        }
        else if (_other.GetComponent<Obstacle>() && !_other.GetComponent<Obstacle>().mHasBeenHit)
        {
            // Other unhit obstacle triggers reduce rage by their mRageInc.
            EnrageDinosaur(-_other.GetComponent<Obstacle>().mRageInc);
            _other.GetComponent<Obstacle>().mHasBeenHit = true;
        }

        // Reaching the goal saved as CurrentGoal while launched ends the run as a success.
        if (GameManager.instance.currentState == GameManager.GameState.launched && _other.gameObject == GameManager.instance.mGoals[PlayerPrefs.GetInt("CurrentGoal")])
        {
            mDistanceTraveled = Vector3.Distance(mStartLoc, transform.position);

            _other.transform
                  .FindChild("GoalTarget")
                  .gameObject.SetActive(false);
            // The dinosaur object held by GameManager is snapped to the goal's end position. This
            // object is then lowered by 0.78 when LegsCurrent is below 3.
            GameManager.instance.mCurrentDinoGO.transform.position = GameManager.instance.mGoalTransforms[PlayerPrefs.GetInt("CurrentGoal")].position;
			
			if(PlayerPrefs.GetInt("LegsCurrent") < 3)
			{
				transform.position += new Vector3(0,-.78f,0);
			}

            mAnim.SetFloat("Turn", .5f);
            GameManager.instance.EndGameSuccess();
            mAnim.SetTrigger("Success");

            DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().speed = 1.0f;
            DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().SetTrigger("Success");

            // A Rage value of -1 is sent to the animator after the success trigger.
            mAnim.SetFloat("Rage", -1.0f);
        }

        if (_other.transform.parent && _other.transform.parent.name == "ObjTargets")
        {
            // Each target under ObjTargets is recorded as a PlayerPrefs flag named after the
            // object, then hidden so it is counted once.
            PlayerPrefs.SetInt(_other.name, 1);

            _other.gameObject.SetActive(false);
        }

        //Pickups

        if (_other.GetComponent<PickUp>() && !_other.GetComponent<PickUp>().mHasBeenHit)
        {
            if (_other.GetComponent<PickUp>().mType == PickUp.PickUpType.stud)
            {
                UIManager.instance.AddStuds(_other.GetComponent<PickUp>().studAmount, _other.gameObject);
                SoundManager.instance.PlayClip(SoundManager.instance.mStudPickup[UnityEngine.Random.Range(0, SoundManager.instance.mStudPickup.Count)],
                                                UnityEngine.Random.Range(SoundManager.instance.mStudPickupVol.x, SoundManager.instance.mStudPickupVol.y));
            }
            else if (_other.GetComponent<PickUp>().mType == PickUp.PickUpType.upgrade)
            {
                GameManager.instance.mUpgradesCollected.Add(_other.gameObject);

                // The fifth character of the upgrade type's name is parsed as a digit and compared
                // with each DinoType's numeric value. The match picks the material for both
                // upgrade particle effects; when nothing matches, the materials are left
                // unchanged.
                if (int.Parse(_other.GetComponent<PickUp>().mUpgradeType.type.ToString().Substring(4, 1)) == Upgrades.DinoType.Diplo.GetHashCode())
                {
                    mUpgradeParticle.renderer.material = GameManager.instance.mDiloMat;
                    mUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;

                    UIManager.instance.mUpgradeParticleOnDisappear.renderer.material = GameManager.instance.mDiloMat;
                    UIManager.instance.mUpgradeParticleOnDisappear.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
                }
                else if (int.Parse(_other.GetComponent<PickUp>().mUpgradeType.type.ToString().Substring(4, 1)) == Upgrades.DinoType.Rex.GetHashCode())
                {
                    mUpgradeParticle.renderer.material = GameManager.instance.mTrexMat;
                    mUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;

                    UIManager.instance.mUpgradeParticleOnDisappear.renderer.material = GameManager.instance.mTrexMat;
                    UIManager.instance.mUpgradeParticleOnDisappear.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
                }
                else if (int.Parse(_other.GetComponent<PickUp>().mUpgradeType.type.ToString().Substring(4, 1)) == Upgrades.DinoType.Irex.GetHashCode())
                {
                    mUpgradeParticle.renderer.material = GameManager.instance.mIrexMat;
                    mUpgradeParticle.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;

                    UIManager.instance.mUpgradeParticleOnDisappear.renderer.material = GameManager.instance.mIrexMat;
                    UIManager.instance.mUpgradeParticleOnDisappear.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
                }

                // Parenting under the main camera and tweening in local space makes the pickup fly
                // to the UI slot and stay there while the camera moves. The collider is turned off
                // so it cannot trigger again. When the tween completes, turnObject is called.
                _other.gameObject.transform.parent = Camera.main.transform;
                _other.transform.collider.enabled = false;
                iTween.MoveTo(_other.gameObject, iTween.Hash("position", UIManager.instance.mUpgradePos.localPosition, "time", 1, "islocal", true, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "turnObject", "oncompletetarget", gameObject, "oncompleteparams", _other.gameObject));
                _other.GetComponent<PickUp>().ChangeMaterial();
                _other.gameObject.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                mCurrUpgrade = _other.gameObject;
                SoundManager.instance.PlayClip(SoundManager.instance.mStingerUpgrader, 1.0f);
                mUpgradeParticle.Play();
            }

            // Every pickup type is marked as hit, whatever branch ran above.
            _other.GetComponent<PickUp>().mHasBeenHit = true;
        }

        //Cage 
        if (_other.GetComponent<Cage>())
        {
            // An unsprung cage traps the dinosaur: animation stops, velocity is zeroed, and the
            // body is parented to the cage and moved to the cage's parent position. A cage that
            // has already trapped the ball or been broken is broken instead.
            if (!_other.GetComponent<Cage>().mBallTrapped && !_other.GetComponent<Cage>().mBroken)
            {
                mAnim.enabled = false;

                GetComponent<Rigidbody>().velocity = Vector3.zero;
                transform.parent = _other.transform;
                transform.position = _other.transform.parent.position;

                _other.GetComponent<Cage>().mTrapped = true;
                _other.GetComponent<Cage>().SpringTrap();
            }
            else
            {
                _other.GetComponent<Cage>().BreakTrap();
            }
        }

        //Kill boundaries
        if (_other.GetComponent<KillVolume>() && GameManager.instance.currentState == GameManager.GameState.launched)
        {
            mDistanceTraveled = Vector3.Distance(mStartLoc, transform.position);
            // mHitKillVolume also stops footstep effects in PlayDustParticle. Camera following is
            // switched off so the camera stays put while the dinosaur falls.
            GameManager.instance.mHitKillVolume = true;
            GameManager.instance.EndGame();
            GetComponent<Rigidbody>().useGravity = false;
            Camera.main.GetComponent<CameraFollowScript>().enabled = false;
            mAnim.SetTrigger("Fail");
            DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().speed = 1.0f;
            DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().SetTrigger("Fail");
        }

        if (_other.GetComponent<BadObstacle>() && !_other.GetComponent<BadObstacle>().mHasBeenHit)
        {
            _other.GetComponent<BadObstacle>().mHasBeenHit = true;
            // The collider is disabled together with mHasBeenHit so the bad obstacle affects rage
            // at most once, using the same Destruction scaling as electric obstacles.
            _other.collider.enabled = false;
            float _destruction = PlayerPrefs.GetInt("Destruction");
            float _rageDec = -mRageMax * _other.GetComponent<BadObstacle>().rageDecreasePercentageOfMax / 100;
            _rageDec *= ((100.0f - _destruction) / 100.0f);
            _rageDec *= ((100.0f - _destruction) / 100.0f);
            _rageDec *= ((100.0f - _destruction) / 100.0f);
            _rageDec *= ((100.0f - _destruction) / 100.0f);
            if (_rageDec < 0.0f)
            {
                EnrageDinosaur(_rageDec);
            }
        }
    }

    void turnObject(UnityEngine.Object o)
    {
        GameObject go = (GameObject)o;
        // Ramps a value linearly from 1 to 30 over two seconds. spinUpgrade applies it as animator
        // speed, and turnOffObject hides the pickup when the ramp ends.
        iTween.ValueTo(go, iTween.Hash("from", 1, "to", 30, "time", 2, "easetype", iTween.EaseType.linear, "onupdate", "spinUpgrade", "onupdatetarget", gameObject, "oncomplete", "turnOffObject", "oncompletetarget", gameObject, "oncompleteparams", go));
    }

    void spinUpgrade(float _value)
    {
        // Uses mCurrUpgrade, the most recent upgrade collected, rather than the object passed to
        // the tween.
        mCurrUpgrade.transform.GetChild(0).GetComponent<Animator>().speed = _value;
    }

    void turnOffObject(UnityEngine.Object o)
    {
        // Plays the disappear effect and deactivates the pickup, ending the upgrade sequence.
        UIManager.instance.mUpgradeParticleOnDisappear.Play();
        GameObject go = (GameObject)o;
        go.SetActive(false);
    }
}
