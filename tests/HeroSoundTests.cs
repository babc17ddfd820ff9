/*
 * Plays the hero test scene and the level to check enemy chasing and contact damage, the click
 * combo on the hero's Animator, and the level's music, mute, footstep and roar sounds, arrow-key
 * hint and scene helper components. Time moves either by Engine.Step in loops or by the host's
 * wait command, while collisions and triggers are injected straight through Engine.Collide and
 * Engine.Trigger. Several effects only show a step after the collision that caused them, so the
 * Step after each Collide is what lets the health label change.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HeroSoundTests : GameTest
{
    /// <summary>
    /// The Attack integer on the hero's Animator is the combo step, 0 once the combo has lapsed.
    /// </summary>
    static int Attack() { return Get<Animator>("Batman").GetInteger("Attack"); }

    [Fact]
    public void EnemiesChaseAfterTheirDelaysAndContactHurtsAndPushesTheHeroUntilTheSceneReloads()
    {
        Start("batman_test");
        GameObject hero = Go("Batman");
        GameObject[] enemies = Enumerable.Range(0, 3).Select(i => Go("Enemy" + i)).ToArray();
        Vector3[] from = enemies.Select(e => e.transform.position).ToArray();
        var firstMove = new float[3];
        // Steps frame by frame up to 1.6 s, noting when each enemy first leaves its start; a 0
        // means it has not moved yet.
        while (Time.time < 1.6f)
        {
            Engine.Step();
            for (int i = 0; i < 3; i++)
                if (firstMove[i] == 0 && enemies[i].transform.position != from[i]) firstMove[i] = Time.time;
        }
        Assert.All(firstMove, t => Assert.InRange(t, 0.05f, 1.6f));
        // Three distinct start times, all between 0.05 s and 1.6 s, show each enemy waits its own
        // delay.
        Assert.Equal(3, firstMove.Distinct().Count());
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Vector3.Distance(enemies[i].transform.position, hero.transform.position) < Vector3.Distance(from[i], hero.transform.position));
            Assert.Equal(1, enemies[i].GetComponent<Animator>().GetFloat("Forward"));
        }
        hero.transform.position = new Vector3(10, 0, 0);
        Engine.Step();
        // One step after the hero moves, the first enemy's agent already aims at his new place.
        Assert.Equal(hero.transform.position, enemies[0].GetComponent<NavMeshAgent>().destination);

        // Contact hurts and pushes the hero away, then he is invincible for a second.
        GUIText health = Get<GUIText>("GUI Text");
        Assert.Equal("100", health.text);
        Vector3 offset = hero.transform.position - enemies[0].transform.position;
        Engine.Collide(enemies[0], hero);
        // The push comes at the collision itself, 1000 times the offset from the enemy to the
        // hero, while the label drops from 100 to 90 only after the next step.
        Assert.Equal(offset * 1000, hero.rigidbody.force);
        Engine.Step();
        Assert.Equal("90", health.text);
        // A second enemy touching him at once falls inside his invincible second: no damage, and
        // the force still reads the first push.
        Engine.Collide(enemies[1], hero);
        Engine.Step();
        Assert.Equal("90", health.text);
        Assert.Equal(offset * 1000, hero.rigidbody.force);

        // The sword knocks an enemy back and costs the hero nothing.
        Vector3 away = enemies[2].transform.position - Go("Sword").transform.position;
        Engine.Collide(enemies[2], Go("Sword"));
        Assert.Equal(away * 10000, enemies[2].rigidbody.force);

        // Each 1.1 s wait outlasts the invincibility, so each hit takes 10: eight more hits go
        // from 80 down to 10.
        for (int hp = 80; hp >= 10; hp -= 10)
        {
            Do("wait 1.1");
            Engine.Collide(enemies[1], hero);
            Engine.Step();
            Assert.Equal(hp.ToString(), health.text);
        }
        Do("wait 1.1");
        // The tenth hit takes the last 10: within 0.1 s the hero is destroyed and the scene is
        // loaded again, its label back at 100.
        Engine.Collide(enemies[1], hero);
        Do("wait 0.1");
        Assert.False(hero);
        Assert.Equal("batman_test", Application.loadedLevelName);
        Assert.Equal("100", Get<GUIText>("GUI Text").text);
    }

    [Fact]
    public void ClicksStepTheAttackComboWithinItsWindows()
    {
        Start("batman_test");
        // A click 0.1 s in starts step 1, which has lapsed to 0 after 0.3 s more.
        Do("wait 0.1", "click");
        Assert.Equal(1, Attack());
        Do("wait 0.3");
        Assert.Equal(0, Attack());

        // Clicks 0.1 s apart climb the combo to 2 and then 3, and step 3 still holds after 0.3 s.
        Do("click", "wait 0.1", "click");
        Assert.Equal(2, Attack());
        Do("wait 0.1", "click");
        Assert.Equal(3, Attack());
        Do("wait 0.3");
        Assert.Equal(3, Attack());
        // A click past step 3 does not renew the 0.4 s window.
        Do("click", "wait 0.1");
        Assert.Equal(0, Attack());
    }

    [Fact]
    public void AmbientMusicFadesInAfterASecondAndTweenSoundsDownSparesTheManagers()
    {
        Start("JurassicWorldLevel");
        AudioSource ambient = Get<AudioSource>("AmbientMusic"), menu = Get<AudioSource>("MenuMusic");
        // The ambient music starts between 0.9 s and 1.2 s and is still low, fading in.
        Do("wait 0.9");
        Assert.False(ambient.isPlaying);
        Do("wait 0.3");
        Assert.True(ambient.isPlaying);
        Assert.InRange(ambient.volume, 0.01f, 0.3f);

        // The menu music starts at once; 1.5 s in it is between 0.15 and 0.45, and by 3.1 s it has
        // reached 0.7, with the ambient at 0.6.
        Do("call SoundManager TweenMenuMusicUp 1");
        Assert.True(menu.isPlaying);
        Do("wait 1.5");
        Assert.InRange(menu.volume, 0.15f, 0.45f);
        Do("wait 1.6");
        Assert.Equal(0.6f, ambient.volume);
        Assert.Equal(0.7f, menu.volume);

        AudioSource effects = Get<AudioSource>("SoundManager"), upgrades = Get<AudioSource>("UpgradeManager");
        // TweenSoundsDown silences only the three music sources within 0.6 s and leaves the
        // SoundManager and UpgradeManager sources at 1; TweenAllSoundsDown then silences those
        // too.
        Do("call SoundManager TweenSoundsDown", "wait 0.6");
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { ambient.volume, menu.volume, Get<AudioSource>("StartAudio").volume });
        Assert.Equal(new[] { 1f, 1f }, new[] { effects.volume, upgrades.volume });
        Do("call SoundManager TweenAllSoundsDown", "wait 0.6");
        Assert.Equal(new[] { 0f, 0f }, new[] { effects.volume, upgrades.volume });
    }

    [Fact]
    public void MuteFollowsASilentListenerAtStartAndThenToggles()
    {
        // The listener is silent before the scene starts, and the sound manager begins muted with
        // the off icon and off hover sprite.
        AudioListener.volume = 0;
        Start("JurassicWorldLevel");
        Do("wait 0.1");
        SoundManager sound = SoundManager.instance;
        Image icon = Get<Image>("MuteIcon");
        Button button = Get<Button>("MuteButton");
        Assert.True(sound.mIsMuted);
        Assert.Equal("AudioOff", icon.sprite.name);
        Assert.Equal("AudioOffHover", button.spriteState.highlightedSprite.name);

        // Each MuteSound call toggles the listener between 1 and 0 and swaps the icon and the
        // button's hover sprite to match.
        Do("call SoundManager MuteSound MuteButton");
        Assert.False(sound.mIsMuted);
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("AudioOn", icon.sprite.name);
        Assert.Equal("AudioOnHover", button.spriteState.highlightedSprite.name);
        Do("call SoundManager MuteSound MuteButton");
        Assert.True(sound.mIsMuted);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("AudioOff", icon.sprite.name);
    }

    [Fact]
    public void FootstepsAndRoarsFollowTheBodySizeAndTheTimeScaleAndStopAtTheKillVolume()
    {
        // These prefs are written before Start; with body 3 equipped the dinosaur has a Cube child
        // and plays the big sounds.
        foreach (string key in new[] { "TurningBaseStat", "Legs1", "Head1", "Body3" }) PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.SetInt("BodyCurrent", 3);
        Start("JurassicWorldLevel");
        Do("wait 0.1");
        Assert.True(GameManager.instance.mCurrentDinoGO.transform.FindChild("Cube"));
        DinosaurController dino = GameManager.instance.mCurrentDinoGO.GetComponent<DinosaurController>();
        AudioSource effects = Get<AudioSource>("SoundManager");
        dino.PlayDustParticle();
        dino.PlayBigDustParticle();
        dino.PlayRoar();
        Assert.True(dino.mDustParticle.isPlaying);
        Assert.True(dino.mBigDustParticle.isPlaying);
        // Dust and big dust each play a big footstep, one of four variants, and the roar plays the
        // big growl: three one-shots.
        string[] clips = effects.oneShots.Select(c => c.name).ToArray();
        Assert.Equal(3, clips.Length);
        Assert.All(clips.Take(2), c => Assert.Matches("^BigFootStep[0-3]$", c));
        Assert.Equal("BigDinoGrowl", clips[2]);

        Do("call MiniFig PlayFootStep");
        Assert.Matches("^SmallFootStep[01]$", effects.oneShots.Last().name);
        // With mDontPlayFootStep set the MiniFig call plays nothing, so the count stays at 4.
        Get<MiniFigAnimationCalls>("MiniFig").mDontPlayFootStep = true;
        Do("call MiniFig PlayFootStep");
        Assert.Equal(4, effects.oneShots.Count);

        // The body size is read at each call.
        PlayerPrefs.SetInt("BodyCurrent", 1);
        // With body 1 saved, the same calls now give a small footstep and the small growl, at
        // pitch 1.
        dino.PlayDustParticle();
        dino.PlayRoar();
        Assert.Matches("^SmallFootStep[01]$", effects.oneShots[4].name);
        Assert.Equal("SmallDinoGrowl", effects.oneShots[5].name);
        Assert.Equal(1, effects.pitch);

        // Once the dinosaur has fallen into the kill volume its steps are silent.
        Do("wait 15", "press Space");
        Assert.Equal(GameManager.GameState.launched, GameManager.instance.currentState);
        // After the kill volume trigger, dust plays no sound and emits no particles.
        Engine.Trigger(dino.gameObject, Go("KillVolume"));
        int shots = effects.oneShots.Count, dust = dino.mDustParticle.particleCount;
        dino.PlayDustParticle();
        Assert.Equal(shots, effects.oneShots.Count);
        Assert.Equal(dust, dino.mDustParticle.particleCount);

        // At time scale 0.5 the roar plays at pitch 0.5, and a clip asked for at pitch 1.2 plays
        // at 1.2 × 0.5 = 0.6.
        dino.SetTimeScale(0.5f);
        dino.PlayRoar();
        Assert.Equal(0.5f, effects.pitch);
        SoundManager.instance.PlayClip(SoundManager.instance.mBiteSound, 1, 1.2f);
        Assert.Equal(0.6f, effects.pitch, 5);
        // The looping fill sound goes to the second source with its clip and volume and is no
        // one-shot, so Bite is still the last one.
        SoundManager.instance.PlayClipLooping(SoundManager.instance.mFillSound, 0.5f);
        AudioSource looping = SoundManager.instance.audio2;
        Assert.Equal("Fill", looping.clip.name);
        Assert.Equal(0.5f, looping.volume);
        Assert.True(looping.isPlaying);
        Assert.Equal("Bite", effects.oneShots.Last().name);
    }

    [Fact]
    public void TheArrowKeysHintGoesFiveSecondsAfterLaunchOrStartsHiddenOnceTheTreeIsDone()
    {
        Start("JurassicWorldLevel");
        GameObject hint = Go("ArrowKeys");
        AudioSource rage = Get<AudioSource>("RageBar");
        Assert.True(hint.activeSelf);
        // After 15 s without input the game is still in preLaunch with the rage bar sound playing;
        // Space launches and stops it.
        Do("wait 15");
        Assert.Equal(GameManager.GameState.preLaunch, GameManager.instance.currentState);
        Assert.True(rage.isPlaying);
        Do("press Space", "wait 0.1");
        Assert.False(rage.isPlaying);
        Do("wait 4.8");
        // The hint still exists 4.9 s after the launch and has been destroyed by 5.1 s, as a
        // destroyed object tests false.
        Assert.True(hint);
        Do("wait 0.2");
        Assert.False(hint);

        // With treetarget saved, the hint is already inactive right after Start.
        PlayerPrefs.SetInt("treetarget", 1);
        Start("JurassicWorldLevel");
        Assert.False(Go("ArrowKeys").activeSelf);
    }

    [Fact]
    public void SceneHelpersCullSortSteerParticlesAndSpin()
    {
        Start("JurassicWorldLevel");
        float[] cull = Get<Camera>("Main Camera").layerCullDistances;
        // Only layer 12 gets a cull distance, 100, and 31 entries stay 0.
        Assert.Equal(100, cull[12]);
        Assert.Equal(31, cull.Count(d => d == 0));
        Renderer sign = Get<Renderer>("SortedSign");
        Assert.Equal("Foreground", sign.sortingLayerName);
        Assert.Equal(3, sign.sortingOrder);

        ParticleSystem sparks = Get<ParticleSystem>("StudParticles");
        Transform stud = Go("Stud0").transform;
        Do("wait 0.1");
        float angle = stud.localEulerAngles.z;
        Vector3 aim = GameManager.instance.mCurrentDinoGO.transform.position + new Vector3(0, 2, 3);
        var particles = new ParticleSystem.Particle[sparks.particleCount];
        // All five sparks fly at speed 10 toward the point offset (0, 2, 3) from the dinosaur.
        Assert.Equal(5, sparks.GetParticles(particles));
        foreach (ParticleSystem.Particle p in particles)
            Assert.Equal(Vector3.Normalize(aim - p.position) * 10, p.velocity);
        // The host's get command prints the particles as a list of position and velocity pairs.
        Do("get StudParticles ParticleSystem.particles");
        Assert.Contains("[{position = " + particles[0].position + ", velocity = " + particles[0].velocity + "}, ", Out.ToString());
        Do("wait 0.3");
        // The stud turns 30 degrees about z in 0.3 s, 100 degrees a second, to one decimal place.
        Assert.Equal(30, stud.localEulerAngles.z - angle, 1);
        Do("wait 0.2");
        // The spark system has been destroyed 0.6 s after the start.
        Assert.False(sparks);

        ObjectPainter painter = Get<ObjectPainter>("ObjectPainter");
        // The painter's settings: Fence as the target, rotation up to 360 about y, and scale fixed
        // at one.
        Assert.Same(Go("Fence"), painter.objectToPaint);
        Assert.Equal(new Vector3(0, 360, 0), painter.maxRotation);
        Assert.Equal(new[] { Vector3.one, Vector3.one }, new[] { painter.minScale, painter.maxScale });
    }
}
