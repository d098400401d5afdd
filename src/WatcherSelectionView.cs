/*
 * Shows a scrolling grid of videos from URLVideoManager, with one WatcherSelectorButton per entry.
 * Selecting a button stores its stream source on the movie player and requests a web test through
 * the mediator. attemptToStreamSelected opens the player with that source only if the stored
 * connection result is true. The grid stays invisible and ignores clicks until postViewPresented
 * tweens its buttons in. Back and close presses are gated by _viewInFocus and _watchingVideo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class WatcherSelectionView : BaseView
{
	private const string MEDIATOR_NAME = "WatcherSelectionMediator";

	public WatcherSelectionMediator mediator { get { return (WatcherSelectionMediator)_mediator; } }

	protected const float _startScale = 0.8f;

	public Transform buttonPrefab;
	public Image videoBlackout;

	protected CanvasGroup _videoCanvas;
	protected ScrollRect _videoGrid;

	/// <summary>
	/// Keeps repeated selections from sending more than one web test request until
	/// attemptToStreamSelected or _scaleUpPlayer clears it.
	/// </summary>
	protected bool _waitingOnWebTest;
	protected bool _watchingVideo;

	private List<WatcherSelectorButton> _videoButtons;
	private WatcherSelectorButton _selectedButton;

	private void Awake()
	{
		_viewName = "WatcherSelection";

		_videoGrid = transform.Find("VideoGrid").GetComponent<ScrollRect>();
		_videoCanvas = _videoGrid.GetComponentInChildren<CanvasGroup>();
		_canvas = GetComponent<CanvasGroup>();

		_videoCanvas.alpha = 0.0f;
		_videoCanvas.blocksRaycasts = false;

		_waitingOnWebTest = false;
		_viewInFocus = false;
		_watchingVideo = false;
	}

	// Use this for initialization
	void Start()
	{
		_mediator = _createMediator<WatcherSelectionMediator>(MEDIATOR_NAME);
		_videoButtons = new List<WatcherSelectorButton>();

		RectTransform parent = _videoGrid.transform as RectTransform;
		// Cells are half the grid's width and 23% of its height: an 800 by 1000 grid gives 400 by
		// 230 cells.
		_videoGrid.content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(parent.rect.width * 0.5f, parent.rect.height * 0.23f);

		populateVideosFromData();
	}

	// Update is called once per frame
	void Update()
	{
		if(Input.GetKey(KeyCode.Escape))
		{
			_androidBackButtonPressed();
		}
	}

	protected void _androidBackButtonPressed()
	{
		// Back is ignored while unfocused, and also while a video plays, where exitVideoPressed
		// closes it instead.
		if(!_viewInFocus)
			return;

		if(!_watchingVideo)
		{
			onExitPressed();
		}
	}

	public void onExitPressed()
	{
		mediator.requestPreviousView();
	}

	public void exitVideoPressed()
	{
		if(_viewInFocus && _watchingVideo)
		{
			_watchingVideo = false;
			videoBlackout.transform.DOScale(Vector3.zero,tweenTime);
			// The player and blackout are scaled to zero, not deactivated.
			sceneMoviePlayer.transform.DOScale(Vector3.zero,tweenTime);
		}
	}

	public void attemptToStreamSelected()
	{
		if(_viewInFocus)
		{
			if(GlobalAppVariables.s_InternetConnected)
			{
				_scaleUpPlayer();
			}
			else
			{
				_waitingOnWebTest = false;
			}
		}
	}

	public void setAsSelected(WatcherSelectorButton button)
	{
		_selectedButton = button;
		sceneMoviePlayer.videoPath = button.streamSource;
		if(!_waitingOnWebTest)
		{
			_waitingOnWebTest = true;
			mediator.requestWebTest();
		}
	}

	public void checkWaitingForDownloads(bool areDownloadsOngoing)
	{
		_retainActiveState = areDownloadsOngoing;
	}

	public void populateVideosFromData()
	{
		int dataCount = videoData.Count;
		_videoButtons = new List<WatcherSelectorButton>(dataCount);

		// Static, so every button refers to the view that populated most recently.
		WatcherSelectorButton.watcherView = this;

		RectTransform w;
		WatcherSelectorButton button;
		// At least 10 buttons are made, repeating entries through i % dataCount: 3 videos give
		// 0,1,2,0,1,2,... Zero entries make no buttons.
		int maxVideos = (dataCount > 0 && dataCount < 10) ? 10 : dataCount;
		for(int i = 0;i < maxVideos;++i)
		{
			w = (RectTransform)Instantiate(buttonPrefab, new Vector3(0.0f,0.0f,0.0f), Quaternion.identity);
			w.SetParent(_videoGrid.content);
			w.localScale = Vector3.one;

			button = w.GetComponentInChildren<WatcherSelectorButton>();
			button.setVideo(videoData[i % dataCount]);

			_videoButtons.Add(button);
		}

		// Resizes the content to fit the newly added buttons.
		_videoGrid.content.GetComponent<GridLayoutFitter>().updateSizeDelta();
	}

	public void tweenInContents()
	{
		Tween lastTween = null;
		for(int i = 0; i < _videoButtons.Count; ++i)
		{
			// The argument grows by 0.05 per button from 0.2, so index 9 gets 0.65; only the last
			// returned tween is kept.
			lastTween = _videoButtons[i].tweenIntoPosition(0.2f + (i * 0.05f));
		}
		_videoCanvas.alpha = 1.0f;
		if(lastTween != null)
		{
			lastTween.OnComplete(
				delegate
				{
					// The grid accepts clicks only after the last button's tween completes.
					_videoCanvas.blocksRaycasts = true;
				});
		}
	}

	//BASE VIEW FUNCTIONS
	protected override Tween _tweenIn()
	{
		 _canvas.DOFade(1.0f,tweenTime).OnComplete(
			 delegate
			 {
				 postViewPresented();
			 });
		rectTrans.DOLocalMoveX(0.0f, tweenTime);
		return rectTrans.DOScale(1.0f, tweenTime);
	}

	protected override Tween _tweenOut()
	{
		_viewInFocus = false;
		_canvas.DOFade(0.0f,tweenTime).OnComplete(
			delegate
			{
				_resetObjectsOnHide();
				setActive(false);
			});
		// Mirrors _setupInitialView: slides 500 units left and shrinks to _startScale.
		rectTrans.DOLocalMoveX(-500.0f, tweenTime);
		return rectTrans.DOScale(_startScale, tweenTime);
	}

	protected override void _resetObjectsOnHide()
	{
		// Hides the grid again so the next presentation fades it back in.
		_videoCanvas.alpha = 0.0f;
		_videoCanvas.blocksRaycasts = false;
	}

	public override void postViewPresented()
	{
		base.postViewPresented();
		_viewInFocus = true;
		tweenInContents();
	}

	protected override void _setupInitialView()
	{
		rectTrans.localPosition += Vector3.right * -500.0f;
		rectTrans.localScale = Vector3.one * _startScale;
	}

	protected void _scaleUpPlayer()
	{
		if(_viewInFocus)
		{
			// Marks a video as playing so the back button stops leaving the view.
			_watchingVideo = true;
			_waitingOnWebTest = false;
			sceneMoviePlayer.showPlayerAndStartStream(_selectedButton.streamSource);
		}
	}

	/// <summary>
	/// Read from URLVideoManager.instance on every access.
	/// </summary>
	protected List<VideoData> videoData { get { return URLVideoManager.instance.watcherVideoData; } }
}
