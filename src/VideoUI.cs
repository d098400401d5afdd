using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
   
//Controls the pause UI Visuals
public class VideoUI : BaseViewComponent {
	protected const string MEDIATOR_NAME = "VideoUIMediator";
	protected RectTransform _pauseBtn;
	protected Text _timerText;
 	protected TextMesh _textMeshFront;
	protected TextMesh _textMeshRear;
	public Transform hiddenUITransform;
	public Transform dareTransform;

	protected bool _volumeChange;
	protected bool _dareAccepted;
	protected bool _timerRunning;
	protected bool _uiSwitching;
	protected float _volumeDelta;
	protected float _uiStartY;
	/// <summary>
	/// Just under 60 so the first display reads 0:59.
	/// </summary>
	protected float _secondsRemaining = 59.9f;

	private void Awake()
	{
		//only set the ui mesh components for the 360 build
		if(!GlobalAppVariables.s_IsVREnabled)
		{
			_pauseBtn = transform.Find("PauseButton") as RectTransform;
			_timerText = dareTransform.Find("Timer").GetComponent<Text>();
		}
		else
		{
			_textMeshFront = dareTransform.Find("Timer").GetComponent<TextMesh>();
			_textMeshRear = dareTransform.Find("DarePopupRear/Timer").GetComponent<TextMesh>();
		}
	}
	
	private void Start()
	{
		_mediator = _createMediator<VideoUIMediator>(MEDIATOR_NAME);

		//change the video for the Mystery Skater
		if (mediator.currentPlayer == 3)
		{
			if(GlobalAppVariables.s_IsVREnabled)
			{
				dareTransform.Find("DareDescription").GetComponent<TextMesh>().text = "\"SKATEBOARD BEHIND A COP CAR\"";
				dareTransform.Find("Reward/Label").GetComponent<TextMesh>().text = "$7500";
			}
			else
			{
				dareTransform.Find("DareDescription").GetComponent<Text>().text = "\"SKATEBOARD BEHIND A COP CAR\"";
				dareTransform.Find("Reward/Label").GetComponent<Text>().text = "$7500";
			}
		}
	}
	
	//update methods
	private void Update()
	{
		if(_timerRunning)
		{
			_secondsRemaining -= Time.deltaTime;
			_updateTimer();
		}
		
		if(_volumeChange)
		{
			_alterListenerVolume();
		}

		// GetKey fires every frame while held; rejection is guarded by _timerRunning so it runs
		// once.
		if(Input.GetKey(KeyCode.Escape))
		{
			_androidBackButtonPressed();
		}
	}

	//protected methods
	protected void _androidBackButtonPressed()
	{
		if(_timerRunning)
		{
			onDareRejected();
		}
	}

	//public methods
	public void presentPauseUI()
	{
		// Calls during a tween are dropped, so show and hide never overlap.
		if(_uiSwitching)
		{
			return;
		}

		//Enable the UI for the 360
		transform.gameObject.SetActive(true);

		_uiSwitching = true;
		_volumeChange = true;
		// Volume fades by 0.01 per frame, so a full fade takes about 100 frames.
		_volumeDelta = -0.01f;

		if(GlobalAppVariables.s_IsVREnabled)
		{
			//VR behavior - Immediately set the state, and tween in the UI
			hiddenUITransform.DOLocalMoveY(0, BaseView.tweenTime).OnComplete(()=>
			{
				_uiIsVisible();
			});
		}
		else
		{
			RectTransform ui = hiddenUITransform as RectTransform;
			CanvasGroup canvas = hiddenUITransform.GetComponent<CanvasGroup>();
			_pauseBtn.DOAnchorPosY(300, BaseView.tweenTime);
			// The hidden position is saved so hiding can tween back to it.
			_uiStartY = ui.localPosition.y;
			canvas.blocksRaycasts = true; 

			//360 behavior - Tween in the ui, then set state once complete
			ui.DOLocalMoveY(0, BaseView.tweenTime).OnComplete(()=>
			{
				_uiIsVisible();
				canvas.interactable = true;
			});
		}
	}
	
