/*
 * Relays between the GUI video player and the notification bus. "videoIsReady" and
 * "videoHasStarted" are forwarded to the GUIVideoPlayer, and the player's playback requests go out
 * as video notifications.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class GUIVideoMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public GUIVideoMediator()
    { }

    private GUIVideoPlayer guiVideoPlayer
    {
        get { return (GUIVideoPlayer)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        // This is registered as an interest, but HandleNotification has no case for it, so it is
        // ignored here.
        notes.Add("loadSceneByName");

        notes.Add("videoIsReady");
        notes.Add("videoHasStarted");
        
        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "videoIsReady":
                guiVideoPlayer.onVideoReady();
                break;
            case "videoHasStarted":
                guiVideoPlayer.onVideoStarted();
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public void requestVideoStart()
    {
        SendNotification("videoStart");
    }

    public void requestVideoPause()
    {
        SendNotification("videoPause");
    }

    public void requestVideoRewind(bool andPause)
    {
        // andPause is sent as the body. PanoVideoMediator reacts to this name by calling
        // restartVideo and does not read the body.
        SendNotification("videoRewind", andPause);
    }

    public void requestVideoStop()
    {
        SendNotification("videoStop");
    }

    public void requestVideoResume()
    {
        SendNotification("videoPlay");
    }

    public void requestVideoLoad(string fileName)
    {
        // The file name is carried as the notification body.
        SendNotification("videoLoad", fileName);
    }
}
