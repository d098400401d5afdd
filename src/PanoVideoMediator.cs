/*
 * Drives the panoramic video scene from notifications. Rewind, pause and resume map to the
 * PanoVideoScene's playback methods, and "uiCoverVisible" starts its timer. In the other
 * direction, it announces that the video is ready and asks for the pause or end-of-video UI. It
 * reads the target video and audio names from the shared AppProxy and writes the target view to
 * it.
 */
using DG.Tweening;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class PanoVideoMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public PanoVideoMediator()
    { }

    private PanoVideoScene panoVideoScene
    {
        get { return (PanoVideoScene)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("videoRewind");
        notes.Add("videoPause");
        notes.Add("videoResume");

        //Call from CoverUI
        notes.Add("uiCoverVisible");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        // Returns early when no view component is attached, so notifications that arrive without a
        // scene are dropped.
        if (panoVideoScene == null)
            return;
        switch (pNotification.Name)
        {
            case "videoRewind":
                panoVideoScene.restartVideo();
                break;
            case "videoPause":
                panoVideoScene.pauseVideo();
                break;
            case "videoResume":
                panoVideoScene.resumeVideo();
                break;
            case "uiCoverVisible":
                // Starts the timer whatever the bool body says, unlike SceneGatekeeperMediator,
                // which checks the value.
                panoVideoScene.startTimer();
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public void setTargetView(string viewName)
    {
        getAppProxy().setTargetView(viewName);
    }

    public void notifyVideoIsReady()
    {
        SendNotification("videoIsReady");
    }

    public void requestPauseUI()
    {
        SendNotification("uiShowPause");
    }

    public void requestVideoEndUI()
    {
        SendNotification("uiShowVideoEnd");
    }

    public string getVideoFileName()
    {
        return getAppProxy().getTargetVideo();
    }

    public string getAudioFileName()
    {
        return getAppProxy().getTargetAudio();
    }
}
