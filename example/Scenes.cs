/*
 * Builds each scene in code: Register hands the engine a builder method for each scene name, and
 * each builder creates GameObjects through the small helpers below. Each builder then adds the
 * scripts and fills their public fields with named placeholder clips, sprites and UI objects.
 * Helpers that take a parent attach the new object under it with its local values kept, and the UI
 * helpers make a RectTransform of the given size. Logo wires the loading manager to the logos and
 * analytics objects, Loading gives AutoLoader an empty progress bar, and Title gives
 * TitleSceneManager its sounds and mute sprites and HelpManager its pages and buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes, built in code with just the objects, components and values their scripts read (what
/// the engine's scene files would hold). Missing art is a blank placeholder with a name. Managers
/// are created in the order their Start calls need, as the engine's script execution order has it.
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// The scene Program starts when no scene name is given as its argument.
    /// </summary>
    public const string First = "Logo";

    /// <summary>
    /// Program calls this ahead of Host.Start, so every name below is registered before the first
    /// scene is started.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(First, Logo);
        Engine.RegisterScene("Loading", Loading);
        Engine.RegisterScene("TitleScene", Title);
        Engine.RegisterScene("JurassicWorldLevel", Level);
        Engine.RegisterScene("batman_test", Hero);
    }

    // ------------------------------------------------------------------ helpers

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // A null parent fails the Object truth test and leaves the object at the root. Passing
        // false keeps the new object's default local position, rotation and scale as its local
        // values under the parent.
        if (parent) go.transform.SetParent(parent, false);
        // With active false the object is built but stays inactive.
        go.SetActive(active);
        return go;
    }

    static GameObject Ui(string name, Transform parent, float width = 100, float height = 100)
    {
        // Naming RectTransform here makes the object's transform a RectTransform, which the cast
        // below needs in order to set the size.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent) go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static Image Img(string name, Transform parent) { return Add<Image>(Ui(name, parent)); }

    static Text Label(string name, Transform parent) { return Add<Text>(Ui(name, parent)); }

    static AudioClip Clip(string name) { return new AudioClip(name); }

    static Sprite Sprite(string name) { return new Sprite(name); }

    static SpriteState States(string name)
    {
        // For "AudioOn" this gives the sprites "AudioOnHover" and "AudioOnPressed".
        return new SpriteState { highlightedSprite = Sprite(name + "Hover"), pressedSprite = Sprite(name + "Pressed") };
    }

    static AudioSource Source(GameObject go, AudioClip clip = null)
    {
        AudioSource a = Add<AudioSource>(go);
        // A null clip leaves the source without a clip, as for the title manager below.
        a.clip = clip;
        return a;
    }

    // ------------------------------------------------------------------ boot and title

    /// <summary>The first scene: the logos, the analytics object and the Fade that outlives every load.</summary>
    static void Logo()
    {
        GameObject fade = Obj("Fade");
        // The fade image starts black at alpha 0, so it covers nothing until it is faded in.
        Img("FadeImage", fade.transform).color = new Color(0, 0, 0, 0);
        // The music source starts at volume 0, so it is silent until its volume is raised.
        Source(fade, Clip("TitleMusic")).volume = 0;
        // Fade is added last, so its object already carries both the image child and the audio
        // source.
        Add<Fade>(fade);

        GameObject logos = Obj("Logos1");
        Add<MeshRenderer>(logos);

        GameObject analytics = Obj("GAv3");
        Add<GoogleAnalyticsV3>(analytics);

        // The loader reaches the logos and the analytics object through these fields, not by
        // lookup.
        InitialLoadingMananger loader = Add<InitialLoadingMananger>(Obj("InitialLoadingManager"));
        loader.logos1 = logos;
        loader.googleAnalyticsObject = analytics;
    }

    static void Loading()
    {
        GameObject canvas = Ui("LoadingCanvas", null);
        AutoLoader loader = Add<AutoLoader>(canvas);
        loader.progressBar = Img("ProgressBar", canvas.transform);
        // The bar starts empty.
        loader.progressBar.fillAmount = 0;
    }

    static void Title()
    {
        GameObject manager = Obj("TitleSceneManager");
        // This source has no clip; the manager's clips are held in its fields below.
        Source(manager);
        TitleSceneManager title = Add<TitleSceneManager>(manager);
        title.mSoftClick = Clip("SoftClick");
        title.mLoudClick = Clip("LoudClick");
        title.mTickClick = Clip("TickClick");
        title.mHover = Clip("Hover");
        title.mUnhover = Clip("Unhover");
        title.mAudioOn = Sprite("AudioOn");
        title.mAudioOff = Sprite("AudioOff");
        title.mAudioOnState = States("AudioOn");
        title.mAudioOffState = States("AudioOff");

        GameObject canvas = Ui("TitleCanvas", null, 1024, 768);
        Add<Button>(Img("PlayButton", canvas.transform).gameObject);
        Add<Button>(Img("HelpButton", canvas.transform).gameObject);
        Image muteFrame = Img("MuteButtonFrame", canvas.transform);
        // The frame and the button both start on the AudioOn sprite and states, which is the
        // sound-on look.
        muteFrame.sprite = title.mAudioOn;
        Image mute = Img("MuteButton", muteFrame.transform);
        mute.sprite = title.mAudioOn;
        Add<Button>(mute.gameObject).spriteState = title.mAudioOnState;

        GameObject help = Ui("HelpManager", null, 1024, 768);
        HelpManager helpManager = Add<HelpManager>(help);
        helpManager.mPages = new GameObject[3];
        // This makes three pages, HelpPage0 to HelpPage2, as children of the help panel.
        for (int i = 0; i < helpManager.mPages.Length; i++) helpManager.mPages[i] = Img("HelpPage" + i, help.transform).gameObject;
        // It is the panel's full 1024 by 768 size and comes after the pages and before the arrows
        // and close button in sibling order.
        Add<EmptyGraphic>(Ui("ClickBlocker", help.transform, 1024, 768));
        Add<Button>(Img("HelpLeft", help.transform).gameObject);
        Add<Button>(Img("HelpRight", help.transform).gameObject);
        Add<Button>(Img("HelpClose", help.transform).gameObject);
    }
}
