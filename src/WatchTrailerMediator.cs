/*
 * Turns a mute toggle from the WatchTrailer view into an "audioBGMuted" notification whose body is
 * the boxed bool, which ViewManagerMediator unboxes to fade background audio and video out or in.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

public class WatchTrailerMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public WatchTrailerMediator() { }

    private WatchTrailer watchTrailer
    {
        get { return (WatchTrailer)ViewComponent; }
    }

    /* TASK-SPECIFIC METHODS =================================>> */
    public void notifyBGAudioMuted(bool isMuted)
    {
        SendNotification("audioBGMuted", isMuted);
    }
}
