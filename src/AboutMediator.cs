/*
 * Lets the About view ask for video playback to stop by sending a "videoStop" notification, and
 * reads its view component back as an AboutView.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

public class AboutMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public AboutMediator() { }

    private AboutView aboutView
    {
        get { return (AboutView)ViewComponent; }
    }

    /* TASK-SPECIFIC METHODS =================================>> */
    public void requestVideoStop()
    {
        SendNotification("videoStop");
    }
}
