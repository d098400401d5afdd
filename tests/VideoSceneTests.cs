/*
 * Each test enters the video scene through the PlayerTests helpers, in 360 or VR mode, and checks
 * the media player, the separate spatial audio decoder, the dare popup with its countdown, the
 * pause UI and gaze input. The video helper takes the MediaPlayer from the world sphere's second
 * child. enterVR waits for the cover's tap-to-start panel and stands in for a tap with one frame
 * of mouse-down, because in VR the cover stays up until tapped.
 */
using System;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using TBE;
using TBE.PInvokes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>360 and VR playback, the dare, the pause UI and gaze select.</summary>
public class VideoSceneTests : GameTest
{
    static MediaPlayer video(PanoVideoScene scene)
    {
        return scene.worldSphere.GetChild(1).GetComponent<MediaPlayer>();
    }

    /// <summary>Enters the VR video scene and taps "tap to start" once the video is ready.</summary>
    static PanoVideoScene enterVR(int player)
    {
        PanoVideoScene scene = PlayerTests.EnterVideoScene(PlayerTests.OpenPlayerSelection(), player, vr: true);
        // The panel counts as in place at y 0, and the extra second shows that the cover does not
        // hide by itself.
        Assert.True(Play.Until(() => Play.Cover.tapStart.localPosition.y == 0));
        Play.For(1);
        Assert.True(Play.Cover.gameObject.activeSelf);
        // One frame of mouse-down stands in for the tap.
        Input.mouseButtonDown = true;
        Engine.Frame(Play.Step);
        Assert.True(Play.Until(() => !Play.Cover.gameObject.activeSelf));
        return scene;
    }

    [Fact]
    public void Video360PlaysWithItsAudioTrackAndThePauseUIPausesResumesRestartsAndExits()
    {
        PanoVideoScene scene = PlayerTests.EnterVideoScene(PlayerTests.OpenPlayerSelection(), 1, vr: false);
        MediaPlayer player = video(scene);
        Assert.True(Play.Until(() => !Play.Cover.gameObject.activeSelf));
        // The 360 video plays the cached file under URLVideoManager.cachePath, while its sound
        // comes from a separate audio asset loaded by the decoder.
        Assert.Equal(URLVideoManager.cachePath + "player1.mp4", player.m_VideoPath);
        Assert.Equal("player1_audio.tbe", scene.audioDecoder.streamingAsset);
        VideoUI ui = Play.Find<VideoUI>();
        Assert.True(Play.Until(() => ui.dareTransform.Find("Timer").GetComponent<Text>().text == "0:59"));
        // The video waits for the dare to be accepted before it plays.
        Assert.False(player.IsPlaying);

        ui.onDareAccepted();
        // Once the dare is accepted the video and the decoder both play, and the video's own sound
        // is muted.
        Assert.True(Play.Until(() => player.IsPlaying && scene.audioDecoder.playState == PlayState.Playing && player.IsMuted));
        ui.presentPauseUI();
        // The pause UI pauses both the video and the decoder, and slides the hidden UI to y 0.
        Assert.True(Play.Until(() => !player.IsPlaying && scene.audioDecoder.playState == PlayState.Paused && ui.hiddenUITransform.localPosition.y == 0));
        ui.hideUIAndResume();
        // Resuming slides the hidden UI back below the view.
        Assert.True(Play.Until(() => player.IsPlaying && ui.hiddenUITransform.localPosition.y < 0));
        Play.For(1);
        // After a second of play, restarting puts the time back under 100 ms.
        scene.restartVideo();
        Assert.True(player.Control.GetCurrentTimeMs() < 100);

        // The end of the video brings the pause UI up, which pauses.
        Assert.True(Play.Until(() => ui.hiddenUITransform.localPosition.y == 0 && !player.IsPlaying));

        // Exiting must release the spatial audio engine exactly once, so the destroy count goes up
        // by one.
        int destroyed = PInvAudioEngine.destroyCount;
        scene.exitScene();
        Assert.True(Play.Until(() => Play.Find<ViewManager>() != null));
        Assert.Equal(destroyed + 1, PInvAudioEngine.destroyCount);
        Assert.True(Play.Until(() => Play.View<PlayerSelectionView>("PlayerSelection").isInFocus));
    }