	public void hideUIAndResume()
	{
		if(_uiSwitching)
		{
			return;
		}
		
		_uiSwitching = true;
		
		_volumeChange = true;
		_volumeDelta = 0.01f;
		
		if(GlobalAppVariables.s_IsVREnabled)
		{
			//VR behavior - Immediately set the state, and tween out the UI
			hiddenUITransform.DOLocalMoveY(6, BaseView.tweenTime).OnComplete(()=>
			{
				_uiIsHidden();
			});
		}
		else
		{
			RectTransform ui = hiddenUITransform as RectTransform;
			CanvasGroup canvas = hiddenUITransform.GetComponent<CanvasGroup>();
			_pauseBtn.DOAnchorPosY(-50, BaseView.tweenTime);
			canvas.interactable = false;

			//360 behavior - Tween out the ui, then set state once complete
			ui.DOLocalMoveY(_uiStartY, BaseView.tweenTime).OnComplete(()=>
			{
				_uiIsHidden();
			});
		}
	}
	
	public void onDareAccepted()
	{
		_timerRunning = false;

		if(GlobalAppVariables.s_IsVREnabled)
		{
			dareTransform.DOLocalMoveY(-6, BaseView.tweenTime).OnComplete(()=>
			{
				dareTransform.gameObject.SetActive(false);
				_uiIsHidden();
			});
		}
		else
		{
			CanvasGroup canvas = dareTransform.GetComponent<CanvasGroup>();
			_pauseBtn.DOAnchorPosY(-50, BaseView.tweenTime);

			//360 - fade out the dare UI
			canvas.DOFade(0, BaseView.tweenTime).OnComplete(()=>
			{
				dareTransform.gameObject.SetActive(false);
				_uiIsHidden();
			});
		}
	}
	
	public void onDareRejected()
	{
		if(_timerRunning)
		{
			_timerRunning = false;
			_uiSwitching = true;
			
			exitToMainMenu();
		}
	}
	
	public void exitToMainMenu()
	{
		mediator.requestSceneLoad(GameConstants.SCENE_HOME_SCREEN);
	}

	//called after the warning UI is no longer gazed upon
	public void startTimer()
	{
		_timerRunning = true;
	}
	
	//protected methods
	protected void _alterListenerVolume()
	{
		// AudioListener.volume stays between 0 and 1, so the fade stops at either end.
		AudioListener.volume += _volumeDelta;
		
		if(AudioListener.volume <= 0 || AudioListener.volume >= 1)
		{
			_volumeChange = false;
		}
	}
	
	protected void _uiIsVisible()
	{
		_uiSwitching = false;
		
		//notify the audio and the video that the video has paused
		mediator.notifyVideoPaused();
	}
	
	protected void _uiIsHidden()
	{
		_uiSwitching = false;

		mediator.notifyVideoResumed();

		//disable the UIPanel after it has hidden iteself if its VR
		if(GlobalAppVariables.s_IsVREnabled)
		{
			// In 360 mode the panel stays active so the pause button remains reachable.
			transform.gameObject.SetActive(false);
		}
	}
	
	protected void _updateTimer()
	{
		if(_secondsRemaining > 0)
		{
			string secondsString = "";

			//Update the seconds remaining 
			if(_secondsRemaining >= 10)
			{
				// Values from 10 to 59, 10 itself included, read as 0:10–0:59; lower values get
				// a leading zero in the other branch.
				secondsString = "0:" + (int)_secondsRemaining;
			}
			else
			{
				secondsString = "0:0" + (int)_secondsRemaining;
			}
			
			//update the UI
			if(!GlobalAppVariables.s_IsVREnabled) {
				_timerText.text = secondsString;
			} else {
				_textMeshFront.text = secondsString;
				_textMeshRear.text = secondsString;
			}
		}
		else
		{
			// When the countdown expires it is treated as a rejection and returns home.
			onDareRejected();
		}
	}
	
	//properties
	public VideoUIMediator mediator
	{
		get
		{
			return (VideoUIMediator)_mediator;
		}
	}
}
