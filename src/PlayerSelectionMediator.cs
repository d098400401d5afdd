/*
 * Connects the player-selection view to downloads and the shared AppProxy. It passes web-test
 * completion to the view and tells the view downloads are done when the remaining count reaches
 * zero. It also announces which of three players was picked, and it reads and writes the target
 * video name and a video-ready flag on the proxy.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class PlayerSelectionMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */
	
    public PlayerSelectionMediator()
    { }

    private PlayerSelectionView playerSelectionView
    {
        get { return (PlayerSelectionView)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("webTestComplete");
        notes.Add("webDownloadsOngoing");
        // This name is listed, but no case handles it, so it is ignored here.
        notes.Add("webDownloadsRemaining");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "webTestComplete":
                playerSelectionView.onWebTestComplete();
                break;
            case "webDownloadsOngoing":
                // The body must be a boxed int. A count of 2 does nothing, while 0 means no
                // downloads remain and calls onDownloadsComplete.
                int remaining = (int)pNotification.Body;
                if (remaining == 0)
                {
                    playerSelectionView.onDownloadsComplete();
                }
                break;
            default:
                break;
        }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public void requestCancelDownload()
    {
        SendNotification("webCancelDownload");
    }

	public void notifyPlayer1Selected() {
		SendNotification ("player1Selected");
	}

	public void notifyPlayer2Selected() {
		SendNotification ("player2Selected");
	}

	public void notifyPlayer3Selected() {
		SendNotification ("player3Selected");
	}

	public void setTargetVideoName(string newName) {
		getAppProxy().setTargetVideo(newName);
	}

	public bool isCurrentPlayerVideoReady() {
		return getAppProxy().playerVideoReady;
	}

	public void setCurrentVideoReady() {
		// This class only ever sets the flag to true and never clears it.
		getAppProxy().playerVideoReady = true;
	}
}
