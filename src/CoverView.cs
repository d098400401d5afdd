/*
 * Runs the loading cover shown over scene changes. setupCoverViewFor resets progress, decides
 * whether a tap-to-start prompt is used and slides the cover in from the right, telling the
 * mediator once it is visible. Progress calls fill the ring and the percentage text. After that,
 * showTapToStartMessage either waits for a tap in VR mode or fades the cover out at once. Each
 * hide path tells the mediator the cover is no longer visible and ends with the object
 * deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CoverView : BaseView
{
							private const string 			MEDIATOR_NAME					= "CoverMediator";
							
							
	public Image 					nerveLogo;
	public RectTransform			mainCanvas;
	public RectTransform			startBtn;
	public RectTransform			tapStart;
	public RectTransform			loadingIcon;
	protected Image					_loadingRing;
	protected float					_startX;
	
	protected Text					_loadingText;
	protected Text					_loadingPercent;
	/// <summary>
	/// Highest percent shown since resetLoadProgress; lower updates are ignored so the ring never
	/// runs backwards.
	/// </summary>
	protected int					_lastLoadPercent;
	/// <summary>
	/// Set only after the tap prompt has slid into place; Update then waits for one click or touch.
	/// </summary>
	protected bool					_isAwaitingInput;
	
	protected int					_onLoadTweenDistance			= 1000;
	
	
//***********************************************************************
// MonoBehaviour
//***********************************************************************
	void Start()
	{
		_mediator		= _createMediator<CoverMediator>( MEDIATOR_NAME );
		_loadingRing	= loadingIcon.GetChild(1).GetComponent<Image>();
		_loadingPercent	= loadingIcon.GetChild(2).GetComponent<Text>();
		_loadingText	= loadingIcon.GetChild(3).GetComponent<Text>();
		// Resting x of the cover; the show and hide positions are 1400 units to either side of it.
		_startX			= mainCanvas.localPosition.x;
	}
	
	
	void Update()
	{
		if ( _isAwaitingInput )
		{
			// Any touch counts, not only a new one; the flag is cleared first so the fade starts
			// just once.
			if ( Input.GetMouseButtonDown(0) || Input.touchCount > 0 )
			{
				_isAwaitingInput = false;
				_fadeOutLoadingCover();
			}
		}
	}
	
	
	void OnLevelWasLoaded( int level )
	{
		// Moving to the last sibling draws the cover above the newly loaded scene's UI.
		transform.SetAsLastSibling();
		loadingIcon.GetComponent<CanvasGroup>().DOFade( 0, tweenTime );
		
		// Level indices 0 and 1 hide the cover by themselves after 0.1 s; other levels wait for
		// showTapToStartMessage or the start button. Invoke finds the method by name, so renaming
		// _hideLoadingCover breaks this.
		if ( level < 2 )
			Invoke( "_hideLoadingCover", 0.1f );
	}
	
	
	void OnApplicationFocus(bool focusStatus)
	{
		Canvas.ForceUpdateCanvases();
	}
	
	
	public void setupCoverViewFor( string sceneName )
	{
		transform.gameObject.SetActive( true );
		// Alpha is restored because _fadeOutLoadingCover leaves it at 0.
		transform.GetComponent<CanvasGroup>().alpha = 1;
		
		nerveLogo.DOFade( 1, 0 );
		
		if ( sceneName.Equals( "PanoVideoScene" ) && GlobalAppVariables.s_IsVREnabled )
		{
			tapStart.gameObject.SetActive( true );
			startBtn.gameObject.SetActive( false );
			
			// The prompt is parked 1000 units below; showTapToStartMessage raises it by the same
			// amount.
			tapStart.localPosition	= new Vector2( tapStart.localPosition.x, -_onLoadTweenDistance );
		}
		else if ( sceneName.Equals( "HomeScene" ) )
		{
			tapStart.gameObject.SetActive( false );
			startBtn.gameObject.SetActive( false );
		}
		
		showLoadingCover();
	}
	
	
	public void startBtnPressed()
	{
		_hideLoadingCover();
	}
	
	
	public void updateRingOnly( float percent )
	{
		_loadingRing.fillClockwise		= false;
		// Drains the ring: percent 0.25 gives fill 0.75 counter-clockwise, and at 1 or more the
		// fill is 0 and the direction flips back for updateLoadingProgress.
		_loadingRing.fillAmount			= 1 - percent;
		
		if ( percent >= 1 )
			_loadingRing.fillClockwise	= true;
	}
	
	
	public void updateLoadingProgress( int percent )
	{
		if ( _lastLoadPercent < percent )
		{
			_loadingPercent.text			= percent.ToString();
			// Example: 40 shows 40 and fills 0.4; a later 30 changes nothing.
			_loadingRing.fillAmount			= percent / 100.0f;
			_lastLoadPercent				= percent;
		}
	}
	
	public void changeLoadingToStarting()
	{
		_loadingText.text					= "STARTING";
		_loadingPercent.text				= "100";
	}
	
	
	public void resetLoadProgress()
	{
		// Reset to 0 so the next positive percent is accepted.
		_lastLoadPercent		= 0;
		_loadingText.text 		= "LOADING";
		_loadingPercent.text 	= "0";
		_loadingRing.fillAmount	= 0;
	}
	
	
	public void showTapToStartMessage()
	{
		if ( GlobalAppVariables.s_IsVREnabled )
		{
			nerveLogo.DOFade( 0, tweenTime );
			tapStart.DOLocalMoveY( tapStart.localPosition.y + _onLoadTweenDistance, tweenTime ).OnComplete(()=>{
				_isAwaitingInput = true;
			});
		}
		else
		_fadeOutLoadingCover();
	}
	
	
	public void showLoadingCover()
	{
		resetLoadProgress();
		
		// Starts 1400 units right of rest and slides back, reporting visibility only on arrival.
		mainCanvas.localPosition		= new Vector2( _startX + 1400, mainCanvas.localPosition.y );
		loadingIcon.GetComponent<CanvasGroup>().alpha = 1;
		
		mainCanvas.DOLocalMoveX( _startX, tweenTime ).OnComplete(()=>{	
			mediator.notifyCoverVisible( true );
		});
	}
	
	
	public void restartPlayback()
	{
		mediator.notifyRestartVideo();
	}
	
	
	public void pausePlayback()
	{
		mediator.notifyPauseVideo();
	}
	
	
	protected void _fadeOutLoadingCover()
	{
		mediator.notifyCoverVisible( false );
		transform.GetComponent<CanvasGroup>().DOFade(0, tweenTime).OnComplete(()=>{
			
			// Parks the canvas 1400 units left of rest, the same end point _hideLoadingCover uses.
			mainCanvas.localPosition 	= new Vector2( _startX - 1400, mainCanvas.localPosition.y );
			transform.gameObject.SetActive( false );
		});
	}
	
	
	protected void _hideLoadingCover()
	{
		mediator.notifyCoverVisible( false );
		mainCanvas.DOLocalMoveX( _startX - 1400, tweenTime ).OnComplete(()=>{
			transform.gameObject.SetActive( false );
		});
	}
	
	
	protected void _showStartButton()
	{
		startBtn.gameObject.SetActive( true );
		
		// Drops the button 1000 units, then tweens it back up, so it rises into its original
		// place.
		startBtn.localPosition		= new Vector2( startBtn.localPosition.x, startBtn.localPosition.y - _onLoadTweenDistance );
		
		startBtn.DOLocalMoveY( startBtn.localPosition.y + _onLoadTweenDistance, tweenTime );
	}
	
	//***********************************************************************
	// accessors
	//***********************************************************************
	public CoverMediator mediator
	{
		get{ return (CoverMediator)_mediator;}
	}
}
