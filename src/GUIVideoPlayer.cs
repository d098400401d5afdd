/*
 * Shows a video panel over the scene's shared media player and turns user actions into mediator
 * requests to load, start, pause, resume or stop playback. A stream request scales the panel in,
 * then starts the looping buffering ring and the load. onVideoReady starts playback, and
 * onVideoStarted shows the playing video or stops it if the watcher view lost focus. Start must
 * run before any request, since it creates the mediator and pairs the display with the player.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RenderHeads.Media.AVProVideo;


public class GUIVideoPlayer : BaseViewComponent {

	private const string MEDIATOR_NAME = "GUIVideoMediator";

	public RectTransform progressBar;
	public RectTransform bufferingRect;

	public WatcherSelectionView watcherView;

	public string videoPath;
	public MediaPlayer.FileLocation fileSource;

	protected Image _pauseIcon;
	protected CanvasGroup _bufferingCanvas;
	protected DisplayUGUI _videoTarget;

	protected bool _isPlaying;
	protected bool _isBuffering;

	private void Awake()
	{
		_videoTarget = transform.GetComponentInChildren<DisplayUGUI>();
		// Expects the pause icon as the first child of this object's second child.
		_pauseIcon = transform.GetChild(1).GetChild(0).GetComponent<Image>();
		_bufferingCanvas = bufferingRect.GetComponent<CanvasGroup>();

		_isPlaying = false;
	}

	void Start () 
	{
		_mediator = _createMediator<GUIVideoMediator>(MEDIATOR_NAME);
		_pairToMediaPlayer();
	}

	void Update()
	{
		if (_isPlaying)
		{
			_updateProgressBar();

			if (Input.GetKey(KeyCode.Escape))
			{
				_androidBackButtonPressed();
			}
		}
	}

	public void showPlayerAndStartStream(string videoName)
	{
		
		progressBar.localScale = Vector3.zero;

		transform.DOScale(Vector3.one, BaseView.tweenTime).OnComplete(()=>{
			_showBuffering();
			requestVideoStream(videoName);
		});

	}

	protected void _showBuffering()
	{
		_isBuffering = true;
		_bufferingCanvas.DOFade(1f, 0.2f);
		_fillRing();

	}

	public void requestVideoLoad()
	{
		_videoTarget.CurrentMediaPlayer.m_VideoLocation = MediaPlayer.FileLocation.RelativeToPeristentDataFolder;
		mediator.requestVideoLoad(videoPath);
	}

	public void requestVideoStream(string videoName)
	{
		// Streams treat the name as an absolute path or URL; requestVideoLoad instead reads
		// videoPath relative to the persistent data folder.
		_videoTarget.CurrentMediaPlayer.m_VideoLocation = MediaPlayer.FileLocation.AbsolutePathOrURL;
		mediator.requestVideoLoad(videoName);
	}

	public void requestVideoStop()
	{
		_isPlaying = false;
		_pauseIcon.DOFade(0, 0.2f);

		_videoTarget.DOFade(1, BaseView.tweenTime);
		// After scaling out, the display is made transparent at once, so onVideoReady can fade it
		// in again.
		transform.DOScale(Vector3.zero, BaseView.tweenTime).OnComplete(()=>{
			_videoTarget.DOFade(0, 0);
		});

		mediator.requestVideoStop();
	}

	public void onVideoReady()
	{
		if (_videoTarget.CurrentMediaPlayer != null)
		{
			mediator.requestVideoStart();
			_videoTarget.DOFade(1, BaseView.tweenTime);
		}
	}

	public void onVideoStarted()
	{
		// If the watcher view lost focus during loading, the video is stopped rather than shown;
		// both branches clear buffering so the ring loop fades out at its next fill step.
		if (watcherView.isInFocus)
		{
			 transform.DOScale(Vector3.one, BaseView.tweenTime);
			_isPlaying = true;

			_isBuffering = false;

		}
		else
		{
			mediator.requestVideoStop();

			_isBuffering = false;
		}
		
	}

	public void togglePlayState()
	{
		if (_isPlaying)
		{
			mediator.requestVideoPause();
			_pauseIcon.DOFade(1, 0.2f);
		}
		else
		{
			mediator.requestVideoResume();
			_pauseIcon.DOFade(0, 0.2f);
		}


		_isPlaying = !_isPlaying;

	}

	protected void _androidBackButtonPressed()
	{
		if (_isPlaying)
		{
			requestVideoStop();
		}
	}

	protected void _fillRing()
	{

		// _fillRing and _emptyRing chain through tween callbacks, one second each, until
		// _isBuffering is false.
		if (_isBuffering)
		{
			bufferingRect.GetChild(0).GetComponent<Image>().fillClockwise = true;
			bufferingRect.GetChild(0).GetComponent<Image>().DOFillAmount(1f, 1f).OnComplete(()=>{
				_emptyRing();
			});
		}
		else
		{
			_bufferingCanvas.DOFade(0, 0.2f);
		}
		

	}

	protected void _emptyRing()
	{
		bufferingRect.GetChild(0).GetComponent<Image>().fillClockwise = false;
		bufferingRect.GetChild(0).GetComponent<Image>().DOFillAmount(0f, 1f).OnComplete(()=>{
				_fillRing();
			});
	}

	protected void _updateProgressBar()
	{
		// Width is elapsed over total time, e.g. 30000 ms of 120000 ms gives 0.25.
		progressBar.localScale = new Vector2(_videoTarget.CurrentMediaPlayer.Control.GetCurrentTimeMs() / _videoTarget.CurrentMediaPlayer.Info.GetDurationMs(), 1);
	}

	protected void _pairToMediaPlayer()
	{
		_videoTarget.CurrentMediaPlayer = SceneMoviePlayer.GetMediaPlayer();
	}

	public GUIVideoMediator mediator {
		get	{ return (GUIVideoMediator)_mediator; }
	}
}
