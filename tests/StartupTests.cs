/*
 * Each test drives the app from a fresh start through the shared Play harness, sometimes with a
 * device callback that sets platform, screen and network values first, and then checks global
 * flags, cover labels, server requests, saved files and which views exist. Request counts are read
 * before starting so that only the requests made by that test are compared. Play.Until waits for a
 * condition, and Play.For and Engine.Frame advance game time.
 */
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Start-up, the connection test, the start-up downloads and scene loads.</summary>
public class StartupTests : GameTest
{
    [Fact]
    public void StartReachesTheHomeSceneWithHomeInFocus()
    {
        Play.Start();
        // Straight after Start the cover already shows its loading label, before any download has
        // finished.
        Assert.Equal("LOADING", Play.CoverLabel);

        Play.StartToHome();
        // The default device runs the whole start-up, and the asserts show it set the retina and
        // large-screen flags and DOTween's default ease.
        Assert.True(GlobalAppVariables.s_IsRetina);
        Assert.False(GlobalAppVariables.s_HasLargeScreen);
        Assert.Equal(Ease.InOutCubic, DOTween.defaultEaseType);
    }

    /// <summary>
    /// The callback sets the simulated platform, screen metrics and processor speed before start-up
    /// reads them; a second call in the same test starts again with new metrics.
    /// </summary>
    static void startAndroid(float dpi, int width, int height, int megahertz)
    {
        Play.Start(device: () =>
        {
            Application.platform = RuntimePlatform.Android;
            SystemInfo.deviceType = DeviceType.Handheld;
            Screen.dpi = dpi;
            Screen.width = width;
            Screen.height = height;
            SystemInfo.processorFrequency = megahertz;
        });
        // The caller asserts the derived flags right after this, so half a second of play has to
        // cover the start-up code that reads the metrics.
        Play.For(0.5f);
    }

    [Fact]
    public void AndroidDeviceSetsLargeScreenAndLowEndFromItsMetrics()
    {
        // A tablet: 1280 by 800 px at 160 dpi is 8 by 5 in; below 2000 MHz is low-end.
        startAndroid(160, 1280, 800, 1500);
        Assert.False(GlobalAppVariables.s_IsRetina);
        Assert.True(GlobalAppVariables.s_HasLargeScreen);
        Assert.True(GlobalAppVariables.s_AndroidLowDPIDevice);
        // A low-end device takes the manifest's low-resolution videos.
        Assert.True(Play.Until(() => Play.Find<HomeView>() != null));
        // Sending the selection notification directly lets the test read the proxy's chosen file,
        // which carries the low-resolution name because of the low-end flag.
        Facade.Instance.SendNotification("player1Selected");
        Assert.Equal("player1_low.mp4", ((AppProxy)Facade.Instance.RetrieveProxy(AppProxy.PROXY_NAME)).getTargetVideo());

        // A phone: 1080 px at 440 dpi is under 5 in wide; a fast processor is not low-end.
        startAndroid(440, 1080, 1920, 2400);
        // 1080 / 440 ≈ 2.5 in and 1920 / 440 ≈ 4.4 in, so neither side reaches the tablet's 5 in,
        // while 440 dpi counts as retina.
        Assert.True(GlobalAppVariables.s_IsRetina);
        Assert.False(GlobalAppVariables.s_HasLargeScreen);
        Assert.False(GlobalAppVariables.s_AndroidLowDPIDevice);
    }

    [Fact]
    public void OfflineShowsTheWarningAndDismissingRetries()
    {
        int requests = Play.Server.Requests.Count;
        Play.Start(device: () => Application.internetReachability = NetworkReachability.NotReachable);
        // The warning is the child named "InternetWarning" under the gatekeeper object.
        InternetWarning warning = Play.Gatekeeper.transform.Find("InternetWarning").GetComponent<InternetWarning>();

        // The warning only counts as shown once its modal takes input and its popup has scaled to
        // full size.
        Assert.True(Play.Until(() => warning.modal.interactable && warning.popup.localScale.x == 1));
        Assert.False(GlobalAppVariables.s_InternetConnected);
        // A further second with no new request and an unchanged label shows that start-up stays
        // blocked on the warning.
        Play.For(1);
        Assert.Equal(requests, Play.Server.Requests.Count);
        Assert.Equal("LOADING", Play.CoverLabel);

        // No scene loads before the app is initialised, even behind a visible cover.
        Facade.Instance.SendNotification("loadSceneByName", GameConstants.SCENE_HOME_SCREEN);
        Play.For(2);
        Assert.Null(Play.Find<ViewManager>());

        // Reachability is restored before dismissing because dismissing runs the connection test
        // again.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        warning.dismissWarning();
        Assert.True(Play.Until(() => !warning.gameObject.activeSelf));
        Assert.True(GlobalAppVariables.s_InternetConnected);
        Assert.False(warning.modal.interactable);
        // The test's completion went on to the downloads and the home scene.
        Assert.True(Play.Until(() => Play.Find<HomeView>() != null));
    }