    [Fact]
    public void TheDareReadsTenAtTenSecondsAndTimingOutReturnsToThePlayerSelection()
    {
        PanoVideoScene scene = PlayerTests.EnterVideoScene(PlayerTests.OpenPlayerSelection(), 2, vr: false);
        Text timer = Play.Find<VideoUI>().dareTransform.Find("Timer").GetComponent<Text>();
        // No game time passes until the timer starts, so it starts from exactly 59.9 s.
        Assert.True(Play.Until(() => timer.text == "0:59", step: 0));

        // 59.9 s less 49.9 s leaves 10.0 s, which reads "0:10"; another 10 s uses the timer up.
        Engine.Frame(49.9f);
        Assert.Equal("0:10", timer.text);
        Engine.Frame(10);
        // A timed-out dare leaves the video scene and goes back to the player selection.
        Assert.True(Play.Until(() => Play.Find<ViewManager>() != null));
        Assert.True(Play.Until(() => Play.View<PlayerSelectionView>("PlayerSelection").isInFocus));
    }

    [Fact]
    public void VRModeSetsTheRigAndGazeInputAndATapPausesThePlayingVideo()
    {
        PanoVideoScene scene = enterVR(3);
        MediaPlayer player = video(scene);
        // VR mode turns on the Cardboard rig on the scene's second child and shows the gaze
        // reticle.
        Assert.True(scene.transform.GetChild(1).GetComponent<Cardboard>().VRModeEnabled);
        Assert.True(scene.cardboardReticle.gameObject.activeSelf);
        EventSystem events = Play.Find<EventSystem>();
        // The gaze module takes over from the pointer module for UI events.
        Assert.True(events.GetComponent<GazeInputModule>().enabled);
        Assert.False(events.GetComponent<PointerInputModule>().enabled);

        VideoUI ui = Play.Find<VideoUI>();
        // In VR the UI hangs from the world sphere and its texts are TextMeshes, with the timer
        // under the popup's rear part.
        Assert.Same(scene.worldSphere, ui.transform.parent);
        Assert.Equal("\"SKATEBOARD BEHIND A COP CAR\"", ui.dareTransform.Find("DareDescription").GetComponent<TextMesh>().text);
        Assert.Equal("0:59", ui.dareTransform.Find("DarePopupRear/Timer").GetComponent<TextMesh>().text);

        // VR has no other input: gazing at the accept button accepts the dare.
        ui.dareTransform.Find("AcceptButton").GetComponent<VRInteractableScript>().focusedOnObject();
        Assert.True(Play.Until(() => player.IsPlaying && scene.audioDecoder.playState == PlayState.Playing));
        // While the video plays the reticle may hide; a tap that pauses the video takes this back.
        Assert.True(scene.cardboardReticle.cursorInvisibleAllowed);

        Input.mouseButtonDown = true;
        Engine.Frame(Play.Step);
        Assert.True(Play.Until(() => !player.IsPlaying && ui.hiddenUITransform.localPosition.y == 0));
        Assert.False(scene.cardboardReticle.cursorInvisibleAllowed);
    }

    [Fact]
    public void GazeHighlightsSelectsAfterOneAndAHalfSecondsAndLookingAwayResets()
    {
        PanoVideoScene scene = enterVR(2);
        VideoUI ui = Play.Find<VideoUI>();
        Transform accept = ui.dareTransform.Find("AcceptButton");
        EventTrigger trigger = accept.GetComponent<EventTrigger>();
        // Invokes the trigger's callback for the given event directly, with no event data, in
        // place of the gaze module.
        Action<EventTriggerType> gaze = type => trigger.triggers.First(e => e.eventID == type).callback.Invoke(null);

        // A spherical object sits 3 units out, facing the camera at the centre.
        Assert.True(Math.Abs(accept.position.magnitude - 3) < 0.001f);
        // The button's forward axis points along its position from the centre, to within 0.001.
        Vector3 facing = accept.rotation * new Vector3(0, 0, 1);
        Assert.True((facing - accept.position.normalized).magnitude < 0.001f);

        gaze(EventTriggerType.PointerEnter);
        // Entering tints the button with its highlight colour.
        Assert.Equal(accept.GetComponent<VRInteractableScript>().highlitColor, accept.GetComponent<SpriteRenderer>().color);
        Play.For(1);
        // Leaving after 1 s turns the button white and resets the dwell time.
        gaze(EventTriggerType.PointerExit);
        Assert.Equal(Color.white, accept.GetComponent<SpriteRenderer>().color);
        // Gazing 1 s after entering again is still short of 1.5 s, so the dare stays up and the
        // video has not started.
        gaze(EventTriggerType.PointerEnter);
        Play.For(1);
        Assert.True(ui.dareTransform.gameObject.activeSelf);
        Assert.False(video(scene).IsPlaying);

        // Another 0.6 s makes 1.6 s, past the 1.5 s threshold, so the dare is accepted and the
        // video starts.
        Play.For(0.6f);
        Assert.True(Play.Until(() => video(scene).IsPlaying));
    }
}
