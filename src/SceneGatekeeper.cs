using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes behind the loading cover; kept across loads together with the cover and the
/// connection warning under it.
/// </summary>
public class SceneGatekeeper : BaseViewComponent
{
	private const string MEDIATOR_NAME = "SceneGatekeeperMediator";

	protected static SceneGatekeeper _instance;
	public CoverView coverView;

	protected string _sceneToLoad;

	private void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else if(_instance != this)
		{
			Destroy(this.gameObject);
		}
	}

	private void Start()
	{
		_mediator = _createMediator<SceneGatekeeperMediator>(MEDIATOR_NAME);
	}

	private void OnLevelWasLoaded(int level)
	{
		mediator.notifySceneHasLoaded(_sceneToLoad);
	}

	public void setSceneToLoad(string sceneName)
	{
		_sceneToLoad = sceneName;
		// The load itself waits for the cover's visible notice, which calls loadTargetScene.
		coverView.setupCoverViewFor(sceneName);
	}

	public void loadTargetScene()
	{
		// Before start-up completes the cover is already up; appInitComplete makes the load.
		if(mediator.appInitialized)
		{
			SceneManager.LoadScene(_sceneToLoad);
		}
	}

	public void appInitComplete()
	{
		mediator.appInitialized = true;

		if(string.IsNullOrEmpty(_sceneToLoad))
		{
			_sceneToLoad = GameConstants.SCENE_HOME_SCREEN;
		}
		loadTargetScene();
	}

	public SceneGatekeeperMediator mediator
	{
		get { return (SceneGatekeeperMediator)_mediator; }
	}
}
