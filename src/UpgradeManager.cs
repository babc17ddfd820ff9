/*
 * Runs the pre-run upgrade screen. Which head, body and legs set is equipped, and which sets are
 * unlocked, live in PlayerPrefs. Each equip path writes the chosen index to its HeadCurrent,
 * BodyCurrent or LegsCurrent pref, sums the equipment modifiers, rebuilds a static preview
 * dinosaur and then resizes three pairs of stat bars; later steps read what earlier ones wrote. On
 * Start the code either wipes progress when no save exists or restores the saved parts. Earned
 * upgrade levels become tiles that iTween grows, flies to an icon and hides, each hide widening a
 * stat bar by one step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour {

	/// <summary>
	/// Set in Start, so other scripts can reach this component through it only after that Start has
	/// run.
	/// </summary>
	public static UpgradeManager instance;
	public GameObject mCurrentButtonSelected;
	/// <summary>
	/// Equipped set per slot, 1 to 4. The lock checks read these fields while LoadDinosaurParts
	/// reads the matching prefs, so both must be updated together.
	/// </summary>
	public int mCurrentHeadIndex = 1;
	public int mCurrentBodyIndex = 1;
	public int mCurrentLegsIndex = 1;
	public Image mHeadLockedImage;
	public Image mBodyLockedImage;
	public Image mLegsLockedImage;
	public RectTransform mDestructionModifierBar;
	public RectTransform mRageModifierBar;
	public RectTransform mTurningModifierBar;
	public RectTransform mDestructionStatsBar;
	public RectTransform mRageStatsBar;
	public RectTransform mTurningStatsBar;
	public Button mPlayGameBtn;
	public GameObject mLargeDinosaurGO;
	public GameObject mSmallDinosaurGO;
	public GameObject mCurrentDino;
	public Transform mDinoTrans;
	public GameObject mParticlesHead;
	public GameObject mParticlesBody;
	public GameObject mParticlesLegs;
	/// <summary>
	/// Only the type field is used here: it is parsed from slot name plus index, e.g. "Legs2", and
	/// matched against mUpgradeStats.
	/// </summary>
	public UpgradeType mCurrentLegs;
	public UpgradeType mCurrentBody;
	public UpgradeType mCurrentHead;
	/// <summary>
	/// Refilled on every preview rebuild with the GameObjects of all mesh renderers in the newly
	/// spawned dinosaur.
	/// </summary>
	public List<GameObject> mDinoParts;
	/// <summary>
	/// Indexed directly by set number; each entry must equal the first four characters of that
	/// set's mesh names.
	/// </summary>
	public List<string> mDinoPrefixes;
	/// <summary>
	/// Renderers switched on for each slot in the last rebuild; they receive the locked material
	/// when that slot's set is not unlocked.
	/// </summary>
	public List<MeshRenderer> mCurrentDinoHead;
	public List<MeshRenderer> mCurrentDinoBody;
	public List<MeshRenderer> mCurrentDinoLegs; 
	/// <summary>
	/// Modifier table: each entry whose type equals an equipped part's type adds its three
	/// modifiers.
	/// </summary>
	public List<UpgradeType> mUpgradeStats; 
	/// <summary>
	/// Sums rebuilt by applyEqModifiers and read by loadBarProgress, so they are stale until that
	/// method runs.
	/// </summary>
	private float mDestructionEqModifier;
	private float mRageEqModifier;
	private float mTurningEqModifier;

	/// <summary>
	/// Bar width is level * mBarWidthMultiplier + mBarWidthBase; hideUpgrade inverts this formula,
	/// so both must keep the same shape.
	/// </summary>
	[Range(1,10)]
	public float mBarWidthMultiplier;

	[Range(1,100)]
	public int mBarHeight;

	[Range(1,40)]
	public int mBarWidthBase;
	/// <summary>
	/// Collider centre used when the equipped legs set is below 3.
	/// </summary>
	public Vector3 mSmallDinoColliderPos;

	void Start() {
		instance = this;
		// GetInt returns 0 for a missing key, ResetProgress sets this stat to 1 and the code here
		// only increments it, so 0 marks a player with no saved progress.
		if(PlayerPrefs.GetInt("TurningBaseStat") == 0) {
			ResetProgress();
			// Equipping set 1 in every slot after the reset refreshes the preview, modifiers and
			// play button state.
			SetHeadPart(1);
			SetBodyPart(1);
			SetLegsPart(1);
			applyEqModifiers();
			loadBarProgress();

		}
		else {
			// This build runs with the index fields as they stand before the saved ones are read;
			// the SwitchXPart(0) calls below rebuild it with the loaded values.
			LoadDinosaurParts();
			mCurrentLegsIndex = PlayerPrefs.GetInt("LegsCurrent");
			mCurrentBodyIndex = PlayerPrefs.GetInt("BodyCurrent");
			mCurrentHeadIndex = PlayerPrefs.GetInt("HeadCurrent");
			// A step of 0 keeps the loaded index but runs the full refresh and clears the seen
			// flag of each equipped part.
			SwitchHeadPart(0);
			SwitchBodyPart(0);
			SwitchLegsPart(0);
			applyEqModifiers();
			loadBarProgress();
		}
		// playSoftClick is silent while this source is disabled, so the switch calls above click
		// only if it was already enabled.
		GetComponent<AudioSource>().enabled = true;

		// spawnUpgrades starts its loop from LastUpgradeLevel, so after this sync it finds no
		// levels to spawn until CurrentUpgradeLevel grows again.
		if(PlayerPrefs.GetInt ("CurrentUpgradeLevel") != PlayerPrefs.GetInt("LastUpgradeLevel")) {
			PlayerPrefs.SetInt("LastUpgradeLevel", PlayerPrefs.GetInt ("CurrentUpgradeLevel"));
		}
	
	}

	//Starts the spawning process of the upgrade tiles on the upgrade collector
	private void spawnUpgrades() {
		mLastUpgradeLevel = PlayerPrefs.GetInt("LastUpgradeLevel");
		int lActualLevel = PlayerPrefs.GetInt("CurrentUpgradeLevel");
		// One tile per level from the last shown to the current level; e.g. last 2, current 5
		// gives i = 2, 3, 4, spawning turning, shield and rage tiles.
		for(int i = mLastUpgradeLevel; i < lActualLevel; i++) {
			// Counts tiles across calls; the nth tile waits n * mSpawnUpgradeDelay before growing,
			// which staggers them.
			mUpgradesEarned++;
			GameObject lAddedUpgrade;
			if(i % 3 == 0) {
				lAddedUpgrade = Instantiate(mShieldGameObject, Vector3.zero, transform.rotation) as GameObject;
				// The base stat is saved at once; the tile animation only changes bar width on
				// screen.
				PlayerPrefs.SetInt("DestructionBaseStat", PlayerPrefs.GetInt("DestructionBaseStat") + 1);
			}
			else if(i % 3 == 1) {
				lAddedUpgrade = Instantiate(mRageGameObject, Vector3.zero, transform.rotation) as GameObject;
				PlayerPrefs.SetInt("RageBaseStat", PlayerPrefs.GetInt("RageBaseStat") + 1);
			}
			else {
				lAddedUpgrade = Instantiate(mTurningGameObject, Vector3.zero, transform.rotation) as GameObject;
				PlayerPrefs.SetInt("TurningBaseStat", PlayerPrefs.GetInt("TurningBaseStat") + 1);
			}
			// With worldPositionStays false the tile keeps its local transform, which is then
			// zeroed at the spawn point.
			lAddedUpgrade.transform.SetParent(mUpgradeSpawnPosition, false);
			lAddedUpgrade.transform.localPosition = new Vector3(0f, 0f, 0f);
			// Starts near zero scale so the ease-out-back tween pops the tile up; on completion
			// iTween sends moveUpgrade to this object with the tile as argument.
			lAddedUpgrade.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
			iTween.ScaleTo(lAddedUpgrade, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.25f, "easetype", iTween.EaseType.easeOutBack, "delay", (mUpgradesEarned * mSpawnUpgradeDelay), "oncomplete", "moveUpgrade", "oncompletetarget", gameObject, "oncompleteparams", lAddedUpgrade));
		}
	}

	//Moves the upgrade tiles to their corresponding bar in the side menu
	public void moveUpgrade(GameObject _upgrade) {
		Vector3 lDestination;
		// Instantiate names copies after the prefab plus "(Clone)", so this matches copies of the
		// ShieldUpgrade and RageUpgrade prefabs; any other name flies to the turning icon.
		if(_upgrade.name == "ShieldUpgrade(Clone)") {
			lDestination = mShieldIcon.transform.position;
		}
		else if(_upgrade.name == "RageUpgrade(Clone)") {
			lDestination = mRageIcon.transform.position;
		}
		else {
			lDestination = mTurningIcon.transform.position;
		}
		// After a 0.3 s delay and a 0.4 s flight, iTween delivers the tile to hideUpgrade by
		// message, which reaches this private method.
		iTween.MoveTo(_upgrade, iTween.Hash( "position", lDestination, "time", 0.4f, "delay", 0.3f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "hideUpgrade", "oncompletetarget", gameObject, "oncompleteparams", _upgrade ));
	}

	//Hides the upgrade tile and ups the corresponding stat bar by a level
	private void hideUpgrade(GameObject _upgrade) {
		RectTransform lStatBar;
		if(_upgrade.name == "ShieldUpgrade(Clone)") {
			lStatBar = mDestructionStatsBar;
		}
		else if(_upgrade.name == "RageUpgrade(Clone)") {
			lStatBar = mRageStatsBar;
		}
		else {
			lStatBar = mTurningStatsBar;
		}
		// Recovers the bar's level from its width and adds one; e.g. base 10, multiplier 5, width
		// 25 gives level 3, so the new width is 4 * 5 + 10 = 30.
		lStatBar.sizeDelta = new Vector2(((lStatBar.sizeDelta.x - mBarWidthBase) / mBarWidthMultiplier + 1) * mBarWidthMultiplier + mBarWidthBase, mBarHeight);
		_upgrade.SetActive(false);
	}

	//Flashes the red color of the destruction bars to highlight the increase
	private void tweenColor(Color _myColor) {
		// Both destruction bars share one colour, so repeated calls with changing colours flash
		// them in step.
		mDestructionModifierBar.gameObject.GetComponent<Image>().color = _myColor;
		mDestructionStatsBar.gameObject.GetComponent<Image>().color = _myColor;
	}

	//Pulses the equip buttons of every part set that has a part flagged as seen
	private void checkForPulsing() {
		// Checks sets 2 to 4 only; a seen flag of 1 in any of them starts the pulse on both
		// buttons of that slot and sets its pulse flag.
		for(int i = 2; i < 5; i++) {
			if(PlayerPrefs.GetInt("Body" + i + "Seen") == 1) {
				pulseButton(mLeftBodyButton);
				pulseButton(mRightBodyButton);
				mPulseBody = true;
			}
			if(PlayerPrefs.GetInt("Legs" + i + "Seen") == 1) {
				pulseButton(mLeftLegsButton);
				pulseButton(mRightLegsButton);
				mPulseLegs = true;
			}
			if(PlayerPrefs.GetInt("Head" + i + "Seen") == 1) {
				pulseButton(mLeftHeadButton);
				pulseButton(mRightHeadButton);
				mPulseHead = true;
			}
		}
	}
	
	//Pulses the button for made available
	public void pulseButton(GameObject _button) {
		// The tween is named after the button so the SwitchXPart methods can stop it with
		// StopByName; pingPong repeats it until stopped.
		iTween.ScaleTo (_button, iTween.Hash ("scale", new Vector3 (1.15f, 1.15f, 1.15f), "name", _button.name, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear, "time", 0.4f));
	}

	//Sound Methods
	private void playLoudClick() {
		// No enabled check here, unlike playSoftClick.
		audio.PlayOneShot(mLoudClick);
	}
	private void playSoftClick() {
		if(GetComponent<AudioSource>().enabled) {
			audio.PlayOneShot(mSoftClick);
		}
	}

	//Used by lots of buttons, just plays the lovely default button hover sound
	public void PlayHoverSound() {
		audio.PlayOneShot(mHoverSound);
	}

	//Used only for debugging, adds a bunch of studs to your stash to play with
	public void AddStuds() {
		// Adds 1000 to the saved stud count; a missing key counts as 0.
		PlayerPrefs.SetInt("StudsCollected", (PlayerPrefs.GetInt ("StudsCollected") + 1000));
	}

	//Resets the players progress by resetting all of prefs for the next run
	public void ResetProgress() {
		playLoudClick();
		PlayerPrefs.SetInt("StudsCollected", 0);
		PlayerPrefs.SetInt("CurrentUpgradeLevel", 0);
		// Set 1 of each slot starts unlocked (1) and sets 2 to 4 locked (0); checkForLockedGame
		// and LoadDinosaurParts read these flags.
		PlayerPrefs.SetInt("Legs1", 1);
		PlayerPrefs.SetInt("Head1", 1);
		PlayerPrefs.SetInt("Body1", 1);
		
		PlayerPrefs.SetInt("Legs2", 0);
		PlayerPrefs.SetInt("Head2", 0);
		PlayerPrefs.SetInt("Body2", 0);
		
		PlayerPrefs.SetInt("Legs3", 0);
		PlayerPrefs.SetInt("Head3", 0);
		PlayerPrefs.SetInt("Body3", 0);

		PlayerPrefs.SetInt("Legs4", 0);
		PlayerPrefs.SetInt("Head4", 0);
		PlayerPrefs.SetInt("Body4", 0);

		// Base stats start at 1, which Start also uses to tell a saved game from a fresh one.
		PlayerPrefs.SetInt("DestructionBaseStat", 1);
		PlayerPrefs.SetInt("RageBaseStat", 1);
		PlayerPrefs.SetInt("TurningBaseStat", 1);

		PlayerPrefs.SetInt("LegsCurrent", 1);
		PlayerPrefs.SetInt("HeadCurrent", 1);
		PlayerPrefs.SetInt("BodyCurrent", 1);

		// Totals with modifiers; loadBarProgress overwrites them from base stat plus modifier.
		PlayerPrefs.SetInt("Destruction", 1);
		PlayerPrefs.SetInt("Rage", 1);
		PlayerPrefs.SetInt("Turning", 1);

		PlayerPrefs.SetInt("CurrentGoal", 0);
		PlayerPrefs.SetInt("LastUpgradeLevel", 0);
		PlayerPrefs.SetInt("CurrentUpgradeLevel", 0);
		PlayerPrefs.SetInt("gyrotarget", 0);
		PlayerPrefs.SetInt("treetarget", 0);
		PlayerPrefs.SetInt("fencetarget", 0);
		PlayerPrefs.SetInt("secondfencetarget", 0);
		PlayerPrefs.SetInt("startwithupgrade", 0);

		// These calls read the values just written to PlayerPrefs, so they must stay after the
		// writes.
		loadCurrentParts();
		LoadDinosaurParts();
		loadBarProgress();
	}

	//Used in early debugging to unlock all upgrades
	public void UnlockAllUpgrades() {
		// Sets every unlock flag of sets 1 to 4 to 1; the preview and play button are not
		// refreshed here, so they update on the next equip call.
		PlayerPrefs.SetInt("Legs1", 1);
		PlayerPrefs.SetInt("Head1", 1);
		PlayerPrefs.SetInt("Body1", 1);
		
		PlayerPrefs.SetInt("Legs2", 1);
		PlayerPrefs.SetInt("Head2", 1);
		PlayerPrefs.SetInt("Body2", 1);
		
		PlayerPrefs.SetInt("Legs3", 1);
		PlayerPrefs.SetInt("Head3", 1);
		PlayerPrefs.SetInt("Body3", 1);

		
		PlayerPrefs.SetInt("Legs4", 1);
		PlayerPrefs.SetInt("Head4", 1);
		PlayerPrefs.SetInt("Body4", 1);
	}


	//For each set do the same thing - Head
	public void SetHeadPart(int _index) { 
		mCurrentHeadIndex = _index;
		// Sets 2, 3 and 4 each swap the material of the particle system and its first child; set 1
		// or any other index leaves the material as it was.
		if(mCurrentHeadIndex == 2 ) {
			mParticlesHead.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
			mParticlesHead.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
		}
		else if(mCurrentHeadIndex == 3) {
			mParticlesHead.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
			mParticlesHead.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
		}
		else if(mCurrentHeadIndex == 4) {
			mParticlesHead.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
			mParticlesHead.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
		}
		mParticlesHead.SetActive(true);
		// The pref must be written before LoadDinosaurParts, which reads HeadCurrent rather than
		// the field.
		PlayerPrefs.SetInt("HeadCurrent", mCurrentHeadIndex);
		// Enum.Parse throws ArgumentException if no Upgrade member is named "Head" plus the index.
		mCurrentHead.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Head" + mCurrentHeadIndex);
		// Modifiers are summed before loadBarProgress, which reads them to size the bars and save
		// the totals.
		applyEqModifiers();
		LoadDinosaurParts();
		loadBarProgress();
		checkForLockedGame();
	}

	//Body
	public void SetBodyPart(int _index) { 
		// Same steps as SetHeadPart for the body slot; BodyCurrent above 2 also selects the large
		// dinosaur in LoadDinosaurParts.
		mCurrentBodyIndex = _index;
		if(mCurrentBodyIndex == 2 ) {
			mParticlesBody.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
			mParticlesBody.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
		}
		else if(mCurrentBodyIndex == 3) {
			mParticlesBody.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
			mParticlesBody.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
		}
		else if(mCurrentBodyIndex == 4) {
			mParticlesBody.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
			mParticlesBody.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
		}
		mParticlesBody.SetActive(true);
		PlayerPrefs.SetInt("BodyCurrent", mCurrentBodyIndex);
		mCurrentBody.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Body" + mCurrentBodyIndex);
		applyEqModifiers();
		LoadDinosaurParts();
		loadBarProgress();
		checkForLockedGame();
	}

	//Legs
	public void SetLegsPart(int _index) { 
		// Same steps as SetHeadPart for the legs slot; legs sets below 3 also move the preview
		// collider centre.
		mCurrentLegsIndex = _index;
		if(mCurrentLegsIndex == 2 ) {
			mParticlesLegs.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
			mParticlesLegs.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mDiloMat;
		}
		else if(mCurrentLegsIndex == 3) {
			mParticlesLegs.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
			mParticlesLegs.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mTrexMat;
		}
		else if(mCurrentLegsIndex == 4) {
			mParticlesLegs.GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
			mParticlesLegs.transform.GetChild(0).GetComponent<ParticleSystem>().renderer.material = GameManager.instance.mIrexMat;
		}
		mParticlesLegs.SetActive(true);
		PlayerPrefs.SetInt("LegsCurrent", mCurrentLegsIndex);
		mCurrentLegs.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Legs" + mCurrentLegsIndex);
		applyEqModifiers();
		LoadDinosaurParts();
		loadBarProgress();
		checkForLockedGame();
	}
		
	//Increments the head segment set by one on button press
	public void SwitchHeadPart(int _inc) { 
		playSoftClick ();
		// Wraps only when landing exactly on 5 or 0, so steps of -1, 0 or +1 keep the index in 1
		// to 4; e.g. 4 + 1 goes to 1 and 1 - 1 goes to 4.
		mCurrentHeadIndex += _inc;
		if(mCurrentHeadIndex == 5) {
			mCurrentHeadIndex = 1;
		}
		if(mCurrentHeadIndex == 0) {
			mCurrentHeadIndex = 4;
		}
		// Viewing a set clears its seen flag.
		PlayerPrefs.SetInt("Head" + mCurrentHeadIndex + "Seen", 0);
		// mPulseHead ends true if any set 1 to 4 still has a seen flag of 1, otherwise false.
		for(int i = 1; i < 5; i++) {
			if(PlayerPrefs.GetInt("Head" + i + "Seen") == 1) {
				mPulseHead = true;
				break;
			} else {
				mPulseHead = false;
			}
		}
		// Both pulses are stopped only when nothing is left to flag and a tween is running on the
		// left button.
		if(!mPulseHead && iTween.Count (mLeftHeadButton) > 0) {
			iTween.StopByName(mLeftHeadButton, mLeftHeadButton.name);
			iTween.StopByName(mRightHeadButton, mRightHeadButton.name);
		}
		PlayerPrefs.SetInt("HeadCurrent", mCurrentHeadIndex);
		mCurrentHead.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Head" + mCurrentHeadIndex);
		applyEqModifiers();
		LoadDinosaurParts();
		loadBarProgress();
		checkForLockedGame();
	}

	//Increments the body segment set by one on button press
	public void SwitchBodyPart(int _inc) { 
		playSoftClick ();
		// Same wrap and seen-flag handling as SwitchHeadPart, for the body slot.
		mCurrentBodyIndex += _inc;
		if(mCurrentBodyIndex == 5) {
			mCurrentBodyIndex = 1;
		}
		if(mCurrentBodyIndex == 0) {
			mCurrentBodyIndex = 4;
		}
		PlayerPrefs.SetInt("Body" + mCurrentBodyIndex + "Seen", 0);
		for(int i = 1; i < 5; i++) {
			if(PlayerPrefs.GetInt("Body" + i + "Seen") == 1) {
				mPulseBody = true;
				break;
			} else {
				mPulseBody = false;
			}
		}
		if(!mPulseBody && iTween.Count (mLeftBodyButton) > 0) {
			iTween.StopByName(mLeftBodyButton, mLeftBodyButton.name);
			iTween.StopByName(mRightBodyButton, mRightBodyButton.name);
		}
		PlayerPrefs.SetInt("BodyCurrent", mCurrentBodyIndex);
		mCurrentBody.type  = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Body" + mCurrentBodyIndex);
		applyEqModifiers();
		LoadDinosaurParts();
		loadBarProgress();
		checkForLockedGame();
	}

	//Increments the leg segment set by one on button press
	public void SwitchLegsPart(int _inc) { 
		playSoftClick ();
		// Same wrap and seen-flag handling as SwitchHeadPart, for the legs slot.
		mCurrentLegsIndex += _inc;
		if(mCurrentLegsIndex == 5) {
			mCurrentLegsIndex = 1;
		}
		if(mCurrentLegsIndex == 0) {
			mCurrentLegsIndex = 4;
		}
		PlayerPrefs.SetInt("Legs" + mCurrentLegsIndex + "Seen", 0);
		for(int i = 1; i < 5; i++) {
			if(PlayerPrefs.GetInt("Legs" + i + "Seen") == 1) {
				mPulseLegs = true;
				break;
			} else {
				mPulseLegs = false;
			}
		}
		if(!mPulseLegs && iTween.Count (mLeftLegsButton) > 0) {
			iTween.StopByName(mLeftLegsButton, mLeftLegsButton.name);
			iTween.StopByName(mRightLegsButton, mRightLegsButton.name);
		}
		PlayerPrefs.SetInt("LegsCurrent", mCurrentLegsIndex);
		mCurrentLegs.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Legs" + mCurrentLegsIndex);
		applyEqModifiers();
		LoadDinosaurParts();
		loadBarProgress();
		checkForLockedGame();

	}
		
	//Locks the play button if we don't have a full set
	private void checkForLockedGame() {
		// An unlock flag of 0, or a missing key, for any equipped slot disables Play; all three
		// must be unlocked to enable it.
		if(PlayerPrefs.GetInt("Head" + mCurrentHeadIndex) == 0 || PlayerPrefs.GetInt("Body" + mCurrentBodyIndex) == 0 || PlayerPrefs.GetInt("Legs" + mCurrentLegsIndex) == 0) {
			mPlayGameBtn.interactable = false;
		}
		else {
			mPlayGameBtn.interactable = true;
		}
	}

	//Takes the equipped parts from the prefs: indexes, part types, modifiers and the play button
	private void loadCurrentParts() {
		// Fills indexes and part types from the prefs but does not rebuild the preview or bars, so
		// callers follow with LoadDinosaurParts and loadBarProgress.
		mCurrentHeadIndex = PlayerPrefs.GetInt("HeadCurrent");
		mCurrentBodyIndex = PlayerPrefs.GetInt("BodyCurrent");
		mCurrentLegsIndex = PlayerPrefs.GetInt("LegsCurrent");
		mCurrentHead.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Head" + mCurrentHeadIndex);
		mCurrentBody.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Body" + mCurrentBodyIndex);
		mCurrentLegs.type = (UpgradeType.Upgrade) System.Enum.Parse( typeof(UpgradeType.Upgrade), "Legs" + mCurrentLegsIndex);
		applyEqModifiers();
		checkForLockedGame();
	}

	//Handles the getting the name of the object it's on(tells whether or not it's head, body or legs, and set the index
	//based off of that.
	public void SelectUpgrade(GameObject _btn) {
		// The button name encodes slot and set: the first four characters are the slot and the
		// fifth is the set digit, e.g. "Body3" stores BodyCurrent = 3. Shorter names or a
		// non-digit fifth character throw.
		PlayerPrefs.SetInt(_btn.name.Substring(0, 4) + "Current", int.Parse (_btn.name.Substring(4, 1)));
		loadCurrentParts();
		LoadDinosaurParts();
		loadBarProgress();
	}

	//Fades to the second scene, where they play, muhaha >:)
	public void PlayGame() {
		playSoftClick();
		// Loads the play scene by name through the Fade singleton.
		Fade.instance.FadeAndLoad("JurassicWorldLevel");
	}

	//Sums up the stat modifiers of the parts the player has equipped
	//Modifies each stat based on the modifier "mod" value given in the inspector
	private void applyEqModifiers() {
		// Zeroed first so the sums reflect only the current equipment.
		mDestructionEqModifier = 0;
		mRageEqModifier = 0;
		mTurningEqModifier = 0;
		// Each entry is tested against all three slots; e.g. head entry destruction 2, body entry
		// 1 and legs entry 0 give mDestructionEqModifier 3. Duplicate entries of one type add
		// twice.
		for(int i = 0; i < mUpgradeStats.Count; i++) {
			if(mUpgradeStats[i].type == mCurrentLegs.type) {
				mDestructionEqModifier += mUpgradeStats[i].mDestructionModifier;
				mRageEqModifier += mUpgradeStats[i].mRageModifier;
				mTurningEqModifier += mUpgradeStats[i].mTurningModifier;
			}
			if(mUpgradeStats[i].type == mCurrentBody.type) {
				mDestructionEqModifier += mUpgradeStats[i].mDestructionModifier;
				mRageEqModifier += mUpgradeStats[i].mRageModifier;
				mTurningEqModifier += mUpgradeStats[i].mTurningModifier;
			}
			if(mUpgradeStats[i].type == mCurrentHead.type) {
				mDestructionEqModifier += mUpgradeStats[i].mDestructionModifier;
				mRageEqModifier += mUpgradeStats[i].mRageModifier;
				mTurningEqModifier += mUpgradeStats[i].mTurningModifier;
			}
		}
	}

	//This is the monster method for loading the correct dinosaur parts onto the dinosaur prefab.
	private void LoadDinosaurParts() {
		// Clearing the renderer lists before the rebuild keeps the lock material from being
		// applied to renderers of the destroyed dinosaur.
		mCurrentDinoBody.Clear();
		mCurrentDinoHead.Clear();
		mCurrentDinoLegs.Clear();
		Destroy(mCurrentDino);
		GameObject lTempDino;
		// Body sets above 2 use the large prefab and sets 1 and 2 the small one; both branches
		// then run the same part matching.
		if(PlayerPrefs.GetInt("BodyCurrent") > 2) {
			lTempDino = Instantiate(mLargeDinosaurGO, mDinoTrans.position, mDinoTrans.rotation) as GameObject;
			mDinoParts.Clear();
			// Called on the freshly spawned copy before any part is hidden, so every mesh is
			// collected.
			MeshRenderer[] lMeshes = lTempDino.GetComponentsInChildren <MeshRenderer>();
			foreach(MeshRenderer lMesh in lMeshes) {
				mDinoParts.Add(lMesh.gameObject);
			}
			for(int j = 0; j < mDinoParts.Count; j++) {
				mDinoParts[j].SetActive(false); //Toggles off every part so we can toggle on the right stuff and move on with our lives...and code...
			}
			// A mesh belongs to a slot when its first four characters equal that slot's set prefix
			// and it ends in that slot's suffix. Names under four characters throw in Substring.
			for(int i = 0; i < mDinoParts.Count; i++) { //Find the prefix to the right body part (remember, they are named like PLOBODY, etc)
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("BodyCurrent"))) {
					// The Length checks require the name to be longer than the suffix before
					// Substring reads its tail.
					if(((mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4,4) == "BODY")
					   || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4,4) == "TAIL")
					   || (mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8,8) == "ARM_LEFT") 
					   || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9,9) == "ARM_RIGHT"))) {
						mDinoParts[i].SetActive(true);
						mCurrentDinoBody.Add(mDinoParts[i].GetComponent<MeshRenderer>());
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("LegsCurrent"))) {
					if(((mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8,8) == "LEG_LEFT") 
					  || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9,9) == "LEG_RIGHT"))) {
						mDinoParts[i].SetActive(true);
						mCurrentDinoLegs.Add(mDinoParts[i].GetComponent<MeshRenderer>());
					}
					// Runs for each mesh with the legs prefix, not only leg meshes, and moves the
					// collider centre for legs sets 1 and 2.
					if(PlayerPrefs.GetInt("LegsCurrent") < 3) {
						lTempDino.GetComponent<CapsuleCollider>().center = mSmallDinoColliderPos;
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("HeadCurrent"))) {
					if((mDinoParts[i].name.Length > 3 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 3,3) == "JAW") 
					   || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4,4) == "HEAD")) {
						mDinoParts[i].SetActive(true);
						mCurrentDinoHead.Add(mDinoParts[i].GetComponent<MeshRenderer>());
					}
				}
			}
		} else {
			lTempDino = Instantiate(mSmallDinosaurGO, mDinoTrans.position, mDinoTrans.rotation) as GameObject;
			mDinoParts.Clear();
			MeshRenderer[] lMeshes = lTempDino.GetComponentsInChildren <MeshRenderer>();
			foreach(MeshRenderer lMesh in lMeshes) {
				mDinoParts.Add(lMesh.gameObject);
			}
			for(int j = 0; j < mDinoParts.Count; j++) {
				mDinoParts[j].SetActive(false);
			}
			for(int i = 0; i < mDinoParts.Count; i++) {
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("BodyCurrent"))) {
					if(((mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4,4) == "BODY")
					    || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4,4) == "TAIL")
					    || (mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8,8) == "ARM_LEFT") 
					    || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9,9) == "ARM_RIGHT"))) {
						mDinoParts[i].SetActive(true);
						mCurrentDinoBody.Add(mDinoParts[i].GetComponent<MeshRenderer>());
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("LegsCurrent"))) {
					if(((mDinoParts[i].name.Length > 8 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 8,8) == "LEG_LEFT") 
					    || (mDinoParts[i].name.Length > 9 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 9,9) == "LEG_RIGHT"))) {
						mDinoParts[i].SetActive(true);
						mCurrentDinoLegs.Add(mDinoParts[i].GetComponent<MeshRenderer>());
					}
					if(PlayerPrefs.GetInt("LegsCurrent") < 3) {
						lTempDino.GetComponent<CapsuleCollider>().center = mSmallDinoColliderPos;
					}
				}
				if(mDinoParts[i].name.Substring(0,4) == getDinoPrefix(PlayerPrefs.GetInt("HeadCurrent"))) {
					if((mDinoParts[i].name.Length > 3 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 3,3) == "JAW") 
					   || (mDinoParts[i].name.Length > 4 && mDinoParts[i].name.Substring(mDinoParts[i].name.Length - 4,4) == "HEAD")) {
						mDinoParts[i].SetActive(true);
						mCurrentDinoHead.Add(mDinoParts[i].GetComponent<MeshRenderer>());
					}
				}
			}
		}
		// The preview is made static: controller off, no gravity and a kinematic rigidbody.
		lTempDino.GetComponent<DinosaurController>().enabled = false;
		lTempDino.GetComponent<Rigidbody>().useGravity = false;
		lTempDino.GetComponent<Rigidbody>().isKinematic = true;
		mCurrentDino = lTempDino;
		
		// The preview is shown only in the end-of-run state or when startwithupgrade is 1;
		// otherwise it stays hidden.
		if(GameManager.instance.currentState == GameManager.GameState.endRun || PlayerPrefs.GetInt("startwithupgrade") == 1) {
			mCurrentDino.SetActive(true);
		} else {
			mCurrentDino.SetActive(false);
		}
		// The lock checks use the index fields, while the meshes above were chosen from the prefs.
		if(PlayerPrefs.GetInt("Head" + mCurrentHeadIndex) == 0) {
			mHeadLockedImage.gameObject.SetActive(true);
			for(int i = 0; i < mCurrentDinoHead.Count; i++) {
				// Component.renderer returns the Renderer on the same object, here the
				// MeshRenderer itself, so that mesh shows the locked material.
				mCurrentDinoHead[i].renderer.material = mLockedDinoMat;
			}
		}
		else {
			mHeadLockedImage.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("Body" + mCurrentBodyIndex) == 0) {
			mBodyLockedImage.gameObject.SetActive(true);
			for(int i = 0; i < mCurrentDinoBody.Count; i++) {
				mCurrentDinoBody[i].renderer.material = mLockedDinoMat;
			}
		}
		else {
			mBodyLockedImage.gameObject.SetActive(false);
		}
		if(PlayerPrefs.GetInt("Legs" + mCurrentLegsIndex) == 0) {
			mLegsLockedImage.gameObject.SetActive(true);
			for(int i = 0; i < mCurrentDinoLegs.Count; i++) {
				mCurrentDinoLegs[i].renderer.material = mLockedDinoMat;
			}
		}
		else {
			mLegsLockedImage.gameObject.SetActive(false);
		}
	}

	//This gets the prefix for the specific body part from the list above.
	public string getDinoPrefix(int _prefixNum) {
		// Set indexes 1 to 4 index this list directly, so it needs at least five entries; entry 0
		// is not reached by them and an out-of-range index throws.
		return mDinoPrefixes[_prefixNum];
	
	}

	//This loads the fraction bars so that they appear to have the right amount of progress based on the players upgrades
	public void loadBarProgress() {
		// Width = stat * mBarWidthMultiplier + mBarWidthBase; e.g. stat 3, multiplier 5 and base
		// 10 give 25.
		mDestructionStatsBar.sizeDelta = new Vector2((PlayerPrefs.GetInt("DestructionBaseStat")) * mBarWidthMultiplier + mBarWidthBase, mBarHeight);
		mDestructionModifierBar.sizeDelta = new Vector2((mDestructionEqModifier * mBarWidthMultiplier) + mBarWidthBase, mBarHeight);
		// The int cast truncates: base 3 plus modifier 1.5 saves Destruction as 4.
		PlayerPrefs.SetInt("Destruction", (int) (PlayerPrefs.GetInt("DestructionBaseStat") + mDestructionEqModifier));
		
		mRageStatsBar.sizeDelta = new Vector2((PlayerPrefs.GetInt("RageBaseStat")) * mBarWidthMultiplier + mBarWidthBase, mBarHeight);
		mRageModifierBar.sizeDelta = new Vector2((mRageEqModifier * mBarWidthMultiplier) + mBarWidthBase, mBarHeight);
		PlayerPrefs.SetInt("Rage", (int) (PlayerPrefs.GetInt("RageBaseStat") + mRageEqModifier));
		
		mTurningStatsBar.sizeDelta = new Vector2((PlayerPrefs.GetInt("TurningBaseStat")) * mBarWidthMultiplier + mBarWidthBase, mBarHeight);
		mTurningModifierBar.sizeDelta = new Vector2((mTurningEqModifier * mBarWidthMultiplier) + mBarWidthBase, mBarHeight);
		PlayerPrefs.SetInt("Turning", (int) (PlayerPrefs.GetInt("TurningBaseStat") + mTurningEqModifier));
		
	}
	/// <summary>
	/// Arrow buttons of each slot; pulseButton targets them and the SwitchXPart methods stop their
	/// tweens by name.
	/// </summary>
	public GameObject mLeftHeadButton;
	public GameObject mRightHeadButton;
	public GameObject mLeftBodyButton;
	public GameObject mRightBodyButton;
	public GameObject mLeftLegsButton;
	public GameObject mRightLegsButton;
	public AudioClip mSoftClick;
	public AudioClip mLoudClick;
	public AudioClip mHoverSound;
	/// <summary>
	/// True while any set in that slot has a seen flag of 1.
	/// </summary>
	public bool mPulseHead;
	public bool mPulseBody;
	public bool mPulseLegs;
	public GameObject mShieldIcon;
	public GameObject mRageIcon;
	public GameObject mTurningIcon;
	public GameObject mShieldGameObject;
	public GameObject mRageGameObject;
	public GameObject mTurningGameObject;
	public Transform mUpgradeSpawnPosition;
	/// <summary>
	/// Count of tiles spawned by spawnUpgrades, used as the multiplier of the spawn delay.
	/// </summary>
	public float mUpgradesEarned;
	public float mSpawnUpgradeDelay;
	/// <summary>
	/// Start level of the spawnUpgrades loop, read from the LastUpgradeLevel pref.
	/// </summary>
	public int mLastUpgradeLevel;
	/// <summary>
	/// Applied to the renderers of any equipped slot that is still locked.
	/// </summary>
	public Material mLockedDinoMat;



}
