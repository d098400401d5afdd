/*
 * Runs the player-selection screen. Picking one of three players shows a detail group; the 360 or
 * VR button then loads the video scene at once if the mediator says the video is ready, or else
 * asks for a web test. A good result leads to an audio and video download shown by a progress ring
 * and a pulsing logo. _isTransitioning is the shared lock: it is set when a step starts and
 * cleared in tween callbacks, and every press handler and onCancelDownload does nothing while it
 * is set. The scene loads from Update once onDownloadsComplete has flagged completion; pressing
 * back or losing app focus cancels a running download.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class PlayerSelectionView : BaseView
{
	private const string MEDIATOR_NAME = "PlayerSelectionMediator";

	public PlayerSelectionMediator mediator { get { return (PlayerSelectionMediator)_mediator; } }

	/// <summary>
	/// Top, Middle and Bottom map to players 1, 2 and 3 in _moveToTargetState; Count has no case
	/// there and takes the default branch.
	/// </summary>
	public enum EViewState
	{
		All,
		Top,
		Middle,
		Bottom,
		Count
	}

	/// <summary>
	/// Scale the view shrinks to while hidden, used by both _setupInitialView and _tweenOut.
	/// </summary>
	protected const float _startScale = 0.8f;

	public RectTransform topPlayerDisplay;
	public RectTransform middlePlayerDisplay;
	public RectTransform bottomPlayerDisplay;
	public RectTransform centreImage;
	public CanvasGroup fullPlayerImage;
	public CanvasGroup secondDisplayGroup;
	public CanvasGroup waitingForDownload;
	public Image downloadPercentRing;
	public Text downloadPercentLabel;
	/// <summary>
	/// Holds the current logo pulse fade so Update can kill it before leaving the scene.
	/// </summary>
	protected Tween _loadingTween;


	protected EViewState _state;
	protected CanvasGroup _pulseGroup;
	protected UISprite _fullPlayerImage;
	protected Text _selectedPlayerName;

	protected float _xMovement;
	protected float _xStart;
	protected float _headerStartX;

	/// <summary>
	/// Input lock; set at the start of a transition and cleared by the tween callback that ends it.
	/// </summary>
	protected bool _isTransitioning;
	/// <summary>
	/// True only between requesting a web test and the matching onWebTestComplete.
	/// </summary>
	protected bool _waitingOnWebTest;
	/// <summary>
	/// True from the moment the download group is shown until completion or cancel.
	/// </summary>
	protected bool _waitingOnPlayerDownload;
	/// <summary>
	/// Set once by onDownloadsComplete; it blocks cancelling and triggers the scene load in Update.
	/// </summary>
	protected bool _downloadsComplete;
	protected bool _downloadBothFiles;

	protected int _selectedPlayer;
	/// <summary>
	/// Highest percent shown so far; -1 means nothing is shown yet, so a first value of 0 still
	/// displays.
	/// </summary>
	protected int _lastProgressPercent;
	/// <summary>
	/// 0 in the All state, 1 to 3 for the selected player.
	/// </summary>
	protected int _currentPlayer;

	private void Awake()
	{
		_viewName = "PlayerSelection";
		_canvas = GetComponent<CanvasGroup>();

		_state = EViewState.All;
		_isTransitioning = false;
		_waitingOnWebTest = false;
		_downloadsComplete = false;
		_waitingOnPlayerDownload = false;
		_loadingTween = null;

		_selectedPlayerName = secondDisplayGroup.transform.Find("PlayerName").GetComponent<Text>();
	}

	// Use this for initialization
	void Start()
	{
		_mediator = _createMediator<PlayerSelectionMediator>(MEDIATOR_NAME);

		_xMovement = bottomPlayerDisplay.rect.width;
		_xStart = bottomPlayerDisplay.localPosition.x;
		_headerStartX = centreImage.localPosition.x;

		_selectedPlayer = 1;
		_lastProgressPercent = 0;

		_pulseGroup = waitingForDownload.transform.Find("FadeElements").GetComponent<CanvasGroup>();

		// The VR button is shown only without a large screen; large screens get the NoTablets
		// notice instead.
		secondDisplayGroup.transform.Find("VRBtn").gameObject.SetActive(!GlobalAppVariables.s_HasLargeScreen);
		secondDisplayGroup.transform.Find("NoTablets").gameObject.SetActive(GlobalAppVariables.s_HasLargeScreen);
	}

	// Update is called once per frame
	void Update()
	{
		// onDownloadsComplete only sets flags, and the load happens here on a later frame;
		// _viewInFocus is cleared first so the load is requested once.
		if(_viewInFocus && _downloadsComplete)
		{
			_viewInFocus = false;
			mediator.setCurrentVideoReady();
			if(_loadingTween != null)
				_loadingTween.Kill();

			mediator.requestSceneLoad("PanoVideoScene");
		}

		// On Android the back button arrives as KeyCode.Escape.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			_androidBackButtonPressed();
		}
	}

	void OnApplicationFocus(bool hasFocus)
	{
		// Losing focus mid-download cancels that download.
		if(!hasFocus)
		{
			if(_waitingOnPlayerDownload)
			{
				onCancelDownload();
			}
		}
	}

	protected void _setPlayerSelectButtonsActive(bool pIsActive)
	{
		// Expects each display's Button to be its fourth child (index 3).
		topPlayerDisplay.GetChild(3).GetComponent<Button>().interactable = pIsActive;
		bottomPlayerDisplay.GetChild(3).GetComponent<Button>().interactable = pIsActive;
	}

	protected void _transitionComplete()
	{
		_isTransitioning = false;
	}

	/// <summary>
	/// From All, back leaves this view; from a selected player it returns to All.
	/// </summary>
	protected void _exitCurrentState()
	{
		if(_state == EViewState.All)
		{
			_mediator.requestPreviousView();
		}
		else
		{
			_moveToTargetState(EViewState.All);
		}
	}

	protected void _moveToTargetState(EViewState pNewState)
	{
		// Set before the switch; each branch's tween callback clears it, and the default branch
		// clears it at once because it starts no tween.
		_isTransitioning = true;

		switch(pNewState)
		{
			case EViewState.All:
			{
				_hideSecondGroup();
				_currentPlayer = 0;
				// A target alpha of 0 also stops the player image from blocking raycasts.
				_tweenPlayerImageAlpha(0.0f);
				_setPlayerSelectButtonsActive(true);
				break;
			}
			case EViewState.Top:
			{
				mediator.notifyPlayer1Selected();
				_currentPlayer = 1;
				fullPlayerImage.transform.GetComponentInChildren<UISprite>().recreateWithRelativePath("PlayerView/player1-loading");
				_selectedPlayerName.text = "@PLAYER_ONE";
				_tweenSelectedToCenter();
				break;
			}
			case EViewState.Middle:
			{
				mediator.notifyPlayer2Selected();
				_currentPlayer = 2;
				fullPlayerImage.transform.GetComponentInChildren<UISprite>().recreateWithRelativePath("PlayerView/player2-loading");
				_selectedPlayerName.text = "@PLAYER_TWO";
				_tweenSelectedToCenter();
				break;
			}
			case EViewState.Bottom:
			{
				mediator.notifyPlayer3Selected();
				_currentPlayer = 3;
				fullPlayerImage.transform.GetComponentInChildren<UISprite>().recreateWithRelativePath("PlayerView/newguy-loading");
				_selectedPlayerName.text = "@PLAYER_THREE";
				_tweenSelectedToCenter();
				break;
			}
			default:
			{
				_isTransitioning = false;
				break;
			}
		}

		_state = pNewState;
	}

	protected void _startTransitionToPlayerScene()
	{
		_isTransitioning = true;

		// On the direct scene load the lock is never cleared, so no more presses act; otherwise
		// the flow continues in onWebTestComplete.
		if(mediator.isCurrentPlayerVideoReady())
		{
			mediator.requestSceneLoad("PanoVideoScene");
		}
		else
		{
			_waitingOnWebTest = true;
			mediator.requestWebTest();
		}
	}

	/// <summary>
	/// Polls the download tasks once per frame and feeds their progress into
	/// updateDownloadProgress. A null task means that file is not downloaded; if both are null the
	/// coroutine ends at once.
	/// </summary>
	protected IEnumerator _downloadCurrentPlayerVid()
	{
		URLDownloadTask videoTask = null;
		URLDownloadTask audioTask = null;

		bool downloadAudio = false;
		bool downloadVideo = false;
		bool stillDownloading = true;

		audioTask = URLVideoManager.instance.downloadCurrentPlayerAudio();
		videoTask = URLVideoManager.instance.downloadCurrentPlayerVideo();

		downloadAudio = audioTask != null;
		downloadVideo = videoTask != null;

		_isTransitioning = false;
		// -1 lets the following updateDownloadProgress(0) pass its strict comparison and reset the
		// ring.
		_lastProgressPercent = -1;
		updateDownloadProgress(0);

		_pulseEyeLogo();

		if(downloadAudio && downloadVideo)
		{
			while(stillDownloading)
			{
				// Progress is weighted by size: audio 5 of 10 MB plus video 45 of 90 MB gives 50 /
				// 100, so 50%. While total is 0 no update is made, which avoids dividing by zero.
				float total = audioTask.totalSizeInMb + videoTask.totalSizeInMb;
				float received = audioTask.mbReceived + videoTask.mbReceived;

				if(total != 0)
				{
					int progress = (int)(received / total * 100.0f);
					updateDownloadProgress(progress);
				}

				// The loop ends when both tasks finish or either one is cancelled.
				stillDownloading = (!audioTask.isDownloadComplete || !videoTask.isDownloadComplete) &&
									(!audioTask.wasCancelled && !videoTask.wasCancelled);
				yield return new WaitForEndOfFrame();
			}
		}
		else if(downloadAudio)
		{
			while(stillDownloading)
			{
				updateDownloadProgress(audioTask.progress);
				stillDownloading = !audioTask.isDownloadComplete && !audioTask.wasCancelled;
				yield return new WaitForEndOfFrame();
			}
		}
		else if(downloadVideo)
		{
			while(stillDownloading)
			{
				updateDownloadProgress(videoTask.progress);
				stillDownloading = !videoTask.isDownloadComplete && !videoTask.wasCancelled;
				yield return new WaitForEndOfFrame();
			}
		}

		yield return null;
	}

	protected void _downloadPlayerVideo()
	{
		// Uses the stored result of the last web test; when offline it only releases the lock and
		// the detail group stays up.
		if(GlobalAppVariables.s_InternetConnected)
		{
			_waitingOnPlayerDownload = true;
			_hideSecondGroup();
			_showDownloadGroup();
		}
		else
		{
			_isTransitioning = false;
		}
	}

	/// <summary>
	/// Locks input, asks the mediator to cancel, and fades the download group out. After the fade
	/// it resets the ring and label and shows the detail group again, whose tween callback releases
	/// the lock.
	/// </summary>
	protected void _cancelPlayerVideoDownload()
	{
		_isTransitioning = true;
		waitingForDownload.interactable = false;
		mediator.requestCancelDownload();
		
		waitingForDownload.DOFade(0.0f, tweenTime).OnComplete(
			delegate
			{
				waitingForDownload.blocksRaycasts = false;
				downloadPercentRing.fillAmount = 0.0f;
				downloadPercentLabel.text = "0";
				// Reset to -1 so the next download's first 0 is shown.
				_lastProgressPercent = -1;
				_hideEyeLogo();
				_showSecondGroup();
			}
		);
	}

	/// <summary>
	/// Ignored while a fade is running, so a back press cannot start overlapping transitions.
	/// </summary>
	protected void _androidBackButtonPressed()
	{
		if(!_isTransitioning)
		{
			if(_waitingOnPlayerDownload)
			{
				onCancelDownload();
			}
			else
			{
				onExitPressed();
			}
		}
	}

	//BUTTON FUNCTIONS
	public void on360VideoPressed()
	{
		if(!_isTransitioning)
		{
			GlobalAppVariables.s_IsVREnabled = false;
			_startTransitionToPlayerScene();
		}
	}

	public void onVRVideoPressed()
	{
		if(!_isTransitioning)
		{
			GlobalAppVariables.s_IsVREnabled = true;
			_startTransitionToPlayerScene();
		}
	}

	public void onExitPressed()
	{
		if(!_isTransitioning)
		{
			_exitCurrentState();
		}
	}

	public void onTopPlayerPressed()
	{
		if(!_isTransitioning)
		{
			_moveToTargetState(EViewState.Top);
		}
	}

	public void onMiddlePlayerPressed()
	{
		if(!_isTransitioning)
		{
			_moveToTargetState(EViewState.Middle);
		}
	}

	public void onBottomPlayerPressed()
	{
		if(!_isTransitioning)
		{
			_moveToTargetState(EViewState.Bottom);
		}
	}

	public void onWebTestComplete()
	{
		// Acts only on tests this view asked for; other completions are ignored.
		if(_waitingOnWebTest)
		{
			_downloadPlayerVideo();
			_waitingOnWebTest = false;
		}
	}

	public void onDownloadsComplete()
	{
		// Extra calls are ignored once _downloadsComplete is set. Setting the lock keeps buttons
		// dead until Update loads the scene.
		if(_waitingOnPlayerDownload && _viewInFocus && !_downloadsComplete)
		{
			_waitingOnPlayerDownload = false;
			_isTransitioning = true;
			_downloadsComplete = true;
		}
	}

	public void onCancelDownload()
	{
		// Ignored during a transition and after downloads finish, so a finished download cannot be
		// cancelled.
		if(!_isTransitioning && !_downloadsComplete)
		{
			_waitingOnPlayerDownload = false;
			_cancelPlayerVideoDownload();
		}
	}

	public void updateDownloadProgress(int progress)
	{
		// Progress only moves forward: a report of 40 after 45 is dropped, so the ring never runs
		// backward.
		if(_viewInFocus && _lastProgressPercent < progress)
		{
			downloadPercentRing.fillAmount = progress / 100.0f;
			downloadPercentLabel.text = progress.ToString();
			_lastProgressPercent = progress;
		}
	}

	//BASE VIEW FUNCTIONS
	protected override Tween _tweenIn()
	{
		 // postViewPresented runs when the fade ends; the scale tween is the one returned.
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
		// Slides 500 units right and shrinks to _startScale; the view deactivates only when the
		// fade ends.
		rectTrans.DOLocalMoveX(500.0f, tweenTime);
		return rectTrans.DOScale(Vector3.one * _startScale, tweenTime);
	}

	protected override void _setupInitialView()
	{
		// Starts at the same offset and scale _tweenOut leaves, so _tweenIn brings it back to x 0
		// at full size.
		rectTrans.localPosition += Vector3.right * 500.0f;
		rectTrans.localScale = Vector3.one * _startScale;
	}

	/// <summary>
	/// _pulseEyeLogo and _pulseOutEye call each other from OnComplete, fading between 0.9 and 0.05
	/// over 1.5 s each. The loop stops once no download is pending or the object is inactive.
	/// </summary>
	protected void _pulseEyeLogo()
	{
		if(_waitingOnPlayerDownload && this.gameObject.activeSelf)
		{
			_loadingTween = _pulseGroup.DOFade(0.9f,1.5f).OnComplete(
				delegate {
							_pulseOutEye();
						 });
		}
	}

	protected void _pulseOutEye()
	{
		if(_waitingOnPlayerDownload && this.gameObject.activeSelf)
		{
			_loadingTween = _pulseGroup.DOFade(0.05f, 1.5f).OnComplete(
				delegate {
							_pulseEyeLogo();
						 });
		}	
	}

	protected void _hideEyeLogo()
	{
		_pulseGroup.alpha = 0.0f;
	}

	protected void _tweenSelectedToCenter()
	{
		_setPlayerSelectButtonsActive(false);
		_showSecondGroup();
	}

	protected void _tweenPlayerImageAlpha(float newAlpha)
	{
		fullPlayerImage.GetComponent<CanvasGroup>().DOFade(newAlpha,tweenTime);
		// Raycast blocking switches at once, not when the fade ends.
		fullPlayerImage.GetComponent<CanvasGroup>().blocksRaycasts = (newAlpha != 0);
	}

	/// <summary>
	/// The download coroutine starts only after the fade-in, when the lock is released.
	/// </summary>
	protected void _showDownloadGroup()
	{
		waitingForDownload.blocksRaycasts = true;
		waitingForDownload.DOFade(1.0f,tweenTime).OnComplete(
																delegate 
																{
																	waitingForDownload.interactable = true;
																	_isTransitioning = false;
																	StartCoroutine(_downloadCurrentPlayerVid());
																});
	}

	protected void _hideDownloadGroup()
	{
		waitingForDownload.interactable = false;
		waitingForDownload.DOFade(0.0f,tweenTime).OnComplete(
																delegate 
																{
																	waitingForDownload.blocksRaycasts = false;
																	_isTransitioning = false;
																});
	}

	protected void _hideSecondGroup()
	{
		secondDisplayGroup.interactable = false;
		secondDisplayGroup.DOFade(0.0f,tweenTime).OnComplete(
																delegate 
																{
																	secondDisplayGroup.blocksRaycasts = false;
																	_isTransitioning = false;
																});
	}			

	protected void _showSecondGroup()
	{
		_tweenPlayerImageAlpha(1.0f);
		secondDisplayGroup.blocksRaycasts = true;
		secondDisplayGroup.DOFade(1.0f,tweenTime).OnComplete(
																delegate 
																{
																	secondDisplayGroup.interactable = true;
																	_isTransitioning = false;
																});
	}
}
