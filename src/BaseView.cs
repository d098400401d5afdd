/*
 * Provides the common show and hide behaviour for screens built on a CanvasGroup. tweenIn
 * activates the object, lets the subclass reset its layout through _setupInitialView and then
 * plays _tweenIn. tweenOut plays _tweenOut, whose fade completion resets objects and deactivates
 * the view. Subclasses override the protected hooks, and the base versions slide horizontally
 * while fading.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class BaseView : BaseViewComponent
{
	public static GUIVideoPlayer 		sceneMoviePlayer;	
	/// <summary>
	/// Shared duration in seconds for all view tweens, also used by subclasses for their inner
	/// animations.
	/// </summary>
	public static readonly float		tweenTime				= 0.3f;
	protected CanvasGroup				_canvas;
	protected bool						_retainActiveState				= false;
	protected bool						_viewInFocus					= false;
	
	protected string					_parentView						= "Home";
	protected string					_viewName						= "Base";
	
	
	void Awake()
	{
		_viewInFocus	= false;
		_canvas			= GetComponent<CanvasGroup>();
	}
	
	//***********************************************************************
	// tween methods
	//***********************************************************************
	public Tween tweenOut()
	{
		return _tweenOut();
	}
	
	
	public Tween tweenIn()
	{
		// The object is activated and laid out before _tweenIn, so the returned tween starts from
		// the reset state.
		setActive( true );
		_setupInitialView();
		return _tweenIn();
	}
		
	//***********************************************************************
	// protected methods
	//***********************************************************************
	protected virtual Tween _tweenIn()
	{
		_canvas.DOFade( 1, tweenTime ).OnComplete(()=>{
			postViewPresented();
		});
		// Default entry slides to local x 0 and marks focus only once the fade ends; the returned
		// tween is the slide, not the fade.
		return rectTrans.DOLocalMoveX( 0, tweenTime );
	}
	
	
	protected virtual Tween _tweenOut()
	{
		_viewInFocus = false;
		
		_canvas.DOFade( 0, tweenTime ).OnComplete(()=>{
			_resetObjectsOnHide();
			setActive( false );
		});
		// Default exit moves 2000 units left while fading; deactivation waits for the fade.
		return rectTrans.DOLocalMoveX( -2000, tweenTime );
	}
	
	
	protected virtual void _resetObjectsOnHide() {}

	
	protected virtual void _setupInitialView() {}
	
	
	public virtual void postViewPresented()
	{
		_viewInFocus = true;
	}
	
	
	public void requestHomeView()
	{
		// Uses the same name HomeView stores in _viewName.
		_mediator.requestView( "Home" );
	}
	
	
	public void setActive( bool pActive )
	{
		// With retainActiveState set, setActive(false) leaves the object active, so after
		// _tweenOut it stays active but faded to 0.
		base.transform.gameObject.SetActive( pActive || _retainActiveState );
	}
	
	//***********************************************************************
	// accessors
	//***********************************************************************
	public bool retainActiveState
	{
		get{ return _retainActiveState; }
		set{ _retainActiveState = value; }
	}
	
	
	public RectTransform rectTrans
	{
		get { return base.transform as RectTransform; }
	}
	
	
	public string viewName
	{
		get{ return _viewName; }
	}
	
	
	public string parentView
	{
		get{ return _parentView; }
	}
	
	
	public bool isInFocus
	{
		get{ return _viewInFocus; }
		set{ _viewInFocus = value; }
	}
}
