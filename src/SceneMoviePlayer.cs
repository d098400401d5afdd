/*
 * Wraps a MediaPlayer for in-scene video and links it to a SceneMovieMediator. Player events
 * become mediator notifications, and the play, pause, stop and rewind methods act only after
 * openVideo has loaded a file. The first instance to wake is kept in a static field so that
 * GetMediaPlayer can reach its player.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using PureMVC.Patterns;
using PureMVC.Interfaces;

public class SceneMoviePlayer : BaseViewComponent
{
    private const string MEDIATOR_NAME = "SceneMovieMediator";

    public static SceneMoviePlayer instance;
    public MediaPlayer mediaPlayer;
    protected bool _videoHasBeenSetup;
    public SceneMovieMediator mediator
    {
        get { return (SceneMovieMediator)_mediator; }
    }

    /* INITIALIZATION METHODS =================================>> */

    private void Awake()
    {
        // Later instances leave the static reference pointing at the first one.
        if(instance == null)
        {
            instance = this;
        }
    }

    private void Start()
    {
        _mediator = _createMediator<SceneMovieMediator>(MEDIATOR_NAME);
        mediaPlayer.Events.AddListener(mediaPlayerEvent);
        // Cleared here so that the control methods do nothing until openVideo sets the flag.
        _videoHasBeenSetup = false;
    }

    public void mediaPlayerEvent(MediaPlayer pPlayer, MediaPlayerEvent.EventType pEventType)
    {
        switch (pEventType)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:
                mediator.notifyVideoReady();
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                
                break;
            case MediaPlayerEvent.EventType.FirstFrameReady:
                // Playback starts on the first decoded frame, but only if a file was opened
                // through openVideo.
                startVideo();
                break;
            case MediaPlayerEvent.EventType.Started:
                mediator.notifyVideoHasStarted();
                break;
        }
    }

    public void startVideo()
    {
        if (_videoHasBeenSetup)
        {
            mediaPlayer.Play();
        }
    }

    public void pauseVideo()
    {
        if(_videoHasBeenSetup)
        {
            mediaPlayer.Pause();
        }
    }

    public void playVideo()
    {
        if(_videoHasBeenSetup)
        {
            mediaPlayer.Play();
        }
    }

    public void stopVideo()
    {
        if(_videoHasBeenSetup)
        {
            mediaPlayer.Stop();
        }
    }

    public void rewindVideo(bool andPause)
    {
        if(_videoHasBeenSetup)
        {
            mediaPlayer.Rewind(andPause);
        }
    }

    public void openVideo(string fileName)
    {
        mediaPlayer.OpenVideoFromFile(mediaPlayer.m_VideoLocation, fileName);
        // Set regardless of what the open call returns, which enables the other control methods.
        _videoHasBeenSetup = true;
    }

    public static MediaPlayer GetMediaPlayer()
    {
        // Throws if no instance has woken yet, because instance would still be null.
        return instance.mediaPlayer;
    }
}
