/*
 * Drives the game's boot, title and help flow through a scripted engine harness. Each test starts
 * a scene, advances time with `Do` commands or `Engine.Step`, and invokes manager methods by name.
 * It then asserts on scene names, PlayerPrefs, UI state, played audio clips and captured output.
 * `Boot` is the shared precondition for tests that need the title scene already reached through
 * the logo and loading scenes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest
{
    /// <summary>
    /// Lets the logo sequence run for 7 seconds, and the tests that call this rely on that being
    /// enough to land in the title scene.
    /// </summary>
    static void Boot()
    {
        Start("Logo");
        Do("wait 7");
        Assert.Equal("TitleScene", Application.loadedLevelName);
    }

    [Fact]
    public void BootFadesTheLogosOutAndLoadsTheTitleThroughTheLoadingScene()
    {
        Start("Logo");
        Image fade = Go("FadeImage").GetComponent<Image>();
        Do("wait 0.5");
        Assert.Equal(0, fade.color.a);
        Do("wait 4");
        Assert.Equal("Logo", Application.loadedLevelName);
        Assert.InRange(fade.color.a, 0.4f, 0.6f);

        while (Application.loadedLevelName == "Logo") Engine.Step();
        Assert.Equal("Loading", Application.loadedLevelName);
        Assert.Equal(0, fade.color.a);
        Image bar = Get<Image>("ProgressBar");
        var fills = new List<float>();
        // The `if (bar)` check stops sampling once the bar is destroyed with the Loading scene,
        // and the fill must have risen between the first and last samples.
        while (Application.loadedLevelName == "Loading") { Engine.Step(); if (bar) fills.Add(bar.fillAmount); }
        Assert.True(fills.Last() > fills.First());

        Assert.Equal("TitleScene", Application.loadedLevelName);
        // The title scene starts almost fully covered and must fade to near transparent within 1.1
        // seconds.
        Assert.True(fade.color.a > 0.9f);
        Do("wait 1.1");
        Assert.True(fade.color.a < 0.05f);
        Assert.True(GoogleAnalyticsV3.instance);
        AudioSource music = Get<AudioSource>("Fade");
        Assert.True(music.isPlaying);
        Assert.True(music.volume > 0.5f);
    }

    [Fact]
    public void PlayResetsAFirstRunAndFadesIntoTheLevel()
    {
        Boot();
        PlayerPrefs.SetInt("StudsCollected", 500);
        PlayerPrefs.SetInt("CurrentGoal", 2);
        PlayerPrefs.SetInt("treetarget", 1);
        Do("call TitleSceneManager PlayGame");
        Assert.Equal(1, PlayerPrefs.GetInt("startwithupgrade"));
        Assert.Equal("SoftClick", Get<AudioSource>("TitleSceneManager").oneShots.Single().name);
        // `FirstTime` is still 0 at 0.2 s but 1 at 0.3 s, so the reset lands in a delayed step
        // between those times, along with clearing studs and goal.
        Do("wait 0.2");
        Assert.Equal(0, PlayerPrefs.GetInt("FirstTime"));
        Do("wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTime"));
        Assert.Equal(0, PlayerPrefs.GetInt("StudsCollected"));
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentGoal"));
        Assert.Contains("FirstTime", Out.ToString());
        Do("wait 1.5");
        Assert.Equal("JurassicWorldLevel", Application.loadedLevelName);
    }

    [Fact]
    public void HelpShowsTheFirstPageAndWrapsAtBothEnds()
    {
        Boot();
        HelpManager help = HelpManager.Instance;
        Assert.False(help.gameObject.activeSelf);
        Do("call TitleSceneManager OpenHelp");
        Assert.True(help.gameObject.activeSelf);
        Assert.Equal(new[] { true, false, false }, help.mPages.Select(p => p.activeSelf));
        Assert.Contains("analytics: screen HelpMenu", Out.ToString());
        // The click blocker's mesh has four vertices, all collapsed onto `Vector3.one`.
        var blocker = Get<EmptyGraphic>("ClickBlocker").vertices;
        Assert.Equal(4, blocker.Count);
        Assert.All(blocker, v => Assert.Equal(Vector3.one, v.position));

        // With three pages, true steps back and false steps forward, both wrapping: page 0, then
        // 2, then 0, then 1.
        Do("call HelpManager ChangePage true");
        Assert.Equal(new[] { false, false, true }, help.mPages.Select(p => p.activeSelf));
        Do("call HelpManager ChangePage false");
        Assert.Equal(new[] { true, false, false }, help.mPages.Select(p => p.activeSelf));
        Do("call HelpManager ChangePage false");
        Assert.Equal(new[] { false, true, false }, help.mPages.Select(p => p.activeSelf));
        // Four TickClick one-shots match the open call plus three page changes.
        Assert.Equal(4, Get<AudioSource>("TitleSceneManager").oneShots.Count(c => c.name == "TickClick"));

        Do("call HelpManager CloseHelp");
        Assert.False(help.gameObject.activeSelf);
    }

    [Fact]
    public void HoverSoundsPlayAndMuteTogglesTheListenerAndTheButton()
    {
        Start("TitleScene");
        Do("wait 0.1", "call TitleSceneManager HoverSound", "call TitleSceneManager UnhoverSound");
        Assert.Equal(new[] { "Hover", "Unhover" }, Get<AudioSource>("TitleSceneManager").oneShots.Select(c => c.name));

        Image frame = Get<Image>("MuteButtonFrame"), icon = Get<Image>("MuteButton");
        // Without the button name, `MuteSound` only logs an error and leaves the volume at 1. With
        // it, the volume toggles between 1 and 0 and the icon, frame and highlight sprites swap.
        Do("call TitleSceneManager MuteSound");
        Assert.Contains("TitleSceneManager.MuteSound needs an argument", Out.ToString());
        Assert.Equal(1, AudioListener.volume);
        Do("call TitleSceneManager MuteSound MuteButton");
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("AudioOff", icon.sprite.name);
        Assert.Equal("AudioOff", frame.sprite.name);
        Assert.Equal("AudioOffHover", Get<Button>("MuteButton").spriteState.highlightedSprite.name);
        Do("call TitleSceneManager MuteSound MuteButton");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("AudioOn", icon.sprite.name);
        Assert.Equal("AudioOn", frame.sprite.name);
    }
}
