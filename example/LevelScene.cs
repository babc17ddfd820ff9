/*
 * Builds the level scene in code, in the order its scripts need. It starts with the main camera
 * and its follow script, four ground segments, the two dinosaur prefabs and the helicopter. The
 * HUD canvas and screens come next, then UIManager, UpgradeManager, SoundManager, GameManager and
 * DinosaurCustomizerManager with their references filled in, and finally LevelObstacles. Objects
 * made early are handed to several managers, so the mute and pause buttons, the dinosaur prefabs,
 * the spawn position and the stat upgrade prefabs are shared. Prefixes and Endings name each
 * dinosaur part renderer, and Parts names the upgrade slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The level scene that TitleSceneManager.LoadGame loads.</summary>
public static partial class Scenes
{
    /// <summary>
    /// Index 0, NONE, has no parts on the rig, but the managers receive the whole list, so their
    /// indexes line up with this array.
    /// </summary>
    static readonly string[] Prefixes = { "NONE", "RAPT", "DILO", "TREX", "IREX" };
    static readonly string[] Endings = { "BODY", "TAIL", "ARM_LEFT", "ARM_RIGHT", "LEG_LEFT", "LEG_RIGHT", "JAW", "HEAD" };
    /// <summary>
    /// The order Head, Body, Legs is used everywhere below: in the image groups, the upgrade
    /// prefabs, the upgrade stats and the button heights.
    /// </summary>
    static readonly string[] Parts = { "Head", "Body", "Legs" };

    /// <summary>
    /// Each system gets a material named after it. withChild adds one nested system whose name ends
    /// in Inner; that system has no child of its own, because the inner call leaves withChild
    /// false.
    /// </summary>
    static ParticleSystem Particles(string name, Transform parent, bool withChild = false)
    {
        ParticleSystem ps = Add<ParticleSystem>(Obj(name, parent));
        ps.renderer.material = new Material(name);
        if (withChild) Particles(name + "Inner", ps.transform);
        return ps;
    }

    static Camera Cam(string name, Transform parent, bool enabled)
    {
        Camera c = Add<Camera>(Obj(name, parent));
        c.enabled = enabled;
        return c;
    }

    /// <summary>
    /// Every physical object gets a mesh renderer and a box collider. colliderOn false keeps the
    /// collider but disables it, and body adds a rigidbody that is kinematic unless kinematic is
    /// false.
    /// </summary>
    static GameObject Physical(string name, Transform parent, bool body, bool colliderOn = true, bool kinematic = true)
    {
        GameObject go = Obj(name, parent);
        Add<MeshRenderer>(go);
        Add<BoxCollider>(go).enabled = colliderOn;
        if (body) Add<Rigidbody>(go).isKinematic = kinematic;
        return go;
    }

    /// <summary>A dinosaur rig: every creature's parts, which the customizer shows or hides.</summary>
    static GameObject Dinosaur(string name, bool large)
    {
        GameObject dino = Engine.MakePrefab(Obj(name));
        Add<Animator>(dino);
        Add<Rigidbody>(dino);
        // The capsule's centre sits higher on the large rig: y 2 instead of 1.5.
        Add<CapsuleCollider>(dino).center = new Vector3(0, large ? 2 : 1.5f, 0);
        DinosaurController c = Add<DinosaurController>(dino);
        c.mRageMax = 100;
        c.mRageInc = 1;
        c.mRageDecTimerDelay = 1;
        c.mRageDecMultiplierMin = 2;
        c.mRageDecMultiplierMax = 10;
        c.mSpeedFallOff = 0.5f;
        c.mLastHitTimeMax = 2;
        c.mRageAdditionDivisor = 10;
        c.mRayPos = Obj("RayPos", dino.transform).transform;
        c.mRayPos.localPosition = new Vector3(0, 0, 5);
        c.mShockParticleEffect = Particles("ShockParticles", dino.transform).gameObject;
        c.mDustParticle = Particles("DustParticles", dino.transform);
        c.mBigDustParticle = Particles("BigDustParticles", dino.transform);
        c.mUpgradeParticle = Particles("UpgradeParticles", dino.transform, true);
        c.mUpgradeParticleOnDisappear = Particles("UpgradeDisappearParticles", dino.transform).gameObject;
        c.cinematicCameras = new[] { Cam("DinoCameraLeft", dino.transform, false), Cam("DinoCameraRight", dino.transform, false) };
        // Starts at 1 to skip NONE, so each rig gets 4 × 8 = 32 part renderers, named like
        // RAPT_BODY or IREX_HEAD.
        for (int p = 1; p < Prefixes.Length; p++)
            foreach (string ending in Endings) Add<MeshRenderer>(Obj(Prefixes[p] + "_" + ending, dino.transform));
        // Only the large rig gets the extra Cube renderer.
        if (large) Add<MeshRenderer>(Obj("Cube", dino.transform));
        return dino;
    }

    static GameObject Blast(string name)
    {
        // A prefab whose particle system plays on awake and which also carries an audio source.
        GameObject blast = Engine.MakePrefab(Obj(name));
        Add<ParticleSystem>(blast).playOnAwake = true;
        Source(blast);
        return blast;
    }

    static GameObject Group(string name, Transform parent, int creature)
    {
        // Adds one image per part for the given creature number; for creature 3 these are Head3,
        // Body3 and Legs3.
        GameObject group = Ui(name, parent);
        foreach (string part in Parts) Img(part + creature, group.transform);
        return group;
    }

    static void Level()
    {
        var cameraTransform = Obj("Main Camera");
        cameraTransform.tag = "MainCamera";
        // The camera starts 5 above and 10 behind the origin, where the level's objects begin.
        cameraTransform.transform.position = new Vector3(0, 5, -10);
        Add<Camera>(cameraTransform);
        Add<CameraCullingManager>(cameraTransform);
        CameraFollowScript follow = Add<CameraFollowScript>(cameraTransform);
        // The stud tween target is a child of the camera at local (-6, 4, 8), so it moves with the
        // view.
        follow.mStudTweenLocation = Obj("StudTweenLocation", cameraTransform.transform).transform;
        follow.mStudTweenLocation.localPosition = new Vector3(-6, 4, 8);
        follow.mCameraHeight = 5;
        follow.mZFollowOffset = 10;
        follow.mCameraTilt = 15;
        follow.mCameraFollowSpeed = 5;
        follow.mCameraRotateSpeed = 5;
        follow.mLateralSpeed = 5;
        follow.mVertRotSpeed = 5;
        follow.mHorRotSpeed = 5;
        // UpgradePos is also a camera child; it is handed to UIManager below as mUpgradePos.
        Transform upgradePos = Obj("UpgradePos", cameraTransform.transform).transform;
        upgradePos.localPosition = new Vector3(0, 1, 4);

        GameObject ground = Obj("Ground");
        Add<LevelManager>(ground);
        for (int i = 0; i < 4; i++)
        {
            // Segments stand 100 apart, at z 0, 100, 200 and 300. Only the first two start active,
            // and each segment's terrain starts inactive.
            GameObject segment = Obj("Segment" + i, ground.transform, i < 2);
            segment.transform.position = new Vector3(0, 0, i * 100);
            Obj("Terrain" + i, segment.transform, false);
        }

        // Materials, controllers and prefabs.
        var dilo = new Material("DiloMat");
        var trex = new Material("TrexMat");
        var irex = new Material("IrexMat");
        // Both rigs are made once here and later shared by UpgradeManager and
        // DinosaurCustomizerManager.
        GameObject small = Dinosaur("Dinosaur", false);
        GameObject large = Dinosaur("LargeDinosaur", true);
        GameObject heli = Engine.MakePrefab(Obj("Helicopter"));
        Add<Helicopter>(heli);
        // The helicopter's net starts inactive, and the falling net gets a kinematic body with
        // gravity off.
        Obj("Net", heli.transform, false);
        GameObject fallingNet = Physical("FallingNet", heli.transform, true);
        fallingNet.rigidbody.useGravity = false;

        // ------------------------------------------------------------ the HUD and the screens
        GameObject canvas = Ui("Canvas", null, 1024, 768);
        GameObject hud = Ui("HUD", canvas.transform);
        Image rageBar = Img("RageBar", hud.transform);
        // The rage bar carries a looping source that plays on awake. The RageBarAudio added to it
        // next gets a separate tick clip and the arrow keys hint object.
        Source(rageBar.gameObject, Clip("RageLoop")).playOnAwake = true;
        GameObject arrowKeys = Ui("ArrowKeys", hud.transform);
        RageBarAudio rageAudio = Add<RageBarAudio>(rageBar.gameObject);
        rageAudio.clip = Clip("RageTick");
        rageAudio.arrowKeysObject = arrowKeys;
        // These end lists are built here under the rage bar and are handed to GameManager only
        // later.
        var rageParticlesEnd = new List<ParticleSystem> { Particles("RageParticlesEnd", rageBar.transform) };
        var shockParticlesEnd = new List<ParticleSystem> { Particles("ShockParticlesEnd", rageBar.transform) };
        Add<Animator>(Ui("KeyboardAnimTrap", canvas.transform));
        // Only KeyboardAnim gets a controller; it is the animator that UIManager receives as
        // mKeyboardAnim.
        Animator keyboard = Add<Animator>(Ui("KeyboardAnim", canvas.transform));
        keyboard.runtimeAnimatorController = new RuntimeAnimatorController("KeyboardHint");

        GameObject pause = Ui("PauseButton", canvas.transform);
        Add<Button>(pause);
        Img("PauseIcon", pause.transform);
        GameObject mute = Ui("MuteButton", canvas.transform);
        Add<Button>(mute);
        Img("MuteIcon", mute.transform);

        GameObject video = Ui("VideoFrame", canvas.transform);
        // The video frame starts inactive, and the video texture cube is created inactive.
        video.SetActive(false);
        GameObject videoCube = Obj("VideoTextureCube", canvas.transform, false);
        Image letterBox = Img("LetterBox", canvas.transform);

        GameObject preGame = Ui("PreGamePanel", canvas.transform);
        GameObject groups = Ui("PreGameCreatures", preGame.transform);
        GameObject endPanel = Ui("EndGamePanel", canvas.transform);
        GameObject endPanelTop = Ui("EndGamePanelOnTop", canvas.transform);
        GameObject endPanel2 = Ui("EndGamePanel2", canvas.transform);
        // All three end game panels start at the same local position, (0, 800, -85).
        foreach (GameObject panel in new[] { endPanel, endPanelTop, endPanel2 }) panel.transform.localPosition = new Vector3(0, 800, -85);

        // ------------------------------------------------------------ managers, in Start order
        GameObject uiGo = Obj("UIManager");
        UIManager ui = Add<UIManager>(uiGo);
        // The cast needs the canvas made by Ui to have a RectTransform; otherwise it throws
        // InvalidCastException.
        ui.mCanvasRect = (RectTransform)canvas.transform;
        ui.mUICamera = Cam("UICamera", null, true);
        ui.mCreditsCanvasGO = Ui("CreditsCanvas", canvas.transform);
        ui.mCreditsCameraGO = Cam("CreditsCamera", null, false).gameObject;
        ui.mCreditsCameraManGO = Obj("CreditsCameraMan");
        ui.mVideoTextureCubeGO = videoCube;
        ui.mVideoFrameGO = video;
        ui.mLetterBoxBackgroundGO = letterBox.gameObject;
        ui.mRageBackgroundSprite = Img("RageBackground", hud.transform);
        ui.mRageFillSprite = rageBar;
        ui.mStudsLabel = Label("StudsLabel", hud.transform);
        ui.mStudsSprite = Img("StudsSprite", hud.transform);
        ui.mStudGO = Ui("StudIcon", hud.transform);
        ui.mStudGO.transform.localScale = new Vector3(200, 200, 200);
        ui.mPointsLabel = Label("PointsLabel", hud.transform);
        // The points label starts at 0; the studs label is left without text.
        ui.mPointsLabel.text = "0";
        ui.mEndGamePanel = endPanel;
        ui.mEndGamePanelOnTop = endPanelTop;
        ui.mEndGamePanel2 = endPanel2;
        ui.mEndGameCreditsBackground = Ui("EndGameCreditsBackground", canvas.transform);
        ui.mEndGameCreditsBackground.SetActive(false);
        ui.mEndGamePanelTweenDownTime = 1;
        ui.mEndGameStudsCollectedLabel = Label("EndStudsLabel", endPanel.transform);
        ui.mEndGameDestructionLabel = Label("EndDestructionLabel", endPanel.transform);
        ui.mKeyboardAnim = keyboard;
        ui.mDelayEndGame = 2;
        ui.mDelayEndGameSuccess = 4;
        ui.mDelayEndGameCreditsAddedTime = 15;
        ui.mFirstGoalDot = Img("FirstGoalDot", endPanel.transform);
        ui.mSecondGoalDot = Img("SecondGoalDot", endPanel.transform);
        ui.mThirdGoalDot = Img("ThirdGoalDot", endPanel.transform);
        ui.mStudCountUpTimer = 0.5f;
        ui.mStudMovetoUITime = 0.5f;
        ui.mMapSpline = Add<MeshRenderer>(Obj("MapSpline", endPanel.transform));
        ui.mMapSpline.material = new Material("MapLine");
        ui.mUpgradePos = upgradePos;
        ui.mUpgradeParticleOnDisappear = Particles("UpgradeOnDisappear", cameraTransform.transform, true);
        ui.mUpgradeButton = Ui("UpgradeButton", endPanel2.transform);
        // Both end screen buttons start non-interactable.
        Add<Button>(ui.mUpgradeButton).interactable = false;
        ui.mPlayButton = Ui("PlayAgainButton", endPanel2.transform);
        Add<Button>(ui.mPlayButton).interactable = false;
        ui.mBackgroundFade = Img("BackgroundFade", canvas.transform);
        ui.mPreGamePanel = preGame;
        ui.mSecondDotEmpty = Img("SecondDotEmpty", preGame.transform).gameObject;
        ui.mThirdDotEmpty = Img("ThirdDotEmpty", preGame.transform).gameObject;
        ui.mFourthDotEmpty = Img("FourthDotEmpty", preGame.transform).gameObject;
        ui.mSecondDotFilled = Img("SecondDotFilled", preGame.transform).gameObject;
        ui.mThirdDotFilled = Img("ThirdDotFilled", preGame.transform).gameObject;
        ui.mFourthDotFilled = Img("FourthDotFilled", preGame.transform).gameObject;
        ui.mBeginningMap = Add<MeshRenderer>(Obj("BeginningMap", preGame.transform));
        ui.mBeginningMap.material = new Material("BeginningMap");
        ui.mMuteBtn = mute;
        ui.mPauseBtn = pause;
        ui.mSparkleParticles = Particles("Sparkle", endPanel2.transform);
        ui.mUpgradeCosts = new List<float>();
        // Copies every cost except the last. With four costs, i runs from 0 to 2 and three are
        // copied; a table of one or none copies nothing.
        for (int i = 0; i + 1 < UpgradeCosts.UPGRADECOSTS.Length; i++) ui.mUpgradeCosts.Add(UpgradeCosts.UPGRADECOSTS[i]);
        ui.mShieldUpgradePrefab = StatUpgrade("ShieldUpgrade");
        ui.mRageUpgradePrefab = StatUpgrade("RageUpgrade");
        ui.mTurningUpgradePrefab = StatUpgrade("TurningUpgrade");
        ui.mDiloUpgrades = Group("DiloUpgrades", groups.transform, 2);
        ui.mTrexUpgrades = Group("TrexUpgrades", groups.transform, 3);
        ui.mIrexUpgrades = Group("IrexUpgrades", groups.transform, 4);
        ui.mDiloUpgradesEnd = Group("DiloUpgradesEnd", endPanel2.transform, 2);
        ui.mTrexUpgradesEnd = Group("TrexUpgradesEnd", endPanel2.transform, 3);
        ui.mIrexUpgradesEnd = Group("IrexUpgradesEnd", endPanel2.transform, 4);
        ui.mUpgradeSpawnPosition = Ui("UpgradeSpawnPosition", endPanel2.transform).transform;
        ui.mMainBackground = Img("MainBackground", canvas.transform);
        // The main background starts fully transparent.
        ui.mMainBackground.color = new Color(1, 1, 1, 0);
        ui.mCameraIcon = Cam("CameraIcon", hud.transform, true).gameObject;
        ui.mUpgradesPrefabs = new List<GameObject>();
        // Nine prefabs in creature-major order (Head2, Body2, Legs2, Head3 and so on), so creature
        // c and part index p sit at (c - 2) × 3 + p.
        for (int creature = 2; creature <= 4; creature++)
            foreach (string part in Parts)
                ui.mUpgradesPrefabs.Add(Engine.MakePrefab(Ui("Upgrade" + part + creature, null)));
        ui.mTempUpgradePosition = Ui("TempUpgradePosition", endPanel2.transform).transform;
        ui.mCreditsBackground = Img("CreditsBackground", canvas.transform);
        ui.mCreditsBackground.gameObject.SetActive(false);
        ui.mCreditsLogo = Img("CreditsLogo", canvas.transform);
        ui.mHud = hud;
        ui.mTutMovie = new MovieTexture("TutorialMovie", 5);
        ui.mRageBarAudio = rageAudio;
        ui.mUpgradePlayButton = Ui("UpgradePlayButton", endPanel2.transform);
        ui.mVideoAudio = Source(Obj("VideoAudio"), Clip("TutorialSound"));
        ui.mStartAudio = Source(Obj("StartAudio"), Clip("RageStart"));

        GameObject umGo = Obj("UpgradeManager");
        // The audio source on the UpgradeManager object starts disabled.
        Source(umGo).enabled = false;
        UpgradeManager um = Add<UpgradeManager>(umGo);
        GameObject upgradeScreen = Ui("UpgradeScreen", canvas.transform);
        um.mHeadLockedImage = Img("HeadLocked", upgradeScreen.transform);
        um.mBodyLockedImage = Img("BodyLocked", upgradeScreen.transform);
        um.mLegsLockedImage = Img("LegsLocked", upgradeScreen.transform);
        um.mDestructionModifierBar = (RectTransform)Img("DestructionModifierBar", upgradeScreen.transform).transform;
        um.mRageModifierBar = (RectTransform)Img("RageModifierBar", upgradeScreen.transform).transform;
        um.mTurningModifierBar = (RectTransform)Img("TurningModifierBar", upgradeScreen.transform).transform;
        um.mDestructionStatsBar = (RectTransform)Img("DestructionStatsBar", upgradeScreen.transform).transform;
        um.mRageStatsBar = (RectTransform)Img("RageStatsBar", upgradeScreen.transform).transform;
        um.mTurningStatsBar = (RectTransform)Img("TurningStatsBar", upgradeScreen.transform).transform;
        um.mPlayGameBtn = Add<Button>(Ui("UpgradePlayGame", upgradeScreen.transform));
        um.mLargeDinosaurGO = large;
        um.mSmallDinosaurGO = small;
        um.mDinoTrans = Obj("DinoPreviewSpot").transform;
        // The preview spot sits far below the level, at y -100.
        um.mDinoTrans.position = new Vector3(0, -100, 0);
        um.mParticlesHead = Particles("HeadParticles", upgradeScreen.transform, true).gameObject;
        um.mParticlesBody = Particles("BodyParticles", upgradeScreen.transform, true).gameObject;
        um.mParticlesLegs = Particles("LegsParticles", upgradeScreen.transform, true).gameObject;
        // Takes its own copy of the prefix list, including NONE, and DinosaurCustomizerManager
        // gets another copy.
        um.mDinoPrefixes = new List<string>(Prefixes);
        // Makes twelve entries, Head1 to Legs4. Each raises only its own stat, by tier minus one:
        // Body3 has rage modifier 2 and zero destruction and turning, and every tier 1 part adds
        // nothing.
        foreach (string part in Parts)
            for (int tier = 1; tier <= 4; tier++)
                um.mUpgradeStats.Add(new UpgradeType
                {
                    type = (UpgradeType.Upgrade)System.Enum.Parse(typeof(UpgradeType.Upgrade), part + tier),
                    mDestructionModifier = part == "Head" ? tier - 1 : 0,
                    mRageModifier = part == "Body" ? tier - 1 : 0,
                    mTurningModifier = part == "Legs" ? tier - 1 : 0,
                });
        um.mBarWidthMultiplier = 10;
        um.mBarHeight = 20;
        um.mBarWidthBase = 10;
        um.mSmallDinoColliderPos = new Vector3(0, 1, 0);
        foreach (string part in Parts)
        {
            GameObject left = Ui(part + "Left", upgradeScreen.transform), right = Ui(part + "Right", upgradeScreen.transform);
            // Rows sit 50 apart by their place in Parts: Head at y 0, Body at 50 and Legs at 100,
            // with left buttons at x -200 and right ones at x 200.
            float y = System.Array.IndexOf(Parts, part) * 50;
            left.transform.position = new Vector3(-200, y, 0);
            right.transform.position = new Vector3(200, y, 0);
            // The field names are built from the part, for example mLeftHeadButton. GetField
            // without flags finds only public instance fields, and a name that does not exist
            // returns null, so SetValue then throws NullReferenceException.
            typeof(UpgradeManager).GetField("mLeft" + part + "Button").SetValue(um, left);
            typeof(UpgradeManager).GetField("mRight" + part + "Button").SetValue(um, right);
        }
        um.mSoftClick = Clip("UpgradeSoftClick");
        um.mLoudClick = Clip("UpgradeLoudClick");
        um.mHoverSound = Clip("UpgradeHover");
        um.mShieldIcon = Img("ShieldIcon", upgradeScreen.transform).gameObject;
        um.mRageIcon = Img("RageIcon", upgradeScreen.transform).gameObject;
        um.mTurningIcon = Img("TurningIcon", upgradeScreen.transform).gameObject;
        um.mShieldIcon.transform.position = new Vector3(300, 100, 0);
        um.mRageIcon.transform.position = new Vector3(300, 50, 0);
        um.mTurningIcon.transform.position = new Vector3(300, 0, 0);
        // The stat upgrade prefabs made for UIManager are shared here, not made again.
        um.mShieldGameObject = ui.mShieldUpgradePrefab;
        um.mRageGameObject = ui.mRageUpgradePrefab;
        um.mTurningGameObject = ui.mTurningUpgradePrefab;
        // The same spawn position transform that UIManager holds.
        um.mUpgradeSpawnPosition = ui.mUpgradeSpawnPosition;
        um.mSpawnUpgradeDelay = 0.4f;
        um.mLockedDinoMat = new Material("LockedDino");

        GameObject smGo = Obj("SoundManager");
        Source(smGo);
        SoundManager sm = Add<SoundManager>(smGo);
        sm.mLoudClick = Clip("LoudClick");
        sm.mSoftClick = Clip("SoftClick");
        sm.mHover = Clip("Hover");
        // Four big footsteps, two small footsteps, and three clips each for fence breaks, tree
        // breaks and stud pickups.
        for (int i = 0; i < 4; i++) sm.mBigFootSteps.Add(Clip("BigFootStep" + i));
        for (int i = 0; i < 2; i++) sm.mSmallFootSteps.Add(Clip("SmallFootStep" + i));
        for (int i = 0; i < 3; i++) sm.mFenceBreaks.Add(Clip("FenceBreak" + i));
        for (int i = 0; i < 3; i++) sm.mTreeBreaks.Add(Clip("TreeBreak" + i));
        for (int i = 0; i < 3; i++) sm.mStudPickup.Add(Clip("StudPickup" + i));
        // The chained assignments give all three fields the pair (0.8, 1); a Vector2 is a value
        // type, so each field holds its own copy.
        sm.mFenceBreakVol = sm.mTreeBreakVol = sm.mStudPickupVol = new Vector2(0.8f, 1);
        sm.mFenceBreakPitch = sm.mTreeBreakPitch = sm.mStudPickupPitch = new Vector2(0.9f, 1.1f);
        sm.mBigDinoGrowl = Clip("BigDinoGrowl");
        sm.mSmallDinoGrowl = Clip("SmallDinoGrowl");
        sm.mElectricalFuse = Clip("ElectricalFuse");
        sm.mElectricalShort = Clip("ElectricalShort");
        sm.mNetDrop = Clip("NetDrop");
        sm.mStingerUpgrader = Clip("StingerUpgrader");
        sm.mStingerFail = Clip("StingerFail");
        sm.mAudioOn = Sprite("AudioOn");
        sm.mAudioOff = Sprite("AudioOff");
        sm.mAudioOnState = States("AudioOn");
        sm.mAudioOffState = States("AudioOff");
        sm.mAmbientMusic = Source(Obj("AmbientMusic", smGo.transform), Clip("Ambient"));
        sm.mBackgroundMusic = Source(Obj("BackgroundMusic", smGo.transform), Clip("Background"));
        sm.mMenuMusic = Source(Obj("MenuMusic", smGo.transform), Clip("Menu"));
        sm.mAmbientVol = 0.6f;
        sm.mBackgroundVol = 0.8f;
        sm.mMenuVol = 0.7f;
        sm.mAudioTweenTime = 2;
        sm.audio2 = Source(Obj("LoopingSource", smGo.transform));
        sm.mMuteBtn = mute;
        sm.mFillSound = Clip("Fill");
        sm.mCageSound = Clip("Cage");
        sm.mBiteSound = Clip("Bite");

        GameObject gmGo = Obj("GameManager");
        GameManager gm = Add<GameManager>(gmGo);
        gm.mHelicopter = heli;
        gm.mBlastParticle = Blast("BlastParticle");
        gm.mSingleObjectParticle = Blast("SingleObjectParticle");
        gm.mTutGyro = Obj("TutGyroArrow");
        gm.mTutGyro2 = Obj("TutGyroArrow2");
        gm.mTutTree = Obj("TutTreeArrow");
        gm.mTutFence = Obj("TutFenceArrow");
        gm.mTutSecondFence = Obj("TutSecondFenceArrow");
        // Goals stand at z 612, 1772 and 3015, well past the four ground segments; each goal spot
        // is 10 units beyond its goal.
        float[] goalZ = { 612, 1772, 3015 };
        for (int i = 0; i < goalZ.Length; i++)
        {
            GameObject goal = Physical("Goal" + i, null, false);
            goal.transform.position = new Vector3(0, 0, goalZ[i]);
            Obj("GoalTarget", goal.transform, false);
            Cam("GoalCamera", goal.transform, false);
            for (int p = 0; p < 2; p++)
            {
                GameObject piece = Physical("GoalPiece" + p, goal.transform, true);
                // The goal pieces keep mDisableWhenInvisible false, unlike the default left on the
                // other obstacles.
                Add<Obstacle>(piece).mDisableWhenInvisible = false;
                // The bit under each goal piece has a kinematic body and a disabled collider.
                Physical("GoalPieceBit", piece.transform, true, false);
            }
            gm.mGoals.Add(goal);
            Transform spot = Obj("GoalSpot" + i).transform;
            spot.position = new Vector3(0, 0, goalZ[i] + 10);
            gm.mGoalTransforms.Add(spot);
        }
        var cinematic = new List<Camera>();
        // Six cinematic cameras, all disabled, separate from the two each dinosaur rig carries.
        for (int i = 0; i < 6; i++) cinematic.Add(Cam("CinematicCamera" + i, null, false));
        gm.cinematicCameras = cinematic.ToArray();
        GameObject placeholder = Obj("DinosaurPlaceholder");
        // mCurrentDinoGO starts as an empty placeholder object; Host.FindTouchable compares names
        // against whatever this field holds.
        gm.mCurrentDinoGO = placeholder;
        gm.mDestructionLevelDivisor = 10;
        gm.mDiloMat = dilo;
        gm.mTrexMat = trex;
        gm.mIrexMat = irex;
        gm.mPauseBtn = pause;
        gm.mPauseHover = Sprite("PauseHover");
        gm.mPlayHover = Sprite("PlayHover");
        gm.mPlayNormal = Sprite("PlayNormal");
        gm.mPauseNormal = Sprite("PauseNormal");
        gm.mPlaySpriteState = States("Play");
        gm.mPauseSpriteState = States("Pause");
        gm.mRageParticles.Add(Particles("RageParticles", hud.transform));
        gm.mRageParticlesEnd = rageParticlesEnd;
        gm.mRageParticlesShock.Add(Particles("ShockParticles", hud.transform));
        gm.mRageParticlesShockEnd = shockParticlesEnd;
        gm.mSmallDinoIconController = new RuntimeAnimatorController("SmallDinoIcon");
        gm.mLargeDinoIconController = new RuntimeAnimatorController("LargeDinoIcon");
        gm.mBiteCamera = Cam("BiteCamera", null, false);

        DinosaurCustomizerManager dcm = Add<DinosaurCustomizerManager>(Obj("DinosaurCustomizerManager"));
        dcm.mDinoPrefixes = new List<string>(Prefixes);
        dcm.mLargeDinosaurGO = large;
        dcm.mSmallDinosaurGO = small;
        // Copied from UpgradeManager so that both managers use the same collider position, (0, 1,
        // 0).
        dcm.mSmallDinoColliderPos = um.mSmallDinoColliderPos;

        // Runs last, so its final pass over all scene renderers also reaches the goals and
        // everything else made above.
        LevelObstacles(gm);
    }

    /// <summary>A stat upgrade icon (ShieldUpgrade, RageUpgrade, TurningUpgrade) with its spinning model.</summary>
    static GameObject StatUpgrade(string name)
    {
        // A root UI prefab with a child named Model that holds an Animator; it is used for the
        // shield, rage and turning icons.
        GameObject icon = Engine.MakePrefab(Ui(name, null));
        Add<Animator>(Obj("Model", icon.transform));
        return icon;
    }
}
