/*
 * Runs a horizontal poster carousel on a ScrollRect. Each arrow press queues a velocity boost that
 * the next Update applies once. Every frame, _checkImageHighlight finds the poster nearest the
 * _center marker, stores its sibling index in _slidePosition, and clears that poster's overlay
 * while showing the others'. Arrow colours and button state change only when that index changes.
 * Start sizes the cells from the viewport height.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PosterSlider : MonoBehaviour {
	public Color slideColor;
	public Color slideArrowColor;

	protected float _speedBoost;
	protected bool _addSpeedBoost;
	/// <summary>
	/// Both widths stay 1 until Start measures them.
	/// </summary>
	protected float _sliderButtonWidth = 1;
	protected float _posterWidth = 1;
	/// <summary>
	/// Starts on index 2, the same index tweenInPosters resets to.
	/// </summary>
	protected int _slidePosition = 2;

	protected RectTransform _posterContent;
	protected RectTransform _center;
	protected Poster[] _posters;
	protected RectTransform _leftButton;
	protected RectTransform _rightButton;
	protected ScrollRect _scrollRect;

	//Called before start
	private void Awake()
	{
		// Child order is fixed: scroll content under child 0, then left button, right button and
		// centre marker.
		_posterContent = transform.GetChild(0).GetChild(0) as RectTransform;
		_leftButton = transform.GetChild(1) as RectTransform;
		_rightButton = transform.GetChild(2) as RectTransform;
		_center = transform.GetChild(3) as RectTransform;
		_posters = _posterContent.GetComponentsInChildren<Poster>();
		_scrollRect = GetComponent<ScrollRect>();
	}

	//Use this for initialization
	private void Start () 
	{
		float h = _scrollRect.viewport.rect.height;
		// Cells keep a 0.657 width-to-height ratio; for example, a viewport 300 tall gives cells
		// 197.1 by 300.
		_posterContent.GetComponent<GridLayoutGroup>().cellSize = new Vector2(h*0.657f, h);
		_posterWidth = _posterContent.GetComponent<GridLayoutGroup>().cellSize.x;
		// Posters stay hidden until tweenInPosters shows them.
		_posterContent.gameObject.SetActive(false);
		
		_sliderButtonWidth = _leftButton.rect.width;
		_scrollRect.verticalNormalizedPosition = 0;
		
		_updateSlideArrows();
	}
	
	//Update is called once per frame
	void Update () 
	{
		if(_addSpeedBoost)
		{
			// The boost is added to the current x velocity once, and y velocity is zeroed;
			// clearing the flag lets the next press through.
			_scrollRect.velocity = new Vector2(_scrollRect.velocity.x + _speedBoost, 0);
			_addSpeedBoost = false;
		}

		_checkImageHighlight();
	}

	//public methods
	public void slideGroupLeft()
	{
		if(!_addSpeedBoost)
		{
			_addSpeedBoost = true;
			_speedBoost = 1000;

			// At the last index the scroll position is nudged to 0.99 before the boost applies.
			if (_slidePosition >= _posterContent.childCount - 1)
			{
				_scrollRect.horizontalNormalizedPosition = 0.99f;
			}
		}
	}

	public void slideGroupRight()
	{
		if(!_addSpeedBoost)
		{
			_addSpeedBoost = true;
			_speedBoost = -1000;

			if(_slidePosition == 0){
				_scrollRect.horizontalNormalizedPosition = 0.01f;
			}
		}
	}
		
	//Animations
	public void tweenInPosters()
	{
		// Needs at least three posters, or this index is out of range.
		_slidePosition = 2;
		_posters[_slidePosition].setOverlayVisible(false);
		_leftButton.DOAnchorPosX(0, BaseView.tweenTime);
		_rightButton.DOAnchorPosX(-_sliderButtonWidth, BaseView.tweenTime);
		_posterContent.gameObject.SetActive(true);
	}
	
	public void tweenOutPosters()
	{
		_leftButton.DOAnchorPosX(-_sliderButtonWidth, BaseView.tweenTime);

		_rightButton.DOAnchorPosX(0, BaseView.tweenTime)
			.OnComplete(()=>
			{
				_posterContent.gameObject.SetActive(false);
			});
	}
	
	//protected methods
	protected void _updateSlideArrows()
	{
		// At an end, the button takes slideColor and its arrow takes slideArrowColor; otherwise
		// the two colours are swapped.
		_leftButton.GetComponent<Image>().color = _slidePosition <= 0 ? slideColor : slideArrowColor;
		_rightButton.GetComponent<Image>().color = _slidePosition >= _posters.Length - 1 ? slideColor : slideArrowColor;
		_leftButton.GetChild(0).GetComponent<Image>().color = _slidePosition <= 0 ? slideArrowColor : slideColor;
		_rightButton.GetChild(0).GetComponent<Image>().color = _slidePosition >= _posters.Length - 1 ? slideArrowColor : slideColor;
		_leftButton.GetComponent<Button>().interactable = _slidePosition > 0; 
		_rightButton.GetComponent<Button>().interactable = _slidePosition < _posters.Length - 1;
	}
	
	protected void _checkImageHighlight()
	{
		int previousPos = _slidePosition;

		foreach(Poster poster in _posters)
		{
			// Positions are compared in this slider's local space.
			Vector3 relative = transform.InverseTransformPoint(poster.selfRect.position);

			float distFromCenter = relative.x - transform.InverseTransformPoint(_center.position).x;

			// A poster counts as centred within half a cell either side; with 197.1-wide cells
			// that means within ±98.55.
			if(distFromCenter < _posterWidth * 0.5f && distFromCenter > _posterWidth * -0.5f)
			{
				_slidePosition = poster.transform.GetSiblingIndex();
				poster.setOverlayVisible(false);
			}
			else
			{
				poster.setOverlayVisible(true);
			}
		}

		if(previousPos != _slidePosition)
		{
			_updateSlideArrows();
		}
	}
}
