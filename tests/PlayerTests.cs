/*
 * Takes the program from Home into player selection, picks a player, and watches that player's
 * files come from the served sample into the data folder before the video scene loads. The
 * server's request log is counted before each choice, so the difference shows exactly which files
 * that choice fetched. The server's stall switch holds a download half done so its progress and
 * cancel can be checked. It is cleared in a finally block, so a failed check cannot leave later
 * tests hanging.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Choosing a player, downloading its video and loading the video scene.</summary>
public class PlayerTests : GameTest
{
    public static PlayerSelectionView OpenPlayerSelection()
    {
        HomeView home = Play.StartToHome();
        return Play.Open<PlayerSelectionView>("PlayerSelection", home.onPlayerPressed);
    }

    /// <summary>Chooses a player, presses 360 or VR and waits for the video scene.</summary>
    public static PanoVideoScene EnterVideoScene(PlayerSelectionView view, int player, bool vr)
    {
        // Players 1, 2 and 3 map to the top, middle and bottom buttons; any other number also
        // picks the bottom one.
        if (player == 1) view.onTopPlayerPressed();
        else if (player == 2) view.onMiddlePlayerPressed();
        else view.onBottomPlayerPressed();
        // The second display takes input only once the player's details are shown, so 360 or VR is
        // pressed after that.
        Assert.True(Play.Until(() => view.secondDisplayGroup.interactable));
        if (vr) view.onVRVideoPressed();
        else view.on360VideoPressed();
        Assert.True(Play.Until(() => Play.Find<PanoVideoScene>() != null));
        return Play.Find<PanoVideoScene>();
    }

    [Fact]
    public void ChoosingAPlayerDownloadsItsVideoAndAudioThenLoadsTheVideoScene()
    {
        PlayerSelectionView view = OpenPlayerSelection();
        view.onTopPlayerPressed();
        Assert.True(Play.Until(() => view.secondDisplayGroup.interactable));
        Assert.Equal("@PLAYER_ONE", view.secondDisplayGroup.transform.Find("PlayerName").GetComponent<Text>().text);
        Assert.NotNull(view.fullPlayerImage.GetComponentInChildren<Image>().sprite);
        Assert.True(view.fullPlayerImage.alpha > 0);

        // The shared server's log also holds the earlier start-up requests; counting now lets Skip
        // keep only the requests from this choice.
        int requests = Play.Server.Requests.Count;
        view.on360VideoPressed();
        Assert.True(Play.Until(() => view.waitingForDownload.alpha == 1));
        Assert.True(Play.Until(() => Play.Find<PanoVideoScene>() != null));
        // Sorting by length makes the check independent of which of the two files was requested
        // first.
        Assert.Equal(new[] { "/videos/players/player1.mp4", "/videos/players/player1_audio.tbe" },
            Play.Server.Requests.Skip(requests).OrderBy(r => r.Length));
        foreach (string file in new[] { "player1.mp4", "player1_audio.tbe" })
        {
            Assert.True(File.Exists(Play.DataFile(file)));
            Assert.True(URLVideoManager.instance.fileTracker.checkIfFileComplete(file));
        }
        Assert.False(GlobalAppVariables.s_IsVREnabled);

        // Back home on the player selection, the same player loads at once, with no download.
        Play.Find<PanoVideoScene>().exitScene();
        Assert.True(Play.Until(() => Play.Find<ViewManager>() != null));
        view = Play.View<PlayerSelectionView>("PlayerSelection");
        Assert.True(Play.Until(() => view.isInFocus));
        requests = Play.Server.Requests.Count;
        EnterVideoScene(view, 1, vr: false);
        // Both files are complete from the first visit, so the second entry adds no request.
        Assert.Equal(requests, Play.Server.Requests.Count);
    }

    [Fact]
    public void APlayerWithoutAnAudioTrackDownloadsItsVideoAlone()
    {
        PlayerSelectionView view = OpenPlayerSelection();
        int requests = Play.Server.Requests.Count;
        PanoVideoScene scene = EnterVideoScene(view, 2, vr: false);

        Assert.Equal(new[] { "/videos/players/player2.mp4" }, Play.Server.Requests.Skip(requests));
        // Player 2 has no audio file, and the scene turns its audio decoder off.
        Assert.False(scene.audioDecoder.gameObject.activeSelf);
    }

    [Fact]
    public void CancelStopsTheDownloadAndRemovesThePartialFiles()
    {
        PlayerSelectionView view = OpenPlayerSelection();
        view.onBottomPlayerPressed();
        Assert.True(Play.Until(() => view.secondDisplayGroup.interactable));

        try
        {
            // While stalled, each response stops after its headers and half its body, so the ring
            // shows progress that cannot complete.
            Play.Server.Stall = true;
            view.on360VideoPressed();
            Assert.True(Play.Until(() => view.downloadPercentRing.fillAmount > 0));
            // The label is the fill amount as a whole percent, so a fill of 0.5 shows "50".
            Assert.Equal(Math.Round(view.downloadPercentRing.fillAmount * 100).ToString(), view.downloadPercentLabel.text);
            view.onCancelDownload();
            Engine.Frame(Play.Step);
        }
        finally
        {
            // A cancelled download ends once its connection moves again.
            Play.Server.Stall = false;
        }
        Assert.True(Play.Until(() => !URLVideoManager.instance.isDownloading));

        Assert.True(Play.Until(() => view.secondDisplayGroup.interactable && view.waitingForDownload.alpha == 0));
        foreach (string file in new[] { "player3.mp4", "player3_audio.tbe" })
        {
            Assert.False(File.Exists(Play.DataFile(file)));
            Assert.False(URLVideoManager.instance.fileTracker.checkIfFileComplete(file));
        }
        // One more second of frames shows that no video scene loads after the cancel.
        Play.For(1);
        Assert.Null(Play.Find<PanoVideoScene>());

        // A held back key steps back to the overview once, and does not leave the view.
        Input.heldKeys.Add(KeyCode.Escape);
        Play.For(1);
        Input.heldKeys.Clear();
        Assert.True(view.isInFocus && view.secondDisplayGroup.alpha == 0);
    }
}
