using PureMVC.Interfaces;
using PureMVC.Patterns;

/// <summary>
/// App-wide state shared by the mediators: start-up, the view the menus reopen on, and the player
/// video chosen for the video scene.
/// </summary>
public class AppProxy : Proxy
{
    public const string PROXY_NAME = "AppProxy";

    protected bool _appInitialized;
    protected bool _playerVideoReady;
    protected string _targetView = string.Empty;
    protected string _targetVideo = string.Empty;
    protected string _targetAudio = string.Empty;

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public AppProxy(string proxyName) : base(proxyName)
    { }

    public bool appInitialized
    {
        get { return _appInitialized; }
        set { _appInitialized = value; }
    }

    public bool playerVideoReady
    {
        get { return _playerVideoReady; }
        set { _playerVideoReady = value; }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public void setTargetView(string viewName)
    {
        _targetView = viewName;
    }

    public string getTargetView()
    {
        return _targetView;
    }

    public void setTargetVideo(string fileName)
    {
        _targetVideo = fileName;
    }

    public string getTargetVideo()
    {
        return _targetVideo;
    }

    public void setTargetAudio(string fileName)
    {
        _targetAudio = fileName;
    }

    public string getTargetAudio()
    {
        return _targetAudio;
    }
}
