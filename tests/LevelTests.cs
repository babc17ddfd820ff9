/*
 * Drives the level scene through its start-up and the run loop, checking what the game writes to
 * PlayerPrefs, which UI and tutorial objects it shows, and how time, rage and state change over
 * simulated seconds. Each test seeds PlayerPrefs before Start(Level) because the level reads saved
 * progress as it loads, and tests that go through Launch get the saved progress only when
 * treetarget is still unset. Waits add up, so each assertion describes the scene at the sum of the
 * waits before it. Dino and Controller are read from GameManager on every use, so they follow
 * whichever dinosaur the level has built.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : LevelTest
{
    [Fact]
    public void AFirstStartWritesTheDefaultsAndShowsTheFirstGoal()
    {
        Start(Level);
        Do("wait 0.1");
        // With no saved keys, the level writes the base stats and the tier 1 legs as 1 and the
        // upgrade level as 0.
        Assert.Equal(1, PlayerPrefs.GetInt("TurningBaseStat"));
        Assert.Equal(1, PlayerPrefs.GetInt("LegsCurrent"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentUpgradeLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("Legs1"));
        // On a first start, only the first of the three goal targets is active, and the tree
        // tutorial is shown.
        Assert.Equal(new[] { true, false, false }, GameManager.instance.mGoals.Select(g => g.transform.FindChild("GoalTarget").gameObject.activeSelf));
        Assert.True(GameManager.instance.mTutTree.activeSelf);
        Assert.Contains("analytics: event JurassicWorld/GameStarted/DinoChosen = 222", Out.ToString());
    }

    [Fact]
    public void SavedStatsWithoutPartsGetTheFirstLaunchKeys()
    {
        // A saved base stat without any owned part still counts as a first launch. The stats go
        // back to 1, the stud count goes to 0, and keys such as Body4Seen are written.
        PlayerPrefs.SetInt("TurningBaseStat", 5);
        PlayerPrefs.SetInt("StudsCollected", 300);
        Start(Level);
        Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("TurningBaseStat"));
        Assert.Equal(0, PlayerPrefs.GetInt("StudsCollected"));
        Assert.Equal(1, PlayerPrefs.GetInt("Legs1"));
        Assert.True(PlayerPrefs.HasKey("Body4Seen"));
    }

    [Fact]
    public void SavedProgressPicksTheGoalHidesFinishedTutorialsAndUnlocksNoPart()
    {
        SavedProgress();
        // LegsCurrent 3 points at legs that were never unlocked, since no Legs3 key is set, so the
        // level falls back to index 1 and shows those legs without the lock image.
        PlayerPrefs.SetInt("LegsCurrent", 3);
        PlayerPrefs.SetInt("CurrentGoal", 1);
        PlayerPrefs.SetInt("gyrotarget", 1);
        Start(Level);
        Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("LegsCurrent"));
        Assert.Equal(1, UpgradeManager.instance.mCurrentLegsIndex);
        Assert.False(UpgradeManager.instance.mLegsLockedImage.gameObject.activeSelf);
        // CurrentGoal 1 activates only the second goal target. gyrotarget and treetarget mark
        // finished tutorials, so those stay hidden while the fence tutorial still shows.
        Assert.Equal(new[] { false, true, false }, GameManager.instance.mGoals.Select(g => g.transform.FindChild("GoalTarget").gameObject.activeSelf));
        Assert.False(GameManager.instance.mTutGyro.activeSelf);
        Assert.False(GameManager.instance.mTutGyro2.activeSelf);
        Assert.False(GameManager.instance.mTutTree.activeSelf);
        Assert.True(GameManager.instance.mTutFence.activeSelf);
    }

    [Fact]
    public void ATestGoalFlagSetBeforeTheFirstFrameMovesTheDinosaurToItsGoal()
    {
        SavedProgress();
        Start(Level);
        // The flag is set in the same step as Start, before the first frame has run, so the level
        // acts on it as it starts: the goal index becomes 1 and the dinosaur is placed at that
        // goal's spot.
        Do("set GameManager GameManager.mTestGoal2 true", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentGoal"));
        Assert.Equal(new Vector3(9, -45, 1772), Dino.transform.position);
        Assert.True(GameManager.instance.mGoals[1].transform.FindChild("GoalTarget").gameObject.activeSelf);
    }

    [Fact]
    public void StartWithUpgradeOpensTheUpgradeScreenInsteadOfTheIntro()
    {
        SavedProgress();
        // With startwithupgrade set, after three seconds the upgrade screen is up and the HUD and
        // pre-game panel are hidden. The state is still idle and no GameStarted analytics event
        // has been logged.
        PlayerPrefs.SetInt("startwithupgrade", 1);
        Start(Level);
        Do("wait 3");
        UIManager ui = UIManager.instance;
        Assert.Equal(Color.white, ui.mLetterBoxBackgroundGO.GetComponent<Image>().color);
        Assert.False(ui.mHud.activeSelf);
        Assert.False(ui.mPreGamePanel.activeSelf);
        Assert.True(UpgradeManager.instance.mCurrentDino.activeSelf);
        Assert.Equal(new Vector3(0, 0, -10), ui.mEndGamePanel2.transform.localPosition);
        Assert.Equal(GameManager.GameState.idle, GameManager.instance.currentState);
        Assert.DoesNotContain("GameStarted", Out.ToString());
    }

    /// <summary>
    /// Returns the names of the renderers on active objects, sorted so the comparison ignores
    /// hierarchy order. An inactive root yields none, which is why the idle copy is activated
    /// before it is compared.
    /// </summary>
    static string[] Shown(GameObject dino)
    {
        return dino.GetComponentsInChildren<MeshRenderer>().Select(r => r.name).OrderBy(n => n).ToArray();
    }

    [Fact]
    public void TheDinosaurIsBuiltFromTheSavedParts()
    {
        SavedProgress();
        // Body 3 and head 4 are both owned and selected, so the large body prefab is used. Its
        // shown meshes mix the TREX body with the IREX head and the RAPT legs.
        PlayerPrefs.SetInt("Body3", 1);
        PlayerPrefs.SetInt("Head4", 1);
        PlayerPrefs.SetInt("BodyCurrent", 3);
        PlayerPrefs.SetInt("HeadCurrent", 4);
        Start(Level);
        Do("wait 0.1");
        Assert.Equal("LargeDinosaur(Clone)", Dino.name);
        Assert.Equal(new[] { "Cube", "IREX_HEAD", "IREX_JAW", "RAPT_LEG_LEFT", "RAPT_LEG_RIGHT", "TREX_ARM_LEFT", "TREX_ARM_RIGHT", "TREX_BODY", "TREX_TAIL" }, Shown(Dino));
        // With the tier 1 RAPT legs the collider center is at height 1; the legs 3 case in the
        // next test raises it to 1.5.
        Assert.Equal(new Vector3(0, 1, 0), Dino.GetComponent<CapsuleCollider>().center);
        Assert.False(Dino.GetComponent<Animator>().applyRootMotion);
        Assert.False(GameObject.Find("DinosaurPlaceholder"));

        // The idle copy shown on the upgrade screen stays inactive, with its controller disabled
        // and no gravity, and uses the LargeDinoIcon animator.
        GameObject idle = DinosaurCustomizerManager.instance.mIdleDino;
        Assert.False(idle.activeSelf);
        Assert.False(idle.GetComponent<DinosaurController>().enabled);
        Assert.False(idle.rigidbody.useGravity);
        Assert.Equal("LargeDinoIcon", idle.GetComponent<Animator>().runtimeAnimatorController.name);
        idle.SetActive(true);
        Assert.Equal(Shown(Dino), Shown(idle));
        // Every transform of the idle copy is on layer 4, and its controller's ray position is its
        // own RayPos child.
        Assert.All(idle.GetComponentsInChildren<Transform>(), t => Assert.Equal(4, t.gameObject.layer));
        Assert.Same(idle.transform.FindChild("RayPos"), idle.GetComponent<DinosaurController>().mRayPos);
    }

    [Fact]
    public void SmallLegsMoveTheColliderAndBigLegsKeepIt()
    {
        SavedProgress();
        // Legs 3 on the tier 1 body gives the Dinosaur prefab with TREX legs, and the collider
        // center rises to 1.5.
        PlayerPrefs.SetInt("Legs3", 1);
        PlayerPrefs.SetInt("LegsCurrent", 3);
        Start(Level);
        Do("wait 0.1");
        Assert.Equal("Dinosaur(Clone)", Dino.name);
        Assert.Equal(new[] { "RAPT_ARM_LEFT", "RAPT_ARM_RIGHT", "RAPT_BODY", "RAPT_HEAD", "RAPT_JAW", "RAPT_TAIL", "TREX_LEG_LEFT", "TREX_LEG_RIGHT" }, Shown(Dino));
        Assert.Equal(new Vector3(0, 1.5f, 0), Dino.GetComponent<CapsuleCollider>().center);
    }

    [Fact]
    public void TheIntroShowsTheMapThenTheVideoWithTimeStoppedThenTheHud()
    {
        Start(Level);
        // At four seconds the intro map is up. The second-goal dot is current and still empty with
        // a width between 96 and 192, the DILO upgrade icons show, and the HUD does not.
        Do("wait 4");
        UIManager ui = UIManager.instance;
        Assert.False(ui.mSecondDotFilled.activeSelf);
        Assert.Same(ui.mSecondDotEmpty, ui.mCurrObj);
        Vector2 size = ui.mSecondDotEmpty.GetComponent<RectTransform>().sizeDelta;
        Assert.InRange(size.x, 96, 192);
        Assert.True(ui.mDiloUpgrades.activeSelf);
        Assert.False(ui.mTrexUpgrades.activeSelf);
        Assert.False(ui.mHud.activeSelf);

        // At 7.5 seconds the tutorial video plays with Time.timeScale at 0, holding the game in
        // preLaunch. By 13.5 seconds the video has stopped, and 2.1 seconds later time runs again
        // and the HUD is back.
        Do("wait 3.5");
        Assert.Equal(0, Time.timeScale);
        Assert.True(ui.mTutMovie.isPlaying);
        Assert.True(ui.mVideoAudio.isPlaying);
        Assert.Equal(GameManager.GameState.preLaunch, GameManager.instance.currentState);
        Do("wait 6");
        Assert.False(ui.mTutMovie.isPlaying);
        Do("wait 2.1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(ui.mHud.activeSelf);
        Assert.False(ui.mVideoFrameGO.activeSelf);
        // Rage enters the pre-launch at three quarters of its maximum; with a maximum of 120 that
        // would be 90.
        Assert.Equal(Controller.mRageMax * 0.75f, Controller.mCurrentRage, 3);
        Assert.True(ui.mStartAudio.isPlaying);
    }

    [Fact]
    public void StopVideoBringsTheHudBackOnceAndTheDotsFollowTheGoal()
    {
        SavedProgress();
        // treetarget 0 takes the intro with the video. CurrentGoal 2 fills the dots for goals two
        // and three and makes the fourth, empty dot current.
        PlayerPrefs.SetInt("treetarget", 0);
        PlayerPrefs.SetInt("CurrentGoal", 2);
        Start(Level);
        Do("wait 7");
        UIManager ui = UIManager.instance;
        Assert.True(ui.mSecondDotFilled.activeSelf && ui.mThirdDotFilled.activeSelf && !ui.mFourthDotFilled.activeSelf);
        Assert.True(ui.mIrexUpgrades.activeSelf);
        Assert.Same(ui.mFourthDotEmpty, ui.mCurrObj);
        Assert.Equal(0, Time.timeScale);

        // StopVideo ends the video early, and 2.1 seconds later time and the HUD are back. Rage is
        // then set to 20 and the wait runs past the video's normal length; rage staying at 20
        // shows that the video ending does not set it again.
        Do("call UIManager StopVideo", "wait 2.1");
        Assert.True(ui.mHud.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Controller.mCurrentRage = 20;
        Do("wait 6");
        Assert.Equal(20, Controller.mCurrentRage);
    }

    [Fact]
    public void SpaceLaunchesOnlyWithRageAboveTenAndTimeRunning()
    {
        SavedProgress();
        Start(Level);
        // Six seconds reach preLaunch on the short intro. Rage of exactly 10 does not launch, and
        // Space does nothing while paused; the second PauseGame resumes, and the next Space
        // launches.
        Do("wait 6");
        Assert.Equal(GameManager.GameState.preLaunch, GameManager.instance.currentState);
        Controller.mCurrentRage = 10;
        Do("press Space");
        Assert.Equal(GameManager.GameState.preLaunch, GameManager.instance.currentState);
        Controller.mCurrentRage = 50;
        Do("call GameManager PauseGame", "press Space");
        Assert.Equal(GameManager.GameState.preLaunch, GameManager.instance.currentState);
        Do("call GameManager PauseGame", "press Space");
        Assert.Equal(GameManager.GameState.launched, GameManager.instance.currentState);
        Assert.True(Controller.mAnim.applyRootMotion);
        Assert.False(UIManager.instance.mKeyboardAnim.gameObject.activeSelf);
        Assert.True(SoundManager.instance.mBackgroundMusic.isPlaying);

        // The launch boost is near 1.5 after 1.5 seconds and back to 0 by 3.1 seconds.
        Do("wait 1.5");
        Assert.InRange(Controller.mSpeedBoost, 1.4f, 1.6f);
        Do("wait 1.6");
        Assert.Equal(0, Controller.mSpeedBoost, 2);
    }

    [Fact]
    public void TheRunDrainsRageSteersFollowsAndShowsTheHud()
    {
        Launch();
        DinosaurController c = Controller;
        float rage = c.mCurrentRage, hit = c.mLastHitCurrentTime, boost = c.mSpeedBoost, dt = Engine.FrameLength;
        Engine.Step();
        // The expected drain for one frame is rebuilt from the values read before the step. The
        // last-hit timer moves back by one frame length, and timeLeft is 1 minus its remaining
        // share of mLastHitTimeMax. The extra drain above the minimum rate is divided by 5 minus
        // mRageMax*0.8/115; for a maximum of 115 that divisor is 4.2.
        float timeLeft = 1 - (hit - dt) / c.mLastHitTimeMax;
        float drain = dt * c.mRageDecMultiplierMin + timeLeft * (c.mRageDecMultiplierMax - c.mRageDecMultiplierMin) * dt / (5 - c.mRageMax * 0.8f / 115);
        Assert.Equal(rage - drain, c.mCurrentRage, 4);
        // Animation speed follows rage: the rage ratio times (multiplier + boost), raised to
        // mSpeedFallOff, using the boost from before the step.
        Assert.Equal(Mathf.Pow(c.mCurrentRage / c.mRageMax * (c.mSpeedMultiplier + boost), c.mSpeedFallOff), c.mAnim.speed, 4);

        // Rage is set to its maximum before each hold so both holds start from the same rage.
        // Holding D moves Turn to about 0.83, and holding LeftArrow for 10 seconds moves it to
        // about 0.17.
        c.mCurrentRage = c.mRageMax;
        Do("hold D 6");
        Assert.InRange(c.mAnim.GetFloat("Turn"), 0.825f, 0.83f);
        c.mCurrentRage = c.mRageMax;
        Do("hold LeftArrow 10");
        Assert.InRange(c.mAnim.GetFloat("Turn"), 0.17f, 0.175f);

        // Ground segments switch on as the dinosaur nears them. At z 150 the third segment and its
        // first child are active while the fourth is not, and the main camera has followed to
        // between z 135 and 145.
        GameObject[] segments = Go("Ground").GetComponent<LevelManager>().mGroundSegments.ToArray();
        Assert.False(segments[2].activeSelf);
        Dino.transform.position = new Vector3(0, 0, 150);
        Do("wait 1");
        Assert.True(segments[2].activeSelf && segments[2].transform.GetChild(0).gameObject.activeSelf);
        Assert.False(segments[3].activeSelf);
        Assert.InRange(Camera.main.transform.position.z, 135, 145);

        // After 0.1 seconds the HUD shows the points and the displayed studs as text, and the rage
        // bar's fill is at most 0.01 above the rage ratio.
        GameManager.instance.mCurrentPoints = 40;
        UIManager.instance.mDisplayedStuds = 12;
        Do("wait 0.1");
        Assert.InRange(UIManager.instance.mRageFillSprite.fillAmount - c.mCurrentRage / c.mRageMax, 0, 0.01f);
        Assert.Equal("12", UIManager.instance.mStudsLabel.text);
        Assert.Equal("40", UIManager.instance.mPointsLabel.text);
    }

    [Fact]
    public void NoRageEndsTheRunAndAHelicopterDropsItsNet()
    {
        // Zero rage ends the run within 0.1 seconds. The fail trigger reaches both the played
        // dinosaur and the idle copy, and the first two one-shot sounds are the growl and the fail
        // stinger.
        Launch();
        Controller.mCurrentRage = 0;
        Do("wait 0.1");
        Assert.Equal(GameManager.GameState.endRun, GameManager.instance.currentState);
        Assert.Contains("Fail", Controller.mAnim.triggers);
        Assert.Contains("Fail", DinosaurCustomizerManager.instance.mIdleDino.GetComponent<Animator>().triggers);
        Assert.Equal(new[] { "SmallDinoGrowl", "StingerFail" }, SoundManager.instance.audio.oneShots.Select(c => c.name).Take(2));
        Assert.False(SoundManager.instance.mBackgroundMusic.isPlaying);
        UIManager ui = UIManager.instance;
        Assert.False(ui.mFirstGoalDot.gameObject.activeSelf);
        Assert.True(ui.mDiloUpgradesEnd.activeSelf && !ui.mTrexUpgradesEnd.activeSelf);

        // The helicopter is spawned as a child of the dinosaur, 30 units below it. DropNet shows
        // the net and lets its second child fall under gravity with its collider off.
        Transform heli = Dino.transform.FindChild("Helicopter(Clone)");
        Assert.Equal(Dino.transform.position + new Vector3(0, -30, 0), heli.position);
        Assert.False(heli.GetChild(0).gameObject.activeSelf);
        Do("call Helicopter(Clone) DropNet");
        Assert.True(heli.GetChild(0).gameObject.activeSelf);
        Assert.False(heli.GetChild(1).rigidbody.isKinematic);
        Assert.True(heli.GetChild(1).rigidbody.useGravity);
        Assert.False(heli.GetChild(1).collider.enabled);
        Assert.Equal("NetDrop", SoundManager.instance.audio.oneShots.Last().name);

        // The end panel starts 800 units up and slides down to 0 within 3.2 seconds.
        Assert.Equal(800, ui.mEndGamePanel.transform.localPosition.y);
        Do("wait 3.2");
        Assert.Equal(0, ui.mEndGamePanel.transform.localPosition.y, 2);
    }

    [Fact]
    public void PauseStopsTimeAndRestartReloadsTheLevelThroughFade()
    {
        // The level is entered from the Logo scene through the title's PlayGame, and FirstTime is
        // set after that scene has started.
        Start("Logo");
        PlayerPrefs.SetInt("FirstTime", 1);
        Do("wait 7", "call TitleSceneManager PlayGame", "wait 3");
        Assert.Equal(Level, Application.loadedLevelName);
        GameManager first = GameManager.instance;
        Image icon = Go("PauseIcon").GetComponent<Image>();

        // PauseGame toggles. The first call stops time and sound and swaps the icon to the play
        // sprites, and the second call restores both.
        Do("call GameManager PauseGame");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("PlayNormal", icon.sprite.name);
        Assert.Equal("PlayHover", Get<Button>("PauseButton").spriteState.highlightedSprite.name);
        Do("call GameManager PauseGame");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("PauseNormal", icon.sprite.name);
        // After MuteSound, a pause followed by a resume leaves the volume at 0, so resuming keeps
        // the mute.
        Do("call SoundManager MuteSound MuteButton", "call GameManager PauseGame", "call GameManager PauseGame");
        Assert.Equal(0, AudioListener.volume);

        PlayerPrefs.SetInt("startwithupgrade", 1);
        // RestartLevel clears startwithupgrade between 0.4 and 0.6 seconds, while the fade image
        // is visible and the old GameManager still exists. By 2.1 seconds the level has reloaded
        // with a new GameManager.
        Do("call GameManager RestartLevel", "wait 0.4");
        Assert.Equal(1, PlayerPrefs.GetInt("startwithupgrade"));
        Do("wait 0.2");
        Assert.Equal(0, PlayerPrefs.GetInt("startwithupgrade"));
        Assert.True(Go("FadeImage").GetComponent<Image>().color.a > 0);
        Assert.Same(first, GameManager.instance);
        Do("wait 1.5");
        Assert.Equal(Level, Application.loadedLevelName);
        Assert.NotSame(first, GameManager.instance);
    }
}
