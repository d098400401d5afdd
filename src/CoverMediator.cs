/*
 * Connects the cover screen to the notification bus. Download and video-ready notifications update
 * the CoverView's loading text, progress and tap-to-start prompt. The cover's own controls and its
 * visibility are sent out as video-control and "uiCoverVisible" notifications.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class CoverMediator : BaseMediator
{
	/* PROTECTED METHODS =================================>> */

	/* PUBLIC/GLOBAL METHODS =================================>> */
	
    public CoverMediator()
    {

    }

    private CoverView coverView
    {
        get { return (CoverView)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("videoIsReady");
        // This name is listed, but HandleNotification has no case for it, so it falls to default
        // and does nothing.
        notes.Add("sceneLoaded");
        notes.Add("webInitDownloadComp");
        notes.Add("webDownloadsRemaining");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "webInitDownloadComp":
                coverView.changeLoadingToStarting();
                break;
            case "webDownloadsRemaining":
                // The body is unboxed straight to int, so the sender must attach an int count. Any
                // other body type throws.
                coverView.updateLoadingProgress((int)pNotification.Body);
                break;
            case "videoIsReady":
                coverView.showTapToStartMessage();
                break;
            default:
                break;
        }
    }

    public void notifyPauseVideo()
    {
        SendNotification("videoPause");
    }

    public void notifyStartVideo()
    {
        SendNotification("videoResume");
    }

    public void notifyRestartVideo()
    {
        SendNotification("videoRewind");
    }

    public void notifyCoverVisible(bool isVisible)
    {
        // The flag travels as the body. SceneGatekeeperMediator loads its target scene only when
        // the flag is true.
        SendNotification("uiCoverVisible", isVisible);
    }

    /* TASK-SPECIFIC METHODS =================================>> */

}