    [Fact]
    public void FirstStartDownloadsWithProgressAndASecondStartDownloadsNothing()
    {
        int requests = Play.Server.Requests.Count;
        Play.Start();
        // The loading icon's second child is the progress ring and its third is the percentage
        // label.
        Image ring = Play.Cover.loadingIcon.GetChild(1).GetComponent<Image>();
        try
        {
            // Stalling holds the downloads part-way so a partial fill can be seen; the finally
            // block clears the stall even when an assert fails, so the downloads can go on.
            Play.Server.Stall = true;
            Assert.True(Play.Until(() => ring.fillAmount > 0));
            // The label is the fill as a rounded percentage, e.g. a fill of 0.374 reads "37".
            Assert.Equal(Math.Round(ring.fillAmount * 100).ToString(), Play.Cover.loadingIcon.GetChild(2).GetComponent<Text>().text);
        }
        finally
        {
            Play.Server.Stall = false;
        }
        // The label changes to "STARTING" once the downloads are done.
        Assert.True(Play.Until(() => Play.CoverLabel == "STARTING"));
        Assert.True(Play.Until(() => Play.Find<HomeView>() != null));

        string[] thumbs = { "watcher1.png", "watcher2.png", "watcher3.png" };
        // The downloads can arrive in any order, so requests are sorted by length and then text;
        // the manifest path is the shortest and so comes first.
        Assert.Equal(new[] { "/videos/video_manifest_jul19.json" }.Concat(thumbs.Select(t => "/videos/watchers/thumbs/" + t)),
            Play.Server.Requests.Skip(requests).OrderBy(r => r.Length).ThenBy(r => r));
        foreach (string thumb in thumbs)
        {
            Assert.True(File.Exists(Play.DataFile(thumb)));
            Assert.True(URLVideoManager.instance.fileTracker.checkIfFileComplete(thumb));
        }
        // On a first start every watcher video is flagged as new.
        Assert.All(URLVideoManager.instance.watcherVideoData, video => Assert.True(video.isNew));

        requests = Play.Server.Requests.Count;
        // On the same device the stored thumbnails are reused, so only the manifest is fetched and
        // no video stays flagged as new.
        Play.StartToHome(newDevice: false);
        Assert.Equal(new[] { "/videos/video_manifest_jul19.json" }, Play.Server.Requests.Skip(requests));
        Assert.All(URLVideoManager.instance.watcherVideoData, video => Assert.False(video.isNew));
    }

    [Fact]
    public void ALoadedSceneWaitsBehindTheCoverAndTheHomeSceneHidesIt()
    {
        HomeView home = Play.StartToHome();
        CoverView cover = Play.Cover;

        // Asking for the home scene while on it shows the cover with its canvas still off to the
        // right.
        home.mediator.requestSceneLoad(GameConstants.SCENE_HOME_SCREEN);
        Assert.True(cover.gameObject.activeSelf);
        Assert.Equal("LOADING", Play.CoverLabel);
        Assert.True(cover.mainCanvas.localPosition.x > 0);
        // After one frame the old home view still exists, so the load has not started yet.
        Engine.Frame(Play.Step);
        Assert.True(home != null);

        // The scene loads once the cover has slid in, and the home scene then hides the cover.
        Assert.True(Play.Until(() => home == null));
        // The old scene is gone once the canvas sits at x 0, that is, once the cover has fully
        // slid in.
        Assert.Equal(0, cover.mainCanvas.localPosition.x);
        Assert.True(Play.Until(() => !cover.gameObject.activeSelf));
        Assert.True(Play.Find<HomeView>().isInFocus);
    }
}
