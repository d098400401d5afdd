/*
 * Relays network and download progress notifications to a WatcherSelectionView. "webTestComplete"
 * makes the view attempt to stream the selected item. "webDownloadsOngoing" carries a
 * remaining-download count that is reduced to a yes-or-no "still waiting" flag. The mediator
 * itself sends nothing.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class WatcherSelectionMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public WatcherSelectionMediator()
    { }

    private WatcherSelectionView watcherSelectionView
    {
        get { return (WatcherSelectionView)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("webTestComplete");
        notes.Add("webDownloadsOngoing");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "webTestComplete":
                watcherSelectionView.attemptToStreamSelected();
                break;
            case "webDownloadsOngoing":
                // The body must be a boxed int; null or another type throws on unboxing.
                int remaining = (int)pNotification.Body;
                // Only a positive count means there are downloads to wait for. For example, 3
                // gives true, while 0 or a negative count gives false.
                watcherSelectionView.checkWaitingForDownloads(remaining > 0);
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */
}
