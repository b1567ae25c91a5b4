using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine and the game keep state in statics, as one process of the game would.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as a fresh launch would, through the example's own start.</summary>
static class Host
{
    public static ScoreServer Server;

    /// <summary>A new process: engine, network and the game's statics cleared, a new score server.</summary>
    public static MainScene Launch(bool serverUp = true)
    {
        Engine.Reset();
        FB.Reset();
        Relaunch(serverUp);
        return MainScene.Current;
    }

    /// <summary>A later launch on the same device: PlayerPrefs and the network keep what they hold.</summary>
    public static MainScene Relaunch(bool serverUp = true)
    {
        FacebookInfo.logged = false;
        FacebookInfo.fbId = FacebookInfo.userName = null;
        foreach (FieldInfo f in typeof(FacebookInfo).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsLiteral))
        {
            f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
        }
        StateManager.autoStart = false;
        if (Server != null) { Server.Dispose(); }
        Server = new ScoreServer();
        string url = "http://127.0.0.1:" + Server.Port + "/report?score=";
        if (!serverUp) { Server.Dispose(); }
        Play.Launch(url);
        return MainScene.Current;
    }

    /// <summary>Steps frames until the condition holds, failing after the given game seconds.</summary>
    public static void StepUntil(Func<bool> done, float seconds = 30)
    {
        for (int i = 0; i * Engine.FrameTime < seconds; i++)
        {
            if (done()) { return; }
            Engine.Step();
        }
        Assert.Fail("not reached in " + seconds + " s of game time");
    }

    public static Transform Pivot(MainScene s) { return s.jelly.transform.parent; }

    public static Transform[] Blocks()
    {
        return Engine.Objects.Where(o => o.name == "Block(Clone)").Select(o => o.transform).OrderBy(t => t.position.x).ToArray();
    }

    public static string Shown(UnityEngine.UI.Text t) { return t.gameObject.activeInHierarchy ? t.text : null; }
}
