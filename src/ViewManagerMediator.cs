/*
 * Lets PureMVC notifications drive a ViewManager view component. "switchView" carries a view name,
 * "exitCurrentView" returns to the previous view, and "audioBGMuted" carries a bool that toggles
 * background audio and video together. getTargetViewName reads the target view from the
 * application proxy that the base mediator supplies.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class ViewManagerMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public ViewManagerMediator()
    { }

    private ViewManager viewManager
    {
        get { return (ViewManager)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("switchView");
        notes.Add("exitCurrentView");
        notes.Add("audioBGMuted");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "switchView":
                // The body is cast to string, so a null body reaches switchToView as null, and a
                // body of any other type throws.
                viewManager.switchToView((string)pNotification.Body);
                break;
            case "exitCurrentView":
                viewManager.returnToPrevious();
                break;
            case "audioBGMuted":
                // Unboxing needs a boxed bool; a null or differently typed body throws before
                // either branch runs.
                bool isMuted = (bool)pNotification.Body;
                // Audio and video move as a pair. Muted means the audio fades out and then the
                // video stops, and unmuted means the audio fades in and then the video starts.
                if (isMuted)
                {
                    viewManager.fadeOutAudio();
                    viewManager.stopBackgroundVideo();
                }
                else
                {
                    viewManager.fadeInAudio();
                    viewManager.startBackgroundVideo();
                }
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public string getTargetViewName()
    {
        // The proxy is consulted on each call, so the result reflects its state at that moment.
        return getAppProxy().getTargetView();
    }
}
