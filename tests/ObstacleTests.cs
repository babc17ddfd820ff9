/*
 * Exercises the level's obstacles, pickups, cage, goals and kill volume by firing trigger and
 * collision events from the dinosaur or the gyroball and reading the resulting rage, points,
 * studs, physics flags and UI. Rage effects are measured through RageAfter, which steps one frame
 * because the enrage tween applies on the next frame, so once launched a measurement includes that
 * frame's drain. ShockCost rebuilds the expected shock penalty from the saved Destruction stat.
 * Most tests start through Launch, which seeds saved progress, with Destruction 1, when none is
 * set.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ObstacleTests : LevelTest
{
    /// <summary>
    /// Looks up the named scene object and returns its component of type T.
    /// </summary>
    static T Of<T>(string name) where T : Component { return Go(name).GetComponent<T>(); }

    /// <summary>The rage change that EnrageDinosaur's tween applies on the next frame.</summary>
    static float RageAfter(System.Action hit)
    {
        // Before launch there is no drain, so a repeated hit reads exactly 0. After launch the one
        // stepped frame drains a little, so repeated hits are checked against a small range just
        // below zero.
        float before = Controller.mCurrentRage;
        hit();
        Engine.Step();
        return Controller.mCurrentRage - before;
    }

    /// <summary>
    /// The penalty falls with the fourth power of (100 - Destruction)/100. With Destruction 20, d
    /// is 0.8 and d^4 is 0.4096, so a 20 percent shock costs 0.08192 of the maximum rage. With
    /// Destruction 1 it costs about 0.192 of the maximum (0.2 × 0.9606).
    /// </summary>
    static float ShockCost(float percentOfMax)
    {
        float d = (100f - PlayerPrefs.GetInt("Destruction")) / 100f;
        return Controller.mRageMax * percentOfMax / 100 * d * d * d * d;
    }

    [Fact]
    public void HitsEnrageAndScoreOnceWithABlastAndMoreRageOnceLaunched()
    {
        SavedProgress();
        Start(Level);
        Do("wait 6");
        // Before launch, with rage at 20, the fence trigger breaks the fence into loose pieces and
        // turns off its own collider. The first piece hit adds 10 rage and 50 points, and a blast
        // particle plays the fence-break sound. A second piece adds nothing, and the blast is gone
        // after 2.1 seconds.
        Controller.mCurrentRage = 20;
        Engine.Trigger(Dino, Go("Fence"));
        Assert.True(Of<Collider>("FencePiece0").enabled);
        Assert.False(Of<Rigidbody>("FencePiece0").isKinematic);
        Assert.False(Of<Collider>("Fence").enabled);
        Assert.Equal(10, RageAfter(() => Engine.Collide(Dino, Go("FencePiece0"))), 3);
        Assert.Equal(50, GameManager.instance.mCurrentPoints);
        Assert.StartsWith("FenceBreak", Go("BlastParticle(Clone)").audio.clip.name);
        Assert.True(Go("BlastParticle(Clone)").audio.isPlaying);
        Assert.True(Get<ParticleSystem>("BlastParticle(Clone)").isPlaying);
        Assert.Equal(0, RageAfter(() => Engine.Collide(Dino, Go("FencePiece1"))), 3);
        Do("wait 2.1");
        Assert.Null(Go("BlastParticle(Clone)"));

        // Once launched, the tree's 5 rage is scaled by 1.1 to 5.5, and it scores 20 more for a
        // total of 70. A second hit on the tree only drains.
        Do("press Space");
        Assert.Equal(5 * (1 + 1 / 10f), RageAfter(() => Engine.Collide(Dino, Go("Tree"))), 3);
        Assert.Equal(70, GameManager.instance.mCurrentPoints);
        Assert.StartsWith("TreeBreak", Go("SingleObjectParticle(Clone)").audio.clip.name);

        Assert.InRange(RageAfter(() => Engine.Collide(Dino, Go("Tree"))), -0.5f, 0);
        Assert.Equal(70, GameManager.instance.mCurrentPoints);

        // Mud takes 8 rage and fires the Shock trigger, but only on the first contact. At one
        // below the maximum, the generator's gain is capped, giving exactly 1.
        Assert.Equal(-8, RageAfter(() => Engine.Trigger(Dino, Go("Mud"))), 3);
        Assert.Contains("Shock", Controller.mAnim.triggers);
        Assert.InRange(RageAfter(() => Engine.Trigger(Dino, Go("Mud"))), -0.5f, 0);
        Controller.mCurrentRage = Controller.mRageMax - 1;
        Assert.Equal(1, RageAfter(() => Engine.Collide(Dino, Go("Generator"))), 3);
    }

    [Fact]
    public void ElectricFencesShockAndTheGeneratorSwitchesThem()
    {
        SavedProgress();
        // Destruction 20 is set before Launch. Since treetarget is already set, Launch keeps these
        // prefs, and the wire shock costs ShockCost(20).
        PlayerPrefs.SetInt("Destruction", 20);
        Launch();
        Assert.True(Of<Obstacle>("ElectricFence1").mElectricityGO.activeSelf);
        Assert.Equal(-ShockCost(20), RageAfter(() => Engine.Collide(Dino, Go("ElectricWire0"))), 3);
        Assert.True(Controller.mShockParticleEffect.GetComponent<ParticleSystem>().particleCount > 0);
        Assert.Equal("ElectricalShort", SoundManager.instance.audio.oneShots.Last().name);

        // Hitting the generator box starts its sound and switches both electric fences off with a
        // short-circuit particle. The next wire hit then only drains, and Shock is not fired again
        // after the first.
        Engine.Collide(Dino, Go("GeneratorBox"));
        Assert.True(Of<AudioSource>("Generator").isPlaying);
        foreach (string name in new[] { "ElectricFence0", "ElectricFence1" })
        {
            Obstacle fence = Of<Obstacle>(name);
            Assert.False(fence.mIsElectric);
            Assert.False(fence.mElectricityGO.activeSelf);
            Assert.True(fence.transform.FindChild("ElectricalShort").GetComponent<ParticleSystem>().isPlaying);
        }
        Assert.InRange(RageAfter(() => Engine.Collide(Dino, Go("ElectricWire1"))), -0.5f, 0);
        Assert.DoesNotContain("Shock", Controller.mAnim.triggers.Skip(1));

        // Leaving and re-entering view re-electrifies the fence.
        Do("visible Generator false", "visible Generator true");
        Assert.True(Of<Obstacle>("ElectricFence1").mIsElectric);
        Assert.True(Of<Obstacle>("ElectricFence1").mElectricityGO.activeSelf);
    }

    [Fact]
    public void TheGyroballBreaksWhatItEntersAndRollsWhenHit()
    {
        // The ball entering the tree disables the tree's collider and scores 20. The dinosaur
        // hitting the ball then frees it with a force of 5000 along z.
        Launch();
        Engine.Trigger(Go("Tree"), Go("Ball"));
        Do("wait 0.1");
        Assert.False(Of<Collider>("Tree").enabled);
        Assert.Equal(20, GameManager.instance.mCurrentPoints);
        Engine.Collide(Dino, Go("Ball"));
        Assert.False(Of<Rigidbody>("Ball").isKinematic);
        Assert.Equal(10 * 500, Of<Rigidbody>("Ball").force.z, 1);
    }

    [Fact]
    public void ABadObstacleCostsRageOnce()
    {
        // Without prior prefs, Launch seeds Destruction 1, so the cost is about 0.192 of the
        // maximum rage. The hit disables the collider, so a second trigger returns false, and a
        // visibility cycle does not re-enable it.
        Launch();
        Assert.True(Go("BadObstaclePiece").activeSelf);
        Assert.Equal(-ShockCost(20), RageAfter(() => Engine.Trigger(Dino, Go("BadObstacle"))), 3);
        Assert.True(Of<BadObstacle>("BadObstacle").mHasBeenHit);
        Assert.False(Of<Collider>("BadObstacle").enabled);
        Assert.False(Engine.Trigger(Dino, Go("BadObstacle")));
        Do("visible BadObstacle false", "visible BadObstacle true");
        Assert.False(Of<Collider>("BadObstacle").enabled);
    }

    [Fact]
    public void ABadObstacleThatNeverSleepsKeepsItsPiecesShown()
    {
        SavedProgress();
        Start(Level);
        // With mDisableWhenInvisible false, the obstacle counts as visible and active from the
        // start, and its piece stays shown.
        Do("set BadObstacle Obstacle.mDisableWhenInvisible false", "wait 0.1");
        Assert.True(Of<Obstacle>("BadObstacle").visibleAndActive);
        Assert.True(Go("BadObstaclePiece").activeSelf);
    }

    [Fact]
    public void ABadObstacleDisabledByTheGyroballPaysOut()
    {
        Launch();
        // A bad obstacle disabled by the gyroball pays out like a breakable. Its piece gives 5.5
        // rage, 60 points and a blast, but only on the first hit, and the obstacle's collider
        // stays off after a visibility cycle.
        Engine.Trigger(Go("BadObstacle"), Go("Ball"));
        Assert.True(Of<BadObstacle>("BadObstacle").mHasBeenDisabled);
        Assert.Equal(5 * 1.1f, RageAfter(() => Engine.Collide(Dino, Go("BadObstaclePiece"))), 3);
        Assert.Equal(60, GameManager.instance.mCurrentPoints);
        Assert.True(Go("BlastParticle(Clone)"));
        Assert.InRange(RageAfter(() => Engine.Collide(Dino, Go("BadObstaclePiece"))), -0.5f, 0);
        Assert.Equal(60, GameManager.instance.mCurrentPoints);
        Do("visible BadObstacle false", "visible BadObstacle true");
        Assert.False(Of<Collider>("BadObstacle").enabled);
    }

    [Fact]
    public void ObstaclesSleepOutOfViewAndWakeInViewThroughTheirPiecesToo()
    {
        Launch();
        // Out of view the tree is asleep: its collider is off, the collision is reported as
        // skipped in the output, and no points are scored. Coming back into view re-enables the
        // collider.
        Do("visible Tree false", "collide Dinosaur(Clone) Tree");
        Assert.False(Of<Collider>("Tree").enabled);
        Assert.False(Of<Obstacle>("Tree").visibleAndActive);
        Assert.Contains("skipped", Out.ToString());
        Assert.Equal(0, GameManager.instance.mCurrentPoints);
        Do("visible Tree true");
        Assert.True(Of<Collider>("Tree").enabled);

        // The rock stands on a far ground segment: asleep from the start until seen.
        Assert.False(Of<Obstacle>("Rock").visibleAndActive);
        Assert.True(Of<Rigidbody>("RockPiece").isKinematic);
        Assert.False(Of<Collider>("Rock").enabled);
        // A piece's visibility wakes or sleeps its parent obstacle, turning the parent's collider
        // on or off with it.
        Do("visible RockPiece true");
        Assert.True(Of<Obstacle>("Rock").visibleAndActive);
        Assert.True(Of<Collider>("Rock").enabled);
        Do("visible RockPiece false");
        Assert.False(Of<Obstacle>("Rock").visibleAndActive);
    }

    [Fact]
    public void AStudCountsUpAndFliesToTheHud()
    {
        Launch();
        GameObject stud = Go("Stud0");
        // A stud adds 10 at once and is reparented to the camera. The HUD counter reads 1–9 at
        // 0.25 seconds and 10 by 0.55, by which time the stud is destroyed and the HUD stud icon
        // is scaled past 200. Triggering Stud1 twice counts it once, giving 20, and the untouched
        // Stud2 is rotating.
        Engine.Trigger(Dino, stud);
        Assert.Equal(10, GameManager.instance.mCurrentStuds);
        Assert.StartsWith("StudPickup", SoundManager.instance.audio.oneShots.Last().name);
        Assert.Same(Camera.main.transform, stud.transform.parent);
        Do("wait 0.25");
        Assert.InRange(UIManager.instance.mDisplayedStuds, 1, 9);
        Assert.InRange(stud.transform.localScale.x, 2, 4);
        Do("wait 0.3");
        Assert.Equal(10, UIManager.instance.mDisplayedStuds);
        Assert.False(stud);
        Assert.InRange(UIManager.instance.mStudGO.transform.localScale.x, 201, 300);
        Engine.Trigger(Dino, Go("Stud1"));
        Engine.Trigger(Dino, Go("Stud1"));
        Assert.Equal(20, GameManager.instance.mCurrentStuds);
        Assert.True(Of<PickUp>("Stud2").transform.localEulerAngles.z > 0);
    }

    [Fact]
    public void AnUpgradeIsCollectedFliesSpinsAndVanishesAndOwnedOnesAreHidden()
    {
        SavedProgress();
        PlayerPrefs.SetInt("Head3", 1);
        Launch();
        // An owned upgrade (Head3) is hidden from the start. Collecting Legs2 records it, tints
        // both upgrade particles with DiloMat, and reparents it to the camera with its collider
        // off and UI materials. It also plays the upgrader stinger.
        Assert.False(Pickup("Head3").activeSelf);
        GameObject legs = Pickup("Legs2");
        Do("trigger Dinosaur(Clone) Legs2");
        Assert.Contains(legs, GameManager.instance.mUpgradesCollected);
        Assert.Equal("DiloMat", Controller.mUpgradeParticle.renderer.material.name);
        Assert.Equal("DiloMat", UIManager.instance.mUpgradeParticleOnDisappear.renderer.material.name);
        Assert.Same(Camera.main.transform, legs.transform.parent);
        Assert.False(legs.collider.enabled);
        Assert.All(legs.GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal("UpgradeUI", r.material.name));
        Assert.False(legs.transform.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.Equal("StingerUpgrader", SoundManager.instance.audio.oneShots.Last().name);
        // At 1.1 seconds the upgrade sits at the HUD's upgrade position. At 2.1 seconds its
        // animator spins at speed 10–20, and at 3.2 seconds it is hidden while the disappear
        // particle plays.
        Do("wait 1.1");
        Assert.Equal(UIManager.instance.mUpgradePos.localPosition, legs.transform.localPosition);
        Do("wait 1");
        Assert.InRange(legs.transform.GetChild(0).GetComponent<Animator>().speed, 10, 20);
        Do("wait 1.1");
        Assert.False(legs.activeSelf);
        Assert.True(UIManager.instance.mUpgradeParticleOnDisappear.isPlaying);

        // Body4 switches the particle to IrexMat. The treetarget pickup saves its tutorial key and
        // hides itself.
        Do("trigger Dinosaur(Clone) Body4");
        Assert.Equal("IrexMat", Controller.mUpgradeParticle.renderer.material.name);
        Engine.Trigger(Dino, Go("treetarget"));
        Assert.Equal(1, PlayerPrefs.GetInt("treetarget"));
        Assert.False(Go("treetarget").activeSelf);
    }

    [Fact]
    public void TheCageTrapsTheDinosaurAndBreaksOnceOnTheSixthPress()
    {
        Launch();
        Cage cage = Of<Cage>("Cage");
        // Entering the cage parents the dinosaur to it, stops its animator, doubles the trapped
        // multiplier, shows the key prompt and closes the trap. Five Space presses only shake the
        // cage. The sixth breaks it, releasing the dinosaur and restoring all of these, loosens
        // the bars under gravity and gives a boost of 2–3 half a second later.
        Engine.Trigger(Dino, cage.gameObject);
        Assert.Same(cage.transform, Dino.transform.parent);
        Assert.False(Controller.mAnim.enabled);
        Assert.Equal(2, GameManager.instance.mTrappedMultiplier);
        Assert.True(UIManager.instance.mTrappedKeyboardAnim.activeSelf);
        Assert.Equal("Cage", SoundManager.instance.audio.oneShots.Last().name);
        Animator trap = Of<Animator>("CageTrap");
        Assert.Equal("closeTrap", trap.triggers.Single());
        for (int i = 0; i < 5; i++) Do("press Space");
        Assert.Equal(5, trap.triggers.Count(t => t == "shake"));
        Assert.False(cage.mBroken);
        Do("press Space");
        Assert.True(cage.mBroken);
        Assert.Null(Dino.transform.parent);
        Assert.True(Controller.mAnim.enabled);
        Assert.Equal(1, GameManager.instance.mTrappedMultiplier);
        Assert.False(UIManager.instance.mTrappedKeyboardAnim.activeSelf);
        Assert.True(Of<Collider>("CageBar0").enabled);
        Assert.True(Of<Rigidbody>("CageBar1").useGravity);
        Assert.True(Go("BlastParticle(Clone)"));
        Do("wait 0.5");
        Assert.InRange(Controller.mSpeedBoost, 2, 3);

        // Six seconds on, bar 0 shows the force (-100, 50, 300) and the blast is gone.
        Do("wait 6");
        Assert.Equal(new Vector3(-1, 0.5f, 3) * 100, Of<Rigidbody>("CageBar0").force);
        Assert.Null(Go("BlastParticle(Clone)"));
    }

    [Fact]
    public void TheCageBreaksByItselfAfterThreeSecondsOfTheRun()
    {
        // With no presses, the cage breaks by itself between 2.9 and 3.1 seconds after trapping.
        Launch();
        Cage cage = Of<Cage>("Cage");
        Engine.Trigger(Dino, cage.gameObject);
        Do("wait 2.9");
        Assert.False(cage.mBroken);
        Do("wait 0.2");
        Assert.True(cage.mBroken);
        Assert.Null(Dino.transform.parent);
    }

    [Fact]
    public void ACagedGyroballIsFreedWhenTheDinosaurHitsTheCage()
    {
        Launch();
        Cage cage = Of<Cage>("Cage");
        // A ball entering the cage is held at the trap's position, with no sparks and no key
        // prompt. The dinosaur hitting that cage breaks it at once without being trapped, and bar
        // 1 gets the mirrored force (100, 50, 300).
        Engine.Trigger(cage.gameObject, Go("Ball"));
        Assert.True(cage.mBallTrapped);
        Assert.Same(Go("CageTrap").transform, Go("Ball").transform.parent);
        Assert.Equal(Go("CageTrap").transform.position, Go("Ball").transform.position);
        Assert.False(Go("CageSparks").activeSelf);
        Assert.False(UIManager.instance.mTrappedKeyboardAnim.activeSelf);
        Engine.Trigger(Dino, cage.gameObject);
        Assert.True(cage.mBroken);
        Assert.Equal(new Vector3(1, 0.5f, 3) * 100, Of<Rigidbody>("CageBar1").force);
        Assert.Null(Dino.transform.parent);
    }

    [Fact]
    public void ReachingTheGoalEndsTheRunInSuccessAndRunsTheCinematic()
    {
        Launch();
        GameObject dino = Dino;
        // Goal 0 ends the run in success, awards 100 studs, advances CurrentGoal to 1 and hides
        // that goal's target. It also holds the dinosaur 0.78 below the goal transform with its
        // rigidbody kinematic.
        Engine.Trigger(dino, Go("Goal0"));
        GameManager gm = GameManager.instance;
        Assert.True(gm.mSuccess);
        Assert.Equal(GameManager.GameState.endRun, gm.currentState);
        Assert.Equal(100, gm.mCurrentStuds);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentGoal"));
        Assert.False(gm.mGoals[0].transform.FindChild("GoalTarget").gameObject.activeSelf);
        Assert.Equal(gm.mGoalTransforms[0].position + new Vector3(0, -0.78f, 0), dino.transform.position);
        Assert.True(dino.rigidbody.isKinematic);
        Assert.False(UIManager.instance.mUICamera.enabled);
        Assert.Contains("Success", Controller.mAnim.triggers);
        Assert.False(UIManager.instance.mFirstGoalDot.gameObject.activeSelf);
        Assert.Contains("analytics: event JurassicWorld/EndGameSuccess/Goal = 0", Out.ToString());
        Do("wait 0.6");
        Assert.Equal(100, UIManager.instance.mDisplayedStuds);

        // Host.Call invokes each cinematic method by name on the dinosaur. Cutting enables the
        // goal's camera, SetCamera 1 enables only the second of the six cameras, and
        // DeparentCameras detaches them all.
        Host.Call(dino, "CutToCinematicCamera", null);
        Assert.False(Go("Main Camera").GetComponent<Camera>().enabled);
        Assert.True(gm.mGoals[0].GetComponentInChildren<Camera>().enabled);
        Host.Call(dino, "SetCamera", 1f);
        Assert.Equal(new[] { false, true, false, false, false, false }, gm.cinematicCameras.Select(c => c.enabled));
        Host.Call(dino, "DeparentCameras", -1f);
        Assert.All(Controller.cinematicCameras, c => Assert.Null(c.transform.parent));
        // Half time scale also halves the fixed step, to 0.01. HitStuffUp frees the goal's debris
        // with mass 0.07 and an upward force of 100–300.
        Host.Call(dino, "SetTimeScale", 0.5f);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0.01f, Time.fixedDeltaTime, 5);
        Host.Call(dino, "HitStuffUp", null);
        Rigidbody bit = gm.mGoals[0].transform.GetChild(2).GetChild(0).rigidbody;
        Assert.Equal(0.07f, bit.mass);
        Assert.InRange(bit.force.y, 100, 300);
        Assert.False(bit.isKinematic);
        Assert.True(bit.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void TheLastGoalBitesIntoTheCreditsAndThenTheResults()
    {
        // With CurrentGoal 2, Goal2 is the last goal. Reaching it sets the goal to 3 and lengthens
        // the end delay to 19 seconds.
        SavedProgress();
        PlayerPrefs.SetInt("CurrentGoal", 2);
        Launch();
        Engine.Trigger(Dino, Go("Goal2"));
        UIManager ui = UIManager.instance;
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentGoal"));
        Assert.Equal(4 + 15, ui.mDelayEndGame);
        Host.Call(Dino, "BiteCamera", null);
        Assert.True(GameManager.instance.mBiteCamera.enabled);
        Assert.Contains("FinalGoal", Controller.mAnim.triggers);
        Assert.Equal("Bite", SoundManager.instance.audio.oneShots.Last().name);
        // After the bite, the bite camera gives way to the UI camera and credits by 0.8 seconds,
        // and the logo is nearly opaque by 4.4 seconds. By 8.4 seconds the credits canvas is
        // replaced by the end background with the panel still up, and by 20.9 seconds the panel is
        // down.
        Do("wait 0.8");
        Assert.False(GameManager.instance.mBiteCamera.enabled);
        Assert.True(ui.mUICamera.enabled);
        Assert.True(ui.mCreditsBackground.gameObject.activeSelf);
        Do("wait 3.6");
        Assert.True(ui.mCreditsLogo.color.a > 0.95f);
        Do("wait 4");
        Assert.False(ui.mCreditsCanvasGO.activeSelf);
        Assert.True(ui.mEndGameCreditsBackground.activeSelf);
        Assert.Equal(800, ui.mEndGamePanel.transform.localPosition.y);
        Do("wait 12.5");
        Assert.False(ui.mCreditsBackground.gameObject.activeSelf);
        Assert.Equal(0, ui.mEndGamePanel.transform.localPosition.y, 2);
    }

    [Fact]
    public void TheKillVolumeEndsTheRunWithoutAHelicopter()
    {
        Launch();
        // The kill volume ends the run as a fail without spawning a helicopter and turns off
        // gravity and the camera follow. Moving the dinosaur afterwards leaves the camera in
        // place.
        Engine.Trigger(Dino, Go("KillVolume"));
        Assert.Equal(GameManager.GameState.endRun, GameManager.instance.currentState);
        Assert.True(GameManager.instance.mHitKillVolume);
        Assert.Null(Dino.transform.FindChild("Helicopter(Clone)"));
        Assert.False(Dino.rigidbody.useGravity);
        Assert.Contains("Fail", Controller.mAnim.triggers);
        Assert.False(Camera.main.GetComponent<CameraFollowScript>().enabled);
        Vector3 view = Camera.main.transform.position;
        Dino.transform.position += new Vector3(0, 0, 50);
        Do("wait 1");
        Assert.Equal(view, Camera.main.transform.position);
    }
}
