using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Runs in the level scene, with saved progress or none.</summary>
public abstract class LevelTest : GameTest
{
    protected const string Level = "JurassicWorldLevel";

    /// <summary>The analytics object, kept from the first scene as the boot keeps it.</summary>
    protected LevelTest()
    {
        var analytics = new GameObject("GAv3");
        analytics.AddComponent<GoogleAnalyticsV3>();
        Object.DontDestroyOnLoad(analytics);
    }

    protected static GameObject Dino { get { return GameManager.instance.mCurrentDinoGO; } }

    protected static DinosaurController Controller { get { return GameManager.instance.mCurrentDinoController; } }

    /// <summary>The pickup, not the screens' icon of the same name.</summary>
    protected static GameObject Pickup(string name)
    {
        return Engine.SceneObjects().First(g => g.name == name && g.GetComponent<PickUp>());
    }

    /// <summary>A player who has played before: tier 1 parts, base stats 1, the tree tutorial done.</summary>
    protected static void SavedProgress()
    {
        foreach (string key in new[] { "Legs1", "Head1", "Body1", "LegsCurrent", "HeadCurrent", "BodyCurrent",
            "DestructionBaseStat", "RageBaseStat", "TurningBaseStat", "Destruction", "Rage", "Turning", "FirstTime", "treetarget" })
            PlayerPrefs.SetInt(key, 1);
    }

    /// <summary>Through the short intro (treetarget 1) to preLaunch, then Space.</summary>
    protected static void Launch()
    {
        if (!PlayerPrefs.HasKey("treetarget")) SavedProgress();
        Start(Level);
        Do("wait 6", "press Space");
        Assert.Equal(GameManager.GameState.launched, GameManager.instance.currentState);
    }
}
