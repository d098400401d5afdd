/*
 * Owns the app's UI views and their background music. It collects every BaseView under its first
 * child and shows the view its mediator names at start. Switching views tweens the old view out
 * and the new one in while cross-fading between three looping AudioSources. A _switchingViews flag
 * blocks new switches until the incoming tween completes, and a background MediaPlayer can be
 * paused and resumed.
 */
using PureMVC.Interfaces;
using PureMVC.Patterns;
using DG.Tweening;
using UnityEngine;

public class ViewManager : BaseViewComponent
{
    private const string MEDIATOR_NAME = "ViewManagerMediator";
    private const float _defaultAudioLevel = 0.35f;
    private const float _defaultFadeTime = 0.75f;

    public BaseView[] views;
    public AudioSource mainLoop;
    public AudioSource playerLoop;
    public AudioSource watcherLoop;
    public GUIVideoPlayer moviePlayer;

    public RenderHeads.Media.AVProVideo.MediaPlayer backgroundMediaPlayer;
    private BaseView _currentView;
    private RectTransform _viewContainer;
    private AudioSource _currentAudio;
    private int _lastSceneIndex;
    private bool _switchingViews;

    /* INITIALIZATION METHODS =================================>> */

    private void Awake()
    {
        // Expects the first child to be the RectTransform that holds every view.
        _viewContainer = transform.GetChild(0) as RectTransform;
        views = _viewContainer.GetComponentsInChildren<BaseView>();
        _currentAudio = mainLoop;

        AudioListener.volume = 1;
    }

    private void Start()
    {
        _switchingViews = false;
        _mediator = _createMediator<ViewManagerMediator>(MEDIATOR_NAME);
        BaseView.sceneMoviePlayer = moviePlayer;

        string viewName = mediator.getTargetViewName();

        _setCurrentViewTo(viewName);
        // Music starts one second after Start. The fade to the default level happens when
        // _disableOtherViews runs.
        _currentAudio.PlayDelayed(1);

        Invoke("_delayedVideoStart", 0.5f);
    }

    protected void _disableOtherViews()
    {
        for (int i = 0; i < views.Length; i++)
        {
            // Activates only the views whose name matches the current one and deactivates the
            // rest.
            views[i].setActive(views[i].viewName == _currentView.viewName);
        }
        fadeInAudio();
    }
    /* PROTECTED METHODS =================================>> */

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public void switchToView(string viewName)
    {
        BaseView lastView = _currentView;
        BaseView toShow = null;

        // Requests are dropped while another switch is running or when no view has that name.
        if (!_switchingViews && _findViewByName(viewName, out toShow))
        {
            _switchingViews = true;
            _currentView.isInFocus = false;
            // View names not listed here keep the current music.
            switch (viewName) {
			    case "Home":
			    case "About":
				    _transitionToNewAudio(mainLoop);
				    break;
			    case "PlayerSelection":
				    _transitionToNewAudio(playerLoop);
				    break;
			    case "WatcherSelection":
				    _transitionToNewAudio(watcherLoop);
				    break;
		    }
            lastView.tweenOut().OnComplete(delegate {
                toShow.tweenIn().OnComplete(delegate {
                    _switchingViews = false;
                });
                // _currentView changes when the old view finishes tweening out, but
                // _switchingViews stays set until the new view has tweened in.
                _currentView = toShow;
            });
        }
    }

    public void returnToPrevious()
    {
        // When the parent is "Cover", this method does nothing.
        if (_currentView.parentView != "Cover")
        {
            switchToView(_currentView.parentView);
        }
    }

    public void setCurrentViewActive(bool isActive)
    {
        _currentView.setActive(isActive);
    }

    public void fadeOutAudio()
    {
        fadeAudio(0, _defaultFadeTime);
    }

    public void fadeInAudio()
    {
        fadeAudio(_defaultAudioLevel, _defaultFadeTime);
    }

    public Tween fadeAudio(float newVolume, float fadeTime)
    {
        // Fades whichever source is current at a linear rate and returns the tween so callers can
        // chain on it.
        return _currentAudio.DOFade(newVolume, fadeTime).SetEase(Ease.Linear);
    }

    public void stopBackgroundVideo()
    {
        backgroundMediaPlayer.Pause();
    }

    public void startBackgroundVideo()
    {
        backgroundMediaPlayer.Play();
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    public ViewManagerMediator mediator
    {
        get { return (ViewManagerMediator)_mediator; }
    }
    protected void _delayedVideoStart()
    {
        backgroundMediaPlayer.Play();
    }

    protected void _setCurrentViewTo(string viewName)
    {
        BaseView view;
        // An empty or unknown name falls back to the first collected view with the main loop.
        if (viewName == string.Empty || !_findViewByName(viewName, out view))
        {
            _currentView = views[0];
			_currentAudio = mainLoop;
        }
        else
        {
            _currentView = view;
		    if (viewName == "PlayerSelection") {
			    _currentAudio = playerLoop;
		    } else if (viewName == "WatcherSelection") {
			    _currentAudio = watcherLoop;
		    } else {
			    _currentAudio = mainLoop;
		    }
        }
        _currentView.isInFocus = true;
        // Requires a CanvasGroup on the view. Alpha is forced to 1 so the view is visible before
        // the others are disabled.
        _currentView.GetComponent<CanvasGroup>().alpha = 1;

		// The other views are switched off 0.1 s later.
		Invoke ("_disableOtherViews", 0.1f);
    }

    protected bool _findViewByName(string viewName, out BaseView view)
    {
        for (int i = 0; i < views.Length; i++)
        {
            // Returns the first view with a matching name.
            if (views[i].viewName == viewName)
            {
                view = views[i];
                return true;
            }
        }
        view = null;
        return false;
    }

    protected void _transitionToNewAudio(AudioSource pNewAudio)
    {
        // No fade happens when the requested source is already current.
        if (_currentAudio == pNewAudio)
            return;

        _currentAudio.DOFade(0, 0.5f);
        // Both fades last 0.5 s. _currentAudio points at the new source only once its fade-in
        // completes, so until then fades and comparisons still use the old one.
        pNewAudio.DOFade(_defaultAudioLevel, 0.5f).OnComplete(() => {
            _currentAudio = pNewAudio;
        });
    }
}
