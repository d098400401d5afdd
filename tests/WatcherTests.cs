/*
 * Each test opens the watcher grid from the home view and checks its buttons, thumbnails and
 * stream sources, the GUI movie player's play, pause and close, a manifest edited to list no
 * watcher videos, and a tap made while offline.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

/// <summary>The grid of watcher videos and the watcher-video player.</summary>
public class WatcherTests : GameTest
{
    [Fact]
    public void TheGridShowsTheVideosAndATapStreamsOneThatPausesAndStops()
    {
        HomeView home = Play.StartToHome();
        WatcherSelectionView view = Play.Open<WatcherSelectionView>("WatcherSelection", home.onWatcherPressed);
        WatcherSelectorButton[] buttons = view.GetComponentsInChildren<WatcherSelectorButton>();
        // The served manifest gives ten buttons.
        Assert.Equal(10, buttons.Length);
        foreach (WatcherSelectorButton button in buttons)
        {
            Assert.True(button.rootTrans.GetChild(1).gameObject.activeSelf);
            // Every button shows a downloaded thumbnail in its second child, 8 px wide, and has
            // its third child active.
            Assert.Equal(8, button.rootTrans.GetChild(1).GetComponent<UnityEngine.UI.Image>().sprite.texture.width);
            Assert.True(button.rootTrans.GetChild(2).gameObject.activeSelf);
        }
        // The fifth button streams from the server rather than playing a cached file.
        Assert.Equal("http://downloads.example/videos/watchers/watcher2.mp4", buttons[4].streamSource);

        GUIVideoPlayer player = Play.Find<ViewManager>().moviePlayer;
        MediaPlayer media = SceneMoviePlayer.GetMediaPlayer();
        buttons[4].onPlayPressed();
        // The player counts as open once it has scaled to full size and the media is playing.
        Assert.True(Play.Until(() => player.transform.localScale.x == 1 && media.IsPlaying));
        Assert.Equal("http://downloads.example/videos/watchers/watcher2.mp4", media.m_VideoPath);
        Play.For(1);
        // After a second of play the progress bar has grown.
        Assert.True(player.progressBar.localScale.x > 0);

        // Each toggle flips between paused and playing.
        player.togglePlayState();
        Play.For(0.5f);
        Assert.False(media.IsPlaying);
        player.togglePlayState();
        Play.For(0.5f);
        Assert.True(media.IsPlaying);

        // Escape is held for a single frame and then released, and that closes the player, stops
        // the media and gives focus back to the grid.
        Input.heldKeys.Add(KeyCode.Escape);
        Engine.Frame(Play.Step);
        Input.heldKeys.Clear();
        Assert.True(Play.Until(() => player.transform.localScale.x == 0));
        Assert.False(media.IsPlaying);
        Assert.True(view.isInFocus);
    }

    [Fact]
    public void AManifestWithoutWatcherVideosGivesAnEmptyGrid()
    {
        using VideoServer server = Play.ServeCopy(out string root);
        // ServeCopy serves a copied file tree at root, so the manifest is edited on that copy; the
        // using declaration disposes the server at the end of the test.
        string manifest = Path.Combine(root, "videos", "video_manifest_jul19.json");
        // Singleline lets the pattern span lines, and the whole watcher array becomes empty.
        File.WriteAllText(manifest, Regex.Replace(File.ReadAllText(manifest), @"""watcherVideos"": \[.*\]", @"""watcherVideos"": []", RegexOptions.Singleline));
        HomeView home = Play.StartToHome(server: server);

        WatcherSelectionView view = Play.Open<WatcherSelectionView>("WatcherSelection", home.onWatcherPressed);
        Assert.Empty(view.GetComponentsInChildren<WatcherSelectorButton>());
    }

    [Fact]
    public void WithoutAConnectionATapStreamsNothing()
    {
        HomeView home = Play.StartToHome();
        WatcherSelectionView view = Play.Open<WatcherSelectionView>("WatcherSelection", home.onWatcherPressed);
        // The connection drops after the grid has opened, so the tap leaves the player closed and
        // the media stopped.
        Application.internetReachability = NetworkReachability.NotReachable;
        view.GetComponentsInChildren<WatcherSelectorButton>()[0].onPlayPressed();
        Play.For(2);
        Assert.Equal(0, Play.Find<ViewManager>().moviePlayer.transform.localScale.x);
        Assert.False(SceneMoviePlayer.GetMediaPlayer().IsPlaying);
    }
}
