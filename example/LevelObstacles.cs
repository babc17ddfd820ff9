/*
 * Places what the dinosaur runs into along the level's z axis: a fence, tree and mud, a row of
 * electric fences with a generator, a bad obstacle, a rock, studs, three part upgrades, the cage
 * trap, a kill volume and some helper objects. Obstacle and At are small helpers: one attaches an
 * Obstacle with its rage and points values, and the other puts an object at (0, 0, z). Level calls
 * LevelObstacles last, after every other object exists. Hero builds a separate test scene with a
 * hero and three enemies.
 */
using UnityEngine;

/// <summary>What the dinosaur meets on the level: obstacles, pickups, the cage, the kill volume and the scene helpers.</summary>
public static partial class Scenes
{
    /// <summary>
    /// Sets how much rage and how many points hitting the object gives, and returns the Obstacle so
    /// callers can set further flags on it.
    /// </summary>
    static Obstacle Obstacle(GameObject go, float rage, int points)
    {
        Obstacle o = Add<Obstacle>(go);
        o.mRageInc = rage;
        o.mPointsInc = points;
        return o;
    }

    /// <summary>
    /// Sets the world position, so x and y are always zero and only the distance along the level
    /// varies.
    /// </summary>
    static GameObject At(GameObject go, float z)
    {
        go.transform.position = new Vector3(0, 0, z);
        return go;
    }

    static void LevelObstacles(GameManager gm)
    {
        GameObject fence = At(Physical("Fence", null, false), 50);
        Obstacle(fence, 10, 50).mIsFence = true;
        // The three fence pieces get kinematic bodies with their colliders disabled.
        for (int i = 0; i < 3; i++) Physical("FencePiece" + i, fence.transform, true, false);

        Obstacle(At(Physical("Tree", null, false), 60), 5, 20);
        Obstacle(At(Physical("Mud", null, false), 70), 8, 0);

        GameObject row = At(Obj("ElectricFences"), 120);
        for (int i = 0; i < 2; i++)
        {
            GameObject electric = Physical("ElectricFence" + i, row.transform, false);
            // Electric fences give no rage and no points; instead they take away 20 percent of the
            // maximum rage.
            Obstacle o = Obstacle(electric, 0, 0);
            o.mIsElectric = true;
            o.mRageDecreasePercentageOfMax = 20;
            o.mElectricityGO = Obj("Electricity", electric.transform);
            Particles("ElectricalShort", electric.transform);
            Physical("ElectricWire" + i, electric.transform, false);
        }
        GameObject generator = Physical("Generator", row.transform, false);
        Source(generator, Clip("GeneratorHum"));
        // The generator gives 10 rage and 100 points, and it carries a looping hum source.
        Obstacle(generator, 10, 100).mIsGenerator = true;
        Physical("GeneratorBox", generator.transform, false);

        GameObject bad = At(Physical("BadObstacle", null, false), 150);
        Obstacle(bad, 5, 30);
        Add<BadObstacle>(bad).rageDecreasePercentageOfMax = 20;
        Physical("BadObstaclePiece", bad.transform, true);
        Particles("BadObstacleSparks", bad.transform);

        GameObject rock = At(Physical("Rock", null, false), 220);
        Obstacle(rock, 5, 20);
        // Only the piece under the rock gets an ObstacleChild; the rock itself holds the Obstacle.
        Add<ObstacleChild>(Physical("RockPiece", rock.transform, true));

        Physical("Ball", At(Obj("gyroball"), 200).transform, true);

        for (int i = 0; i < 3; i++)
        {
            // Studs stand at z 80, 85 and 90, and each is worth 10.
            PickUp stud = Add<PickUp>(At(Physical("Stud" + i, null, false), 80 + i * 5));
            stud.mType = PickUp.PickUpType.stud;
            stud.studAmount = 10;
            stud.mShouldSpin = true;
        }
        foreach (string name in new[] { "Legs2", "Head3", "Body4" })
        {
            GameObject go = At(Physical(name, null, false), 250);
            PickUp upgrade = Add<PickUp>(go);
            upgrade.mType = PickUp.PickUpType.upgrade;
            // Enum.Parse is case-sensitive here, so each name in the array must match an
            // UpgradeType.Upgrade member exactly, or the build throws ArgumentException.
            upgrade.mUpgradeType.type = (UpgradeType.Upgrade)System.Enum.Parse(typeof(UpgradeType.Upgrade), name);
            upgrade.mUIMaterial = new Material("UpgradeUI");
            GameObject model = Obj("Model", go.transform);
            Add<Animator>(model);
            Add<MeshRenderer>(model);
            Obj("Glow", model.transform);
        }

        GameObject targets = Obj("ObjTargets");
        foreach (string name in new[] { "treetarget", "gyrotarget", "fencetarget", "secondfencetarget" })
            Physical(name, targets.transform, false);

        GameObject trap = At(Obj("CageTrap"), 300);
        Add<Animator>(trap);
        GameObject cage = Physical("Cage", trap.transform, false);
        // The cage bars are non-kinematic bodies with gravity off and colliders disabled.
        for (int i = 0; i < 2; i++) Physical("CageBar" + i, cage.transform, true, false, false).rigidbody.useGravity = false;
        Particles("CageSparks", cage.transform);
        Add<Cage>(cage);

        // The kill volume stands farthest down the level, at z 400.
        Add<KillVolume>(At(Physical("KillVolume", null, false), 400));

        Add<MiniFigAnimationCalls>(Obj("MiniFig"));
        GameObject sign = Obj("SortedSign");
        Add<MeshRenderer>(sign);
        SetSorting sorting = Add<SetSorting>(sign);
        sorting.mSortingLayer = "Foreground";
        sorting.mSortingOrder = 3;
        ParticleSystem sparks = Particles("StudParticles", null);
        sparks.playOnAwake = true;
        Add<MoveParticlesToLocation>(sparks.gameObject).mVelocityFactor = 10;
        ObjectPainter painter = Add<ObjectPainter>(Obj("ObjectPainter"));
        // The painter is given the fence made at the top, with a rotation limit only around y.
        painter.objectToPaint = fence;
        painter.maxRotation = new Vector3(0, 360, 0);

        // The main camera sees the ground segments that LevelManager turns on at the start; what
        // stands on the farther ones starts out of view.
        foreach (GameObject go in Engine.SceneObjects())
            if (go.renderer && go.transform.position.z >= 200) go.renderer.inView = false;
    }

    /// <summary>The hero test scene that PlayerAI loads again when the hero dies.</summary>
    static void Hero()
    {
        // The hero and the enemies get non-kinematic bodies, unlike the kinematic default of
        // Physical.
        GameObject hero = Physical("Batman", null, true, kinematic: false);
        Add<Animator>(hero);
        Add<PlayerAI>(hero);
        Physical("Sword", hero.transform, false).transform.localPosition = new Vector3(1, 1, 1);
        Add<GUIText>(Obj("GUI Text"));
        for (int i = 0; i < 3; i++)
        {
            GameObject enemy = Physical("Enemy" + i, null, true, kinematic: false);
            // Enemies stand side by side at x -5, 0 and 5, at z 20.
            enemy.transform.position = new Vector3(i * 5 - 5, 0, 20);
            Add<Animator>(enemy);
            Add<NavMeshAgent>(enemy);
            Add<EnemyAI>(enemy);
        }
    }
}
