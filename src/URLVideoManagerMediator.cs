/*
 * Connects URLVideoManager to the notifications. Player selection, the web test result and
 * download cancellation are forwarded to the manager's methods. The manager's readiness flag and
 * its chosen video and audio names are written into AppProxy through getAppProxy. Download counts,
 * progress and the start-up completion are sent back out as notes, and a connection test can be
 * requested the same way.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class URLVideoManagerMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public URLVideoManagerMediator()
    { }

    private URLVideoManager urlVideoManager
    {
        get { return (URLVideoManager)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("player1Selected");
        notes.Add("player2Selected");
        notes.Add("player3Selected");
        notes.Add("webTestComplete");
        notes.Add("webCancelDownload");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        // Any name outside the five listed interests falls to default and does nothing.
        switch (pNotification.Name)
        {
            case "player1Selected":
                urlVideoManager.onPlayer1Selected();
                break;
            case "player2Selected":
                urlVideoManager.onPlayer2Selected();
                break;
            case "player3Selected":
                urlVideoManager.onPlayer3Selected();
                break;
            case "webTestComplete":
                urlVideoManager.webTestComplete();
                break;
            case "webCancelDownload":
                urlVideoManager.cancelDownloads();
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public void setVideoIsReady(bool isReady)
    {
        // This flag lives in AppProxy, so other mediators can read it after the manager sets it.
        getAppProxy().playerVideoReady = isReady;
    }

    public void setTargetVideo(string fileName)
    {
        getAppProxy().setTargetVideo(fileName);
    }

    public void setTargetAudio(string fileName)
    {
        getAppProxy().setTargetAudio(fileName);
    }

    public void notifyDownloadsOngoing(int count)
    {
        // The number of ongoing downloads travels as the note body.
        SendNotification("webDownloadsOngoing", count);
    }

    public void notifyDownloadProgress(int percent)
    {
        // The body is a percent, even though the note is named webDownloadsRemaining.
        SendNotification("webDownloadsRemaining", percent);
    }

    public void requestInternetTest()
    {
        SendNotification("webTestConnection");
    }

    public void notifyInitialDownloadsComplete()
    {
        SendNotification("webInitDownloadComp");
    }
}
