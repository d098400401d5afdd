/*
 * Shared base for the app's mediators. init names the mediator, attaches its view, registers it
 * with the facade, makes sure the shared AppProxy exists, and then calls the _postInit hook. The
 * request methods only send notifications, and appInitialized reads and writes a flag on that
 * shared proxy.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;

public class BaseMediator : Mediator
{
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public BaseMediator() { }

    public void init(string name, object viewComponent)
    {
        // The name and view are set before registering so that the facade stores this mediator
        // under the given name.
        m_mediatorName = name;
        m_viewComponent = viewComponent;
        Facade.RegisterMediator(this);

        AppProxy proxy = getAppProxy();
        // The first mediator to run init creates and registers the proxy, and later ones find and
        // reuse it. appInitialized depends on this step having run.
        if (proxy == null)
        {
            proxy = new AppProxy(AppProxy.PROXY_NAME);
            Facade.RegisterProxy(proxy);
        }

        _postInit();
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    protected virtual void _postInit() {}
    
    protected AppProxy getAppProxy()
    {
        return (AppProxy)Facade.RetrieveProxy(AppProxy.PROXY_NAME);
    }

    public void requestVRStateUpdate()
    {
        SendNotification("vrStateUpdate");
    }

    public void requestPreviousView()
    {
        SendNotification("exitCurrentView");
    }

    public void requestView(string viewName)
    {
        SendNotification("switchView", viewName);
    }

    public void requestSceneLoad(string newScene)
    {
        SendNotification("loadSceneByName", newScene);
    }

    public bool appInitialized
    {
        get { return getAppProxy().appInitialized; }
        set { getAppProxy().appInitialized = value; }
    }

    public void requestWebTest()
    {
        SendNotification("webTestConnection");
    }
}
