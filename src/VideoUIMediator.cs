/*
 * Connects a VideoUI view component to PureMVC notifications. It registers interest in
 * "uiShowPause" alone and answers it by asking the view to present its pause UI. In the other
 * direction, calls to notifyVideoPaused and notifyVideoResumed go out as "videoPause" and
 * "videoResume". currentPlayer forwards to the URLVideoManager singleton.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class VideoUIMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public VideoUIMediator()
    { }

    private VideoUI videoUI
    {
        // A ViewComponent of another type throws InvalidCastException here. A null one passes
        // through as null and fails only when a member is called on it.
        get { return (VideoUI)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("uiShowPause");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "uiShowPause":
                videoUI.presentPauseUI();
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public int currentPlayer
    {
        // This is read through on every access, so it always reflects the manager's current value
        // and nothing is cached.
        get { return URLVideoManager.instance.currentPlayer; }
    }

    public void notifyVideoPaused()
    {
        SendNotification("videoPause");
    }

    public void notifyVideoResumed()
    {
        SendNotification("videoResume");
    }
}
