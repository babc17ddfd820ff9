/*
 * Drives whole runs and the upgrade screen of the level through the LevelTest helpers, and checks
 * the saved prefs, labels, analytics lines, panel motion and sounds they leave behind. Each case
 * first writes a returning player's prefs through Saved, then launches or starts the level, and
 * moves time on with the host's wait command or with Until, which steps the engine frame by frame.
 * FailedRun is the shared path to an ended run, and the end-screen cases time their waits from the
 * moment it returns. Later waits count from where earlier ones stopped, so the order and the sums
 * of the waits decide what each assert sees.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndScreenTests : LevelTest
{
    /// <summary>
    /// Part families used to build pref keys and object names: family plus an index from 1 to 4 is
    /// an unlock flag such as Legs2, plus "Current" is the equipped index, and plus "Left", "Right"
    /// or "Locked" names its screen objects.
    /// </summary>
    static readonly string[] Parts = { "Head", "Body", "Legs" };

    /// <summary>A returning player with the case's progress.</summary>
    static void Saved(params (string key, int value)[] prefs)
    {
        // This runs before the loop, so a key given here wins over any value SavedProgress set for
        // it.
        SavedProgress();
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
    }

    static void Until(Func<bool> done, float seconds)
    {
        // Steps one frame at a time, at most seconds × 30 frames (40 s allows 1200), and stops as
        // soon as done is true; the final assert makes a timeout fail the case instead of letting
        // it go on in the wrong state.
        for (int i = 0; i < seconds * 30 && !done(); i++) Engine.Step();
        Assert.True(done());
    }

    /// <summary>Launches, scores, collects the pickups, goes the distance and lets the rage run out.</summary>
    static void FailedRun(int points, float distance, params string[] pickups)
    {
        // The points are written straight into GameManager after the launch, and each pickup is
        // hit by a host trigger command from the dinosaur clone, before the dinosaur is moved
        // forward along z by the distance.
        Launch();
        GameManager.instance.mCurrentPoints = points;
        foreach (string p in pickups) Do("trigger Dinosaur(Clone) " + p);
        Dino.transform.position += new Vector3(0, 0, distance);
        // Waits up to 40 s for the run to reach endRun on its own.
        Until(() => GameManager.instance.currentState == GameManager.GameState.endRun, 40);
    }

    static float PanelY(string name) { return Go(name).transform.localPosition.y; }

    /// <summary>
    /// The cast throws for an object whose transform is not a RectTransform, so only UI bars may be
    /// passed.
    /// </summary>
    static float Width(string bar) { return ((RectTransform)Go(bar).transform).sizeDelta.x; }

    [Fact]
    public void EndOfRunUnlocksTheCollectedPartAndRecordsTheRun()
    {
        // With 40 studs saved, the label and the pref both read 50 after the run, so the run's 10
        // studs are added and saved back.
        Saved(("StudsCollected", 40));
        FailedRun(1238, 1563.6f, "Legs2", "Stud0");

        Assert.Equal(1, PlayerPrefs.GetInt("Legs2"));
        Assert.Equal(1, PlayerPrefs.GetInt("Legs2Seen"));
        Assert.Equal(0, PlayerPrefs.GetInt("Head3"));
        Assert.Equal("1238", Get<Text>("EndDestructionLabel").text);
        Assert.Equal("50", Get<Text>("EndStudsLabel").text);
        Assert.Equal(50, PlayerPrefs.GetInt("StudsCollected"));
        string log = Out.ToString();
        Assert.Contains("analytics: event JurassicWorld/UnlockDinoPart/Legs2", log);
        // Both are cut down to their bucket, not rounded.
        Assert.Contains("analytics: event JurassicWorld/EndGame/Score = 1230", log);
        // 1238 falls to 1230 and 1563.6 to 1500, so the score bucket is ten and the distance
        // bucket a hundred.
        Assert.Contains("analytics: event JurassicWorld/EndGame/Distance = 1500", log);

        // Too few studs for the next stat: the buttons open, and a part to see makes the sparkle.
        Assert.True(Get<Button>("UpgradeButton").interactable);
        Assert.True(Get<Button>("PlayAgainButton").interactable);
        Assert.True(Get<ParticleSystem>("Sparkle").isPlaying);
    }

    [Fact]
    public void EndPanelsComeDownTheMapFillsAndTheCollectedPartIsEquipped()
    {
        Saved();
        FailedRun(0, 1523.6f, "Legs2");
        Material map = UIManager.instance.mMapSpline.material;
        AudioSource fill = SoundManager.instance.audio2;

        Do("wait 1.9");
        // 1.9 s after the end the panel is still at its raised height of 800; by 3.1 s all three
        // panels have come down to 0.
        Assert.Equal(800, PanelY("EndGamePanel"));
        Do("wait 1.2");
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { "EndGamePanel", "EndGamePanelOnTop", "EndGamePanel2" }.Select(PanelY));
        // The collected part is shown as the single upgrade object, named after its pref key.
        GameObject part = UIManager.instance.mUpgradesGOs.Single();
        Assert.Equal("UpgradeLegs2", part.name);
        Assert.False(Go("DiloUpgradesEnd").transform.GetChild(2).gameObject.activeSelf);

        Do("wait 1");
        // The map offset and fill pitch are sampled 4.1 s in; a second later both must have risen,
        // by at least 0.01 and 0.1, while staying under 0.24 and 1.4.
        float offset = map.GetTextureOffset("_MainTex").y, pitch = fill.pitch;
        Assert.True(fill.isPlaying);
        Assert.Equal("Fill", fill.clip.name);
        Do("wait 1");
        Assert.InRange(map.GetTextureOffset("_MainTex").y, offset + 0.01f, 0.24f);
        Assert.InRange(fill.pitch, pitch + 0.1f, 1.4f);
        Do("wait 1.5");
        // The map settles at the distance's share of 3046 scaled by 0.495: 1523.6 / 3046 ≈ 0.5002,
        // times 0.495 ≈ 0.2476, and by then the fill sound has stopped.
        Assert.Equal(1523.6f / 3046 * 0.495f, map.GetTextureOffset("_MainTex").y, 4);
        Assert.False(fill.isPlaying);

        // The panels go up, then the part flies to the legs button and is put on.
        Do("wait 4.2");
        Assert.Equal(800, PanelY("EndGamePanel"));
        Assert.False(part.activeSelf);
        // The part ends hidden on the right legs button and is equipped: index 2 both in the prefs
        // and in UpgradeManager, with every preview leg renderer drawn from the DILO set.
        Assert.Equal(Go("LegsRight").transform.position, part.transform.position);
        UpgradeManager um = UpgradeManager.instance;
        Assert.Equal(2, PlayerPrefs.GetInt("LegsCurrent"));
        Assert.Equal(2, um.mCurrentLegsIndex);
        Assert.True(um.mCurrentDino.activeSelf);
        Assert.NotEmpty(um.mCurrentDinoLegs);
        Assert.All(um.mCurrentDinoLegs, r => Assert.StartsWith("DILO", r.name));
        Assert.Equal("DiloMat", um.mParticlesLegs.renderer.material.name);
        Assert.True(iTween.Count(Go("LegsLeft")) > 0);
        Assert.True(Go("UpgradePlayButton").activeSelf);
        Assert.Contains(SoundManager.instance.audio.oneShots, c => c.name == "LoudClick");
    }

    [Fact]
    public void StatsAreBoughtInTurnWhileTheStudsCoverTheCostAndTheRestIsSaved()
    {
        // Level 2 costs 300 (turning), then 400 (destruction), then 500 (rage): the last just covered.
        Saved(("StudsCollected", 1200), ("CurrentUpgradeLevel", 2));
        // No points and no distance, so only the saved studs can pay; right after the end they are
        // untouched and the upgrade button is shut.
        FailedRun(0, 0);
        Assert.Equal(1200, PlayerPrefs.GetInt("StudsCollected"));
        Assert.False(Get<Button>("UpgradeButton").interactable);

        // Within 10 s the level jumps three steps at once, 2 to 5, each stat rises to 2, and all
        // 1200 studs are spent.
        Until(() => PlayerPrefs.GetInt("CurrentUpgradeLevel") != 2, 10);
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentUpgradeLevel"));
        Assert.Equal(new[] { 2, 2, 2 }, new[] { "Destruction", "Rage", "Turning" }.Select(PlayerPrefs.GetInt));
        Assert.Equal(0, PlayerPrefs.GetInt("StudsCollected"));

        // The base stats catch up one after another: Turning reaches 1 at 1.3 s and 2 at 1.6 s
        // while Destruction is still at 1, and all three read 2 a second later with bars of 30.
        Do("wait 1.3");
        Assert.Equal(1, PlayerPrefs.GetInt("TurningBaseStat"));
        Do("wait 0.3");
        Assert.Equal(2, PlayerPrefs.GetInt("TurningBaseStat"));
        Assert.Equal(30, Width("TurningStatsBar"));
        Assert.Equal(1, PlayerPrefs.GetInt("DestructionBaseStat"));
        Do("wait 1");
        Assert.Equal(new[] { 2, 2, 2 }, new[] { "DestructionBaseStat", "RageBaseStat", "TurningBaseStat" }.Select(PlayerPrefs.GetInt));
        Assert.Equal(new[] { 30f, 30f }, new[] { "DestructionStatsBar", "RageStatsBar" }.Select(Width));
        Assert.Equal(new[] { 2, 2, 2 }, new[] { "Destruction", "Rage", "Turning" }.Select(PlayerPrefs.GetInt));
        Assert.Equal("0", Get<Text>("EndStudsLabel").text);
        // A hidden clone of the Rage upgrade icon is left, its model's Animator having received
        // only the Spin trigger.
        GameObject icon = Go("RageUpgrade(Clone)");
        Assert.False(icon.activeSelf);
        Assert.Equal(new[] { "Spin" }, icon.transform.FindChild("Model").GetComponent<Animator>().triggers);
    }

    [Fact]
    public void ASuccessAdvancesTheGoalAndShowsTheNextCreaturesParts()
    {
        Saved();
        Launch();
        // The goal trigger ends the run without a step: the next goal is saved, 100 studs are
        // granted and the success event is printed.
        Engine.Trigger(Dino, Go("Goal0"));
        Assert.Equal(GameManager.GameState.endRun, GameManager.instance.currentState);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentGoal"));
        Assert.Equal(100, GameManager.instance.mCurrentStuds);
        Assert.Contains("analytics: event JurassicWorld/EndGameSuccess/Goal = 0", Out.ToString());
        GameObject trex = Go("TrexUpgradesEnd");
        // The next creature's parts row starts hidden; it appears between 3.9 s and 5.4 s with its
        // third part still under half size, and all three parts reach full scale by 6.9 s.
        Assert.False(trex.activeSelf);

        Do("wait 3.9");
        Assert.Equal(800, PanelY("EndGamePanel"));
        Do("wait 1.5");
        Assert.True(trex.activeSelf);
        Assert.True(Go("FirstGoalDot").activeSelf);
        Assert.True(trex.transform.GetChild(2).localScale.x < 0.5f);
        Do("wait 1.5");
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(Vector3.one, trex.transform.GetChild(i).localScale));
    }

    [Fact]
    public void UpgradeScreenShowsThePreviewAndSwitchingWrapsClearsSeenAndStopsThePulse()
    {
        // startwithupgrade opens the upgrade screen on start; parts 3 and 4 of each family are
        // marked seen, so a switch onto 4 can be seen clearing its flag.
        Saved(("startwithupgrade", 1), ("Head3Seen", 1), ("Head4Seen", 1), ("Body3Seen", 1), ("Body4Seen", 1), ("Legs3Seen", 1), ("Legs4Seen", 1));
        Start(Level);
        Do("wait 0.1");
        Assert.True(UpgradeManager.instance.mCurrentDino.activeInHierarchy);
        Assert.False(Go("HUD").activeSelf);
        Assert.False(Go("EndGamePanel").activeSelf);
        Assert.Equal(new Vector3(0, 0, -10), Go("EndGamePanel2").transform.localPosition);

        foreach (string part in Parts)
        {
            GameObject left = Go(part + "Left"), right = Go(part + "Right");
            // Both buttons of the family are pulsing before the switches, so the tween counts
            // below show what switching stops.
            Do("call UpgradeManager pulseButton " + part + "Left", "call UpgradeManager pulseButton " + part + "Right");
            // From part 1, -1 wraps to 4 and clears 4Seen; the left button still has tweens after
            // this first switch, but after the second both buttons have none.
            Do("call UpgradeManager Switch" + part + "Part -1");
            Assert.Equal(4, PlayerPrefs.GetInt(part + "Current"));
            Assert.Equal(0, PlayerPrefs.GetInt(part + "4Seen"));
            Assert.True(iTween.Count(left) > 0);
            Do("call UpgradeManager Switch" + part + "Part -1");
            Assert.Equal(3, PlayerPrefs.GetInt(part + "Current"));
            Assert.Equal(0, iTween.Count(left) + iTween.Count(right));
            // Two steps of +1 from 3 go to 4 and then wrap round to 1.
            Do("call UpgradeManager Switch" + part + "Part 1", "call UpgradeManager Switch" + part + "Part 1");
            Assert.Equal(1, PlayerPrefs.GetInt(part + "Current"));
        }
        // Four switches in each of the three families give 12 soft clicks.
        Assert.Equal(12, Get<AudioSource>("UpgradeManager").oneShots.Count(c => c.name == "UpgradeSoftClick"));
    }

    [Fact]
    public void ALockedPartTurnsPlayOffAndTheStatsFollowTheBasePlusTheEquippedParts()
    {
        // Legs2 is unlocked and the saved base stats show at once as Destruction 3 and Rage 2.
        Saved(("startwithupgrade", 1), ("Legs2", 1), ("DestructionBaseStat", 3), ("RageBaseStat", 2));
        Start(Level);
        Do("wait 0.1");
        UpgradeManager um = UpgradeManager.instance;
        Button play = Get<Button>("UpgradePlayGame");
        Assert.True(play.interactable);
        Assert.Equal(new[] { 3, 2, 1 }, new[] { "Destruction", "Rage", "Turning" }.Select(PlayerPrefs.GetInt));

        // Head 2 is locked: the lock sign shows, every head renderer takes the locked material and
        // play turns off, yet its bonus still counts, Destruction 3 to 4 with a stats bar of 40
        // and a modifier bar of 20.
        Do("call UpgradeManager SwitchHeadPart 1");
        Assert.True(Go("HeadLocked").activeSelf);
        Assert.NotEmpty(um.mCurrentDinoHead);
        Assert.All(um.mCurrentDinoHead, r => Assert.Equal("LockedDino", r.material.name));
        Assert.False(play.interactable);
        Assert.Equal(4, PlayerPrefs.GetInt("Destruction"));
        Assert.Equal(new[] { 40f, 20f }, new[] { "DestructionStatsBar", "DestructionModifierBar" }.Select(Width));

        // Legs 2 is unlocked, so it is drawn normally and adds one to Turning, but play stays off
        // while the head is still locked.
        Do("call UpgradeManager SwitchLegsPart 1");
        Assert.False(Go("LegsLocked").activeSelf);
        Assert.All(um.mCurrentDinoLegs, r => Assert.NotEqual("LockedDino", r.material?.name));
        Assert.Equal(new[] { 4, 2, 2 }, new[] { "Destruction", "Rage", "Turning" }.Select(PlayerPrefs.GetInt));
        Assert.Equal(20, Width("TurningModifierBar"));
        Assert.False(play.interactable);

        // Back on head 1 no locked part is left, so play turns on, and the head's bonus goes,
        // leaving the Destruction modifier bar at 10.
        Do("call UpgradeManager SwitchHeadPart -1");
        Assert.False(Go("HeadLocked").activeSelf);
        Assert.True(play.interactable);
        Assert.Equal(new[] { 3, 2, 2 }, new[] { "Destruction", "Rage", "Turning" }.Select(PlayerPrefs.GetInt));
        Assert.Equal(10, Width("DestructionModifierBar"));
    }

    [Fact]
    public void SelectUpgradeSavesItsPartAndPlayGameFadesToTheLevel()
    {
        Start("Logo");
        Do("wait 0.1");
        Saved(("startwithupgrade", 1));
        Start(Level);
        // Selecting Body3 equips it although it is not unlocked: the preview changes to the large
        // dinosaur, the body shows locked, play turns off and Rage reads 3.
        Do("wait 1.1", "call UpgradeManager SelectUpgrade Body3");
        Assert.Equal(3, PlayerPrefs.GetInt("BodyCurrent"));
        Assert.Equal("LargeDinosaur(Clone)", UpgradeManager.instance.mCurrentDino.name);
        Assert.True(Go("BodyLocked").activeSelf);
        Assert.False(Get<Button>("UpgradePlayGame").interactable);
        Assert.Equal(3, PlayerPrefs.GetInt("Rage"));
        Do("call UpgradeManager SwitchBodyPart 1");
        Assert.Equal(4, PlayerPrefs.GetInt("BodyCurrent"));

        // Half a second into PlayGame the fade is part way and the level is still loaded; it moves
        // to Loading within 1 s and back to the level within 2 s more.
        Do("call UpgradeManager PlayGame", "wait 0.5");
        Assert.Equal("UpgradeSoftClick", Get<AudioSource>("UpgradeManager").oneShots.Last().name);
        Assert.InRange(Get<Image>("FadeImage").color.a, 0.3f, 0.7f);
        Assert.Equal("JurassicWorldLevel", Application.loadedLevelName);
        Until(() => Application.loadedLevelName == "Loading", 1);
        Until(() => Application.loadedLevelName == "JurassicWorldLevel", 2);
    }

    [Fact]
    public void ProgressButtonsChangeTheSavedProgressAndHoverPlays()
    {
        Saved(("startwithupgrade", 1), ("StudsCollected", 500), ("CurrentGoal", 2), ("DestructionBaseStat", 3));
        Start(Level);
        // AddStuds adds 1000 to the saved 500.
        Do("wait 0.1", "call UpgradeManager AddStuds");
        Assert.Equal(1500, PlayerPrefs.GetInt("StudsCollected"));

        Do("call UpgradeManager UnlockAllUpgrades");
        string[] all = Parts.SelectMany(p => Enumerable.Range(1, 4).Select(i => p + i)).ToArray();
        Assert.All(all, k => Assert.Equal(1, PlayerPrefs.GetInt(k)));

        // ResetProgress keeps each family's first part unlocked and clears the rest along with the
        // studs, goal, treetarget and the upgrade start flag; Destruction drops from the saved
        // base of 3 to 1, with a bar of 20.
        Do("call UpgradeManager ResetProgress", "call UpgradeManager PlayHoverSound");
        Assert.Equal(new[] { 1, 1, 1 }, Parts.Select(p => PlayerPrefs.GetInt(p + "1")));
        Assert.All(all.Where(k => !k.EndsWith("1")), k => Assert.Equal(0, PlayerPrefs.GetInt(k)));
        Assert.Equal(0, PlayerPrefs.GetInt("StudsCollected"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentGoal"));
        Assert.Equal(0, PlayerPrefs.GetInt("treetarget"));
        Assert.Equal(0, PlayerPrefs.GetInt("startwithupgrade"));
        Assert.Equal(1, PlayerPrefs.GetInt("Destruction"));
        Assert.Equal(20, Width("DestructionStatsBar"));
        // Only these two one-shots are on the source, so AddStuds and UnlockAllUpgrades played
        // none there.
        Assert.Equal(new[] { "UpgradeLoudClick", "UpgradeHover" }, Get<AudioSource>("UpgradeManager").oneShots.Select(c => c.name));
    }
}
