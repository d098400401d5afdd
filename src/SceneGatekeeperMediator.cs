/*
 * Loads scenes in two steps for the SceneGatekeeper. "loadSceneByName" only records which scene to
 * load, and the load itself happens when "uiCoverVisible" arrives with true, so the scene change
 * waits for the cover. "webInitDownloadComp" tells the gatekeeper that initialization is done, and
 * notifySceneHasLoaded sends out the loaded scene's name.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneGatekeeperMediator : BaseMediator
{
	/* PROTECTED METHODS =================================>> */

	/* PUBLIC/GLOBAL METHODS =================================>> */
	
    public SceneGatekeeperMediator()
    { }

    private SceneGatekeeper sceneGatekeeper
    {
        get { return (SceneGatekeeper)ViewComponent; }
    }

    public override IList<string> ListNotificationInterests()
    {
        List<string> notes = new List<string>();

        notes.Add("loadSceneByName");
        notes.Add("uiCoverVisible");
        notes.Add("webInitDownloadComp");

        return notes;
    }

    public override void HandleNotification(INotification pNotification)
    {
        switch (pNotification.Name)
        {
            case "loadSceneByName":
                // A body that is not a string becomes null and is skipped.
                string sceneName = pNotification.Body as string;
                if (sceneName != null)
                {
                    sceneGatekeeper.setSceneToLoad(sceneName);
                }
                break;
            case "uiCoverVisible":
                // The body is unboxed directly, so the sender must attach a bool. A false value
                // does nothing.
                bool isVisible = (bool)pNotification.Body;
                if (isVisible)
                {
                    sceneGatekeeper.loadTargetScene();
                }
                break;
            case "webInitDownloadComp":
                sceneGatekeeper.appInitComplete();
                break;
            default:
                break;
        }
    }
    
	/* TASK-SPECIFIC METHODS =================================>> */

    public void notifySceneHasLoaded(string sceneName)
    {
        SendNotification("sceneLoaded", sceneName);
    }
}
