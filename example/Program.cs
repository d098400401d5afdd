using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's start. It does the engine's part and no more: it starts the replacement video
/// server and points the manifest's fixed address at it, sets the device, registers the scenes,
/// loads scene 0 and runs the frame loop in real time, until stopped or for the seconds given.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : double.PositiveInfinity;

        using VideoServer server = new VideoServer(VideoServer.DefaultContentRoot);
        WebRequest.DefaultWebProxy = new WebProxy(server.ProxyAddress);

        Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "data");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        Scenes.Register();
        SceneManager.LoadScene(0);

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!Application.isQuitting && clock.Elapsed.TotalSeconds < seconds)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            Thread.Sleep(16);
        }
        if (!Application.isQuitting)
            Application.Quit();
    }
}
