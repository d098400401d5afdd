/*
 * Gives the home view a mediator with an empty interest list, so its HandleNotification switch
 * only ever reaches default. The view can still use the inherited request methods.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;

public class HomeMediator : BaseMediator
{	
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */
	
    public HomeMediator()
    { }

    private HomeView homeView
    {
        get { return (HomeView)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        // To react to a notification, add its name here and add a matching case below.
        List<string> notes = new List<string>();
        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            
            default:
                break;
        }
    }

	/* TASK-SPECIFIC METHODS =================================>> */
}
