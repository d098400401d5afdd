/*
 * Runs the internet check for the warning view. A "webTestConnection" notification, which
 * BaseMediator.requestWebTest sends, makes the view test the connection, and the view reports back
 * through notifyWebTestComplete and notifyWebConnectionState.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class InternetWarningMediator : BaseMediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */
	
    public InternetWarningMediator()
    { }

    private InternetWarning internetWarning
    {
        get { return (InternetWarning)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("webTestConnection");
        
        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "webTestConnection":
                internetWarning.testInternet();
                break;
            default:
                break;
        }
    }

    public void notifyWebTestComplete()
    {
        // PlayerSelectionMediator listens for this name and calls onWebTestComplete on its view.
        SendNotification("webTestComplete");
    }

    public void notifyWebConnectionState(bool isConnected)
    {
        // The connection result is carried as a boxed bool body.
        SendNotification("webConnectionState", isConnected);
    }
}
