/*
 * Drives a tabbed about screen whose four subviews, one per EViewState, slide horizontally past
 * each other. Button handlers set _targetState and the _switchTabs and _updateTabButtons flags,
 * then call _transitionToState. That method restyles or hides the footer and picks a forward or
 * backward slide from the enum order. When the slide tween ends, _transitionComplete runs
 * leave-hooks for the old state, commits _state, runs enter-hooks for the new one and clears
 * _isTransitioning, which the input handlers check first. Separately, each frame a scrollbar value
 * sets the vertical offset of a rich-text block whose tagged links open web pages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class AboutView : BaseView
{
							private const string 			MEDIATOR_NAME				= "AboutMediator";
							
	/// <summary>
	/// The numeric order sets the slide direction: a target with a higher value than the current
	/// state slides in from the right, and a lower one from the left. COUNT sizes _subviewRects,
	/// and AboutNerve must stay at 0 because _setupInitialView treats index 0 as the visible start
	/// page.
	/// </summary>
	public enum EViewState
	{
		AboutNerve,
		Posters,
		AboutFilm,
		WatchTrailer,
		
		COUNT
	};
	
	/// <summary>
	/// The view is pre-scaled to this before showing so _tweenIn shrinks it to 1; _tweenOutScale is
	/// the size it shrinks to while fading out.
	/// </summary>
	protected const float			_tweenStartScale			= 1.25f;
	protected const float			_tweenOutScale				= 0.75f;
	
	public Sprite					selectedTabSprite;
	public Sprite					normalTabSprite;
	public Scrollbar				aboutFilmScrollbar;
	
	public Color					selectedTextColor;
	public Color					normalTextColor;
	
	public RectTransform			closeButton;
	public RectTransform			mainFooterTab;
	public RectTransform			proMeshText;
	
	/// <summary>
	/// Set when a slide starts and cleared in _postTransitionCheck or _tweenIn; while true, the
	/// button handlers drop input.
	/// </summary>
	protected bool					_isTransitioning			= false;
	/// <summary>
	/// One-shot flags read by _updateBottomTab: _updateTabButtons moves the highlight from
	/// _currentTab to _newTab, and _switchTabs toggles the footer's visibility and is cleared once
	/// applied.
	/// </summary>
	protected bool					_updateTabButtons			= false;
	protected bool					_switchTabs					= false;
	
	/// <summary>
	/// Slide distance, taken in Start from the AboutNerve subview width, so each slide moves a page
	/// by one full width.
	/// </summary>
	protected float					_transitionXDistance;
	
	private EViewState				_state;
	private EViewState				_targetState;
	
	protected Image					_currentTab;
	protected Image					_newTab;
	
	protected RectTransform[]		_subviewRects;
	protected Transform				_edgeMask;
	protected float					_bodyScrollerHeight;
	
	
//***********************************************************************
// MonoBehaviours
//***********************************************************************
	void Awake()
	{
		_viewName				= "About";
		_state					= EViewState.AboutNerve;
		
		// Fetched here as well as in BaseView.Awake, since the fades in _tweenIn and _tweenOut
		// need it.
		_canvas					= GetComponent<CanvasGroup>();
		
		// Slots follow the enum values so currentSubview can index the array by _state.
		_subviewRects			= new RectTransform[(int)EViewState.COUNT];
		_subviewRects[(int)EViewState.AboutNerve]	= transform.Find("AboutNerve") as RectTransform;
		_subviewRects[(int)EViewState.AboutFilm]	= transform.Find("AboutFilm") as RectTransform;
		_subviewRects[(int)EViewState.WatchTrailer] = transform.Find("WatchTrailer") as RectTransform;
		_subviewRects[(int)EViewState.Posters]		= transform.Find("Posters") as RectTransform;
		
		// The first footer child is the highlighted tab at start.
		_currentTab				= mainFooterTab.GetChild(0).GetComponent<Image>();
	}
	
	
	void Start()
	{
		_mediator				= _createMediator<AboutMediator>( MEDIATOR_NAME );
		_transitionXDistance	= _subviewRects[(int)EViewState.AboutNerve].rect.width;
		
		// Lays out the start page here as well, so the view is correct before any tweenIn call.
		_setupInitialView();
	}
	
	
	public void Update()
	{
		followScroll();
		
		if ( Input.GetKeyDown(KeyCode.Escape) )
			_androidBackButtonPressed();
	}
	
	
	protected void followScroll()
	{
		Vector3 newPos = proMeshText.localPosition;
		float maxHeight = 400;
		
		// Maps the scrollbar value to a y offset: value 0 gives y 140, 0.35 gives 0 and 1 gives
		// -260, so a larger value lowers the text.
		newPos.y = (0.35f - aboutFilmScrollbar.value) * maxHeight;
		
		proMeshText.localPosition = newPos;
	}
	
	
	public void onExitPressed()
	{
		// Back navigation within the view: Posters returns to AboutNerve, a backward slide since
		// its value is lower. WatchTrailer returns to AboutFilm and sets _switchTabs so the footer
		// hidden on entry is shown again. Any other page leaves the view through the mediator.
		switch( _state )
		{
			case EViewState.Posters:
				_targetState = EViewState.AboutNerve;
				_transitionToState();
				break;
			
			case EViewState.WatchTrailer:
				_switchTabs = true;
				_targetState = EViewState.AboutFilm;
				_transitionToState();
				break;
			
			default:
				mediator.requestPreviousView();
				break;
		}
		
		// Runs on every exit path, so trailer playback is stopped whether the view slides or
		// closes.
		mediator.requestVideoStop();
	}
	
	
	/// <summary>
	/// Escape, read in Update, is the Android back key; it acts as the close button but is ignored
	/// mid-slide.
	/// </summary>
	protected void _androidBackButtonPressed()
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		onExitPressed();
	}
	
	
	public void onPointerClick( BaseEventData pEvent )
    {
        PointerEventData pData = (PointerEventData)pEvent;
        TextMeshProUGUI pTextMeshPro = proMeshText.GetComponent<TextMeshProUGUI>();
        
        // FindIntersectingLink returns -1 when the pointer is over no link tag, and then nothing
        // opens.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink( pTextMeshPro, pData.position, pData.pressEventCamera );
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];

            string linkID = linkInfo.linkID.ArrayToString();
            // Link IDs are matched exactly; an unknown ID opens nothing, and webLinkPressed still
            // drops the click during a slide.
            switch( linkID )
            {
            	case "mpaa":
					webLinkPressed( "http://www.mpaa.org/" );
					break;
            	case "ratings":
					webLinkPressed( "http://filmratings.com/" );
					break;
            	case "parental":
					webLinkPressed( "http://www.parentalguide.org/" );
					break;
            	case "privacy":
					webLinkPressed( "http://www.studio.example/corporate/privacy/" );
					break;
            	case "terms":
					webLinkPressed( "http://www.studio.example/corporate/terms/" );
					break;
            }
        }
    }
	
	
	
	
	public void onDragInput( BaseEventData data )
	{
		PointerEventData pointerEventData = (PointerEventData) data;
		if (pointerEventData.delta.y != 0)
		{
			// The divisor turns pointer pixels into scrollbar units: a 30 pixel upward drag lowers
			// the value by 0.1.
			float moveValue = aboutFilmScrollbar.value += pointerEventData.delta.y / -300;
			if (moveValue >= -1 && moveValue <= 0)
			{
				aboutFilmScrollbar.value = moveValue;
			}
		}
	}
	
	//***********************************************************************
	// events
	//***********************************************************************
	public void onAboutNervePressed( Image buttonImage )
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		// The tapped button becomes _newTab and is highlighted by _updateBottomTab as the slide
		// starts.
		_updateTabButtons	= true;
		_newTab				= buttonImage;
		
		_targetState		= EViewState.AboutNerve;
		_transitionToState();
	}
	
	
	public void onAboutTheFilmPressed( Image buttonImage )
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		_updateTabButtons	= true;
		_newTab				= buttonImage;
		
		_targetState		= EViewState.AboutFilm;
		_transitionToState();
	}
	
	
	public void onWatchTrailerPressed()
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		_updateTabButtons	= true;
		// Entering the trailer page hides the footer through _switchTabs.
		_switchTabs			= true;
		
		_targetState		= EViewState.WatchTrailer;
		_transitionToState();
	}
	
	
	public void onPostersPressed()
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		// Posters is not a footer tab, so the current tab keeps its highlight.
		_updateTabButtons	= false;
					
		_targetState		= EViewState.Posters;
		_transitionToState();
	}
	
	
	public void onVideosPressed()
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		_updateTabButtons = false;
		// Opens an external page in the browser without changing state.
		Application.OpenURL( "http://mashable.com/2016/06/08/inside-the-hidden-world-of-nerve/#nwwSP81gkkqA" );
	}
	
	
	public void onOfficialSitePressed()
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		_updateTabButtons = false;
		Application.OpenURL( "http://www.film.example" );
	}
	
	
	public void webLinkPressed( string url )
	{
		// ignore input if we are in transition
		if ( _isTransitioning )
			return;
		
		Application.OpenURL( url );
	}
	
	//***********************************************************************
	// transitioning methods
	//***********************************************************************
	protected void _transitionToState()
	{
		// target state currently the same
		if ( _targetState == _state )
			return;
		
		// Set before any tween starts so clicks arriving during the slide are ignored.
		_isTransitioning = true;
		_updateBottomTab();
		
		// Example: AboutNerve (0) to AboutFilm (2) slides forward, and Posters (1) back to
		// AboutNerve (0) slides backward.
		if ( _targetState > _state )
			_transitionForwardToState();
		else
			_transitionBackwardToState();
	}
	

	// show or hide the footer tab and update the selected tab button
	protected void _updateBottomTab()
	{
		if ( _switchTabs )
		{
			// An active footer slides down to y -100 and is deactivated only after the tween, so
			// it stays visible while leaving. An inactive one is activated first so its slide up
			// to 0 can be seen.
			if ( mainFooterTab.gameObject.activeSelf )
				mainFooterTab.DOAnchorPosY( -100, 0.25f ).OnComplete( () => { mainFooterTab.gameObject.SetActive( false ); } );
			else
			{
				mainFooterTab.gameObject.SetActive( true );
				mainFooterTab.DOAnchorPosY( 0, 0.25f );
			}
			
			_switchTabs = false;
		}
		
		// update textual elements
		if ( _updateTabButtons )
		{
			_currentTab.sprite										= normalTabSprite;
			_currentTab.transform.GetChild( 0 ).GetComponent<Text>().color	= normalTextColor;
			
			_newTab.sprite 											= selectedTabSprite;
			_newTab.transform.GetChild( 0 ).GetComponent<Text>().color		= selectedTextColor;
			
			// The new tab becomes current so the next switch and _resetObjectsOnHide restyle the
			// right button.
			_currentTab												= _newTab;
		}
	}
	
	
	protected void _transitionForwardToState()
	{
		int targetIndex	= (int)_targetState;
		_hideCloseBtn();
		
		// The incoming page starts one width to the right and both pages move left together, so
		// the outgoing one ends one width off screen.
		_subviewRects[targetIndex].localPosition		= new Vector2( _transitionXDistance, 0 );
		_subviewRects[targetIndex].gameObject.SetActive( true );
		
		currentSubview.DOLocalMoveX( -_transitionXDistance, tweenTime );
		// Only the incoming tween reports completion; both use tweenTime, so they finish together.
		_subviewRects[targetIndex].DOLocalMoveX( 0, tweenTime ).OnComplete(()=>
		{
			_transitionComplete();
		});
	}
	
	
	protected void _transitionBackwardToState()
	{
		int targetIndex	= (int)_targetState;
		_hideCloseBtn();
		
		// Mirror of the forward slide: the incoming page enters from the left and the outgoing one
		// exits to the right.
		_subviewRects[targetIndex].localPosition		= new Vector2( -_transitionXDistance, 0 );
		_subviewRects[targetIndex].gameObject.SetActive( true );
		
		currentSubview.DOLocalMoveX( _transitionXDistance, tweenTime );
		_subviewRects[targetIndex].DOLocalMoveX( 0, tweenTime ).OnComplete(()=>
		{
			_transitionComplete();
		});
	}
	
	
	protected void _transitionComplete()
	{
		// currentSubview still points at the outgoing page here because _state changes only below.
		// The order deactivate, leave-hook, commit, enter-hook must be kept so each call reaches
		// the right page.
		currentSubview.gameObject.SetActive( false );
		_preTransitionCheck();
		
		_state					= _targetState;
		_updateTabButtons		= false;
		
		_postTransitionCheck();
		_showCloseBtn();
	}
	
	
	protected void _preTransitionCheck()
	{
		if ( _state == EViewState.Posters )
			currentSubview.GetComponent<PosterSlider>().tweenOutPosters();
		else if ( _state == EViewState.WatchTrailer )
		{
			currentSubview.GetComponentInChildren<WatchTrailer>().exitTrailerView();
			// Returns the close button to y 145, undoing the -100 offset applied on entering the
			// trailer page.
			closeButton.DOAnchorPosY( 145, tweenTime );
		}
	}
	
	
	protected void _postTransitionCheck()
	{
		if ( _state == EViewState.Posters )
			currentSubview.GetComponent<PosterSlider>().tweenInPosters();
		else if ( _state == EViewState.WatchTrailer )
		{
			closeButton.DOAnchorPosY( -100, tweenTime );
			currentSubview.GetComponentInChildren<WatchTrailer>().initTrailerView();
		}
		
		// Input reopens only after the enter hooks have run.
		_isTransitioning = false;
	}
	
	
	protected void _hideCloseBtn()
	{
		// Disabled at once and re-enabled only when _showCloseBtn's scale tween completes, so the
		// button cannot be clicked while animating.
		closeButton.GetComponent<Button>().interactable	= false;
		closeButton.DOScale( Vector3.zero, tweenTime );
	}
	
	
	protected void _showCloseBtn()
	{
		closeButton.DOScale( Vector3.one, tweenTime ).OnComplete(()=>
		{
			closeButton.GetComponent<Button>().interactable	= true;
		});
	}
	
	//***********************************************************************
	// AView methods
	//***********************************************************************
	protected override Tween _tweenIn()
	{
		// The fade's completion, not the returned scale tween, ends the transition guard and
		// reports the view as presented.
		_canvas.DOFade( 1, tweenTime ).OnComplete(()=>{
			_isTransitioning = false;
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
		// The returned tween scales to 0.75; the tab reset and deactivation wait for the fade to
		// finish.
		return rectTrans.DOScale( _tweenOutScale, tweenTime );
	}
	
	
	protected override void _resetObjectsOnHide()
	{
		// Clears the highlight so no stale tab shows later; _setupInitialView highlights the first
		// tab again.
		_currentTab.sprite									= normalTabSprite;
		_currentTab.transform.GetChild( 0 ).GetComponent<Text>().color	= normalTextColor;
	}
	
	
	protected override void _setupInitialView()
	{
		mainFooterTab.gameObject.SetActive( true );
		
		// Always restarts on the first page; the loop from 1 hides every other subview.
		_state									= EViewState.AboutNerve;
		
		currentSubview.anchoredPosition			= new Vector2(0, 0);
		currentSubview.gameObject.SetActive( true );
		
		for( int i = 1; i < _subviewRects.Length; i++ )
			_subviewRects[i].gameObject.SetActive( false );
		
		_currentTab												= mainFooterTab.GetChild( 0 ).GetComponent<Image>();
		_currentTab.sprite										= selectedTabSprite;
		
		mainFooterTab.DOAnchorPosY( 0, 0.25f );
		// Pre-scales to 1.25 so _tweenIn's scale to 1 settles the view into place.
		rectTrans.localScale									= Vector3.one * _tweenStartScale;
	}
	
	//***********************************************************************
	// accessors
	//***********************************************************************
	public RectTransform currentSubview
	{
		// Indexed by _state, so during a slide this is the page being left, not the target.
		get{ return _subviewRects[(int)_state]; }
	}
	
	
	public AboutMediator mediator
	{
		get { return (AboutMediator)_mediator; }
	}
}
