/*
 * Links SceneMoviePlayer to the notification system. Six video commands are forwarded to the
 * player's methods, and two calls let the player announce that its video is ready or has started.
 * The player is read from ViewComponent on every use.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class SceneMovieMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public SceneMovieMediator()
    { }

    /// <summary>
    /// The cast fails if any other component is set as the view component.
    /// </summary>
    private SceneMoviePlayer sceneMoviePlayer
    {
        get { return (SceneMoviePlayer)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("videoLoad");
        notes.Add("videoStart");
        notes.Add("videoPlay");
        notes.Add("videoPause");
        notes.Add("videoStop");
        notes.Add("videoRewind");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        // If the view component has gone, every note is ignored.
        if (sceneMoviePlayer == null)
            return;
        switch (pNotification.Name)
        {
            case "videoLoad":
                sceneMoviePlayer.openVideo((string)pNotification.Body);
                break;
            case "videoStart":
                sceneMoviePlayer.startVideo();
                break;
            case "videoPlay":
                sceneMoviePlayer.playVideo();
                break;
            case "videoPause":
                sceneMoviePlayer.pauseVideo();
                break;
            case "videoStop":
                sceneMoviePlayer.stopVideo();
                break;
            case "videoRewind":
                // The cover asks for a rewind without a flag; the video player sends one.
                bool andPause = false;
                // The body is read as a bool only when present, so a rewind without a body rewinds
                // without pausing.
                if (pNotification.Body != null)
                {
                    andPause = (bool)pNotification.Body;
                }
                sceneMoviePlayer.rewindVideo(andPause);
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public void notifyVideoReady()
    {
        // The note carries no body.
        SendNotification("videoIsReady");
    }

    public void notifyVideoHasStarted()
    {
        SendNotification("videoHasStarted");
    }
}
