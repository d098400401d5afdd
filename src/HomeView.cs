/*
 * Animates the home screen and forwards its button presses to the mediator as view names. Showing
 * scales the view from 0.5 to 1 while fading in. Once it is presented, the two buttons fade and
 * scale in, and they become interactable only after the player button's scale ends. Hiding scales
 * the view to 1.25 and fades it out, then resets the buttons to 1.25, transparent and
 * non-interactable, ready for the next showing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HomeView : BaseView
{
							private const string 			MEDIATOR_NAME				= "HomeMediator";
	
	
	public RectTransform	watcherBtn;
	public RectTransform	playerBtn;
	
	
	protected Vector3 		_tweenOutScale;
	
	
//***********************************************************************
// Monobehaviours
//***********************************************************************
	void Awake()
	{
		_canvas				= GetComponent<CanvasGroup>();
		
		_viewName			= "Home";
		_parentView			= "Cover";
	}
	
	
	void Start ()
	{
		// Shared by the view's exit scale and the buttons' reset scale.
		_tweenOutScale		= new Vector3(1.25f, 1.25f, 1.25f);
		_mediator			= _createMediator<HomeMediator>( MEDIATOR_NAME );
	}
	
//***********************************************************************
// AView methods
//***********************************************************************
	protected override Tween _tweenIn()
	{
		_canvas.DOFade( 1, tweenTime ).OnComplete(()=>{
			postViewPresented();
		});
		return rectTrans.DOScale( 1, tweenTime );
	}
	
	
	protected override Tween _tweenOut()
	{
		_canvas.DOFade( 0, tweenTime ).OnComplete(()=>{
			_resetObjectsOnHide();
			setActive( false );
		});
		return rectTrans.DOScale( _tweenOutScale, tweenTime );
	}
	
	
	public override void postViewPresented()
	{
		// The fades take 0.18 s (0.6 of tweenTime) and finish before the 0.3 s scales.
		watcherBtn.GetComponent<CanvasGroup>().DOFade( 1, tweenTime * 0.6f );
		playerBtn.GetComponent<CanvasGroup>().DOFade( 1, tweenTime * 0.6f );
		
		watcherBtn.DOScale( 1, tweenTime );
		// The buttons are enabled from the player button's tween alone; both scales use tweenTime.
		playerBtn.DOScale( 1, tweenTime ).OnComplete(()=>{
			_setButtonsEnabled( true );
		});
	}
	
	
	protected override void _resetObjectsOnHide()
	{
		watcherBtn.localScale			= _tweenOutScale;
		playerBtn.localScale			= _tweenOutScale;
		
		watcherBtn.GetComponent<CanvasGroup>().alpha	= 0;
		playerBtn.GetComponent<CanvasGroup>().alpha		= 0;
		
		_setButtonsEnabled( false );
	}
	
	
	protected override void _setupInitialView()
	{
		// Starts at half size so _tweenIn grows it to 1.
		rectTrans.localScale			= Vector3.one * 0.5f;
	}
	
//***********************************************************************
// Event methods
//***********************************************************************
	public void onAboutPressed()
	{
		// The strings must match the target views' _viewName values, as About does for AboutView.
		mediator.requestView( "About" );
	}
	
	
	public void onPlayerPressed()
	{
		mediator.requestView( "PlayerSelection" );
	}
	
	
	public void onWatcherPressed()
	{
		mediator.requestView( "WatcherSelection" );
	}
	
//***********************************************************************
// Helper methods
//***********************************************************************	
	protected void _setButtonsEnabled( bool isEnabled )
	{
		watcherBtn.GetComponent<CanvasGroup>().interactable = isEnabled;
		playerBtn.GetComponent<CanvasGroup>().interactable = isEnabled;
	}
	
//***********************************************************************
// Accessors
//***********************************************************************
	public HomeMediator mediator
	{
		get{ return (HomeMediator)_mediator;}
	}
}
