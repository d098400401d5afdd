using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as its start does (the example's scenes on the engine stand-in) and drives
/// its frame loop in simulated time.
/// </summary>
public static class Play
{
    public const float Step = 1 / 30f;

    static VideoServer _server;

    public static VideoServer Server
    {
        get { return _server ??= new VideoServer(VideoServer.DefaultContentRoot); }
    }

    public static string DataPath { get; private set; }

    /// <summary>Starts the program; on a new device (an empty data folder) unless told otherwise.</summary>
    public static void Start(bool newDevice = true, Action device = null, VideoServer server = null)
    {
        if (newDevice || DataPath == null)
            DataPath = Directory.CreateTempSubdirectory("game-data-").FullName;

        Engine.Reset();
        Facade.Reset();
        GlobalAppVariables.s_InternetConnected = false;
        GlobalAppVariables.s_AndroidLowDPIDevice = false;
        GlobalAppVariables.s_IsRetina = false;
        GlobalAppVariables.s_HasLargeScreen = false;
        GlobalAppVariables.s_IsVREnabled = false;
        GlobalAppVariables.s_AppInitComplete = false;

        WebRequest.DefaultWebProxy = new WebProxy((server ?? Server).ProxyAddress);
        Application.persistentDataPath = DataPath;
        device?.Invoke();

        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Frame(Step);
    }

    /// <summary>Starts the program and waits for the home scene with the Home view in focus.</summary>
    public static HomeView StartToHome(bool newDevice = true, VideoServer server = null)
    {
        Start(newDevice, server: server);
        Assert.True(Until(() => Find<HomeView>() != null && Find<HomeView>().isInFocus && !Cover.gameObject.activeSelf));
        return Find<HomeView>();
    }

    /// <summary>
    /// Runs frames until the condition holds. A download runs on real threads, so a wait also
    /// lasts at least a few real seconds before it gives up.
    /// </summary>
    public static bool Until(Func<bool> condition, float seconds = 30, float step = Step)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (float time = 0; time < seconds || clock.Elapsed.TotalSeconds < 10; time += step)
        {
            if (condition())
                return true;
            Engine.Frame(step);
            Thread.Yield();
        }
        return condition();
    }

    public static void For(float seconds)
    {
        for (float time = 0; time < seconds; time += Step)
            Engine.Frame(Step);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
    }

    public static SceneGatekeeper Gatekeeper
    {
        get { return Find<SceneGatekeeper>(); }
    }

    public static CoverView Cover
    {
        get { return Gatekeeper.coverView; }
    }

    public static string CoverLabel
    {
        get { return Cover.loadingIcon.GetChild(3).GetComponent<Text>().text; }
    }

    public static T View<T>(string name) where T : Component
    {
        return Find<ViewManager>().transform.GetChild(0).Find(name).GetComponent<T>();
    }

    /// <summary>Switches from Home to a view and waits until it is in focus.</summary>
    public static T Open<T>(string name, Action press) where T : BaseView
    {
        press();
        T view = View<T>(name);
        Assert.True(Until(() => view.isInFocus));
        return view;
    }

    public static string DataFile(string name)
    {
        return Path.Combine(DataPath, name);
    }

    /// <summary>A copy of the sample content, served by a server of its own, for tests that change it.</summary>
    public static VideoServer ServeCopy(out string root)
    {
        root = Directory.CreateTempSubdirectory("game-content-").FullName;
        foreach (string file in Directory.GetFiles(VideoServer.DefaultContentRoot, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(root, Path.GetRelativePath(VideoServer.DefaultContentRoot, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return new VideoServer(root);
    }
}

/// <summary>The base of the test classes: a test also fails when the program threw on the loop.</summary>
public abstract class GameTest : IDisposable
{
    public void Dispose()
    {
        Assert.Empty(Engine.exceptions);
    }
}
