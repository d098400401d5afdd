/*
 * Plays a trailer through a child YoutubeVideo after a connection check. initTrailerView runs once
 * per opening, guarded by _initStarted. It fades in the background and a looping loading ring,
 * then starts a coroutine that requests a fixed URL. On success it mutes background audio through
 * the mediator and starts the trailer; on failure it shows the no-connection sprite.
 * exitTrailerView undoes this and clears _initStarted so the view can open again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class WatchTrailer : BaseView
{
	private const string MEDIATOR_NAME = "WatchTrailerMediator";

	public WatchTrailerMediator mediator { get { return (WatchTrailerMediator)_mediator; } }

	public Sprite noConnectionSprite;
	public Sprite loadingSprite;

	protected YoutubeVideo _youtubeVideo;
	protected Image _bgImage;
	protected Image _loadingImage;
	protected RectTransform _backBtn;

	protected bool _isConnected;
	protected bool _initStarted;

	private void Awake()
	{
		_bgImage = GetComponent<Image>();
		_youtubeVideo = GetComponentInChildren<YoutubeVideo>();
		// Depends on child order: index 2 is the loading image and index 3 the back button.
		_loadingImage = transform.GetChild(2).GetComponent<Image>();
		_backBtn = transform.GetChild(3) as RectTransform;
	}

	// Use this for initialization
	void Start()
	{
		_mediator = _createMediator<WatchTrailerMediator>(MEDIATOR_NAME);
	}

	public void initTrailerView()
	{
		if(!_initStarted)
		{
			_initStarted = true;
			_isConnected = false;
			_loadingImage.sprite = loadingSprite;

			_bgImage.DOFade(1.0f,tweenTime);
			_loadingImage.GetComponent<CanvasGroup>().DOFade(1.0f,0.25f);
			_fillRing();

			StartCoroutine(_testInternet());
		}
	}

	public void exitTrailerView()
	{
		_bgImage.DOFade(0.0f,0.25f);
		_loadingImage.GetComponent<CanvasGroup>().DOFade(0.0f,0.25f);
		_backBtn.DOAnchorPosY(100.0f,tweenTime);
		_youtubeVideo.stopTrailer();
		_initStarted = false;
		mediator.notifyBGAudioMuted(false);
	}

	/// <summary>
	/// _fillRing and _emptyRing call each other from OnComplete, filling clockwise and emptying
	/// counterclockwise over 1 s each. Once _youtubeVideo.isLoading is false, the loading image
	/// fades out instead.
	/// </summary>
	protected void _fillRing()
	{
		if(_youtubeVideo.isLoading)
		{
			_loadingImage.transform.GetChild(0).GetComponent<Image>().fillClockwise = true;
			_loadingImage.transform.GetChild(0).GetComponent<Image>().DOFillAmount(1.0f,1.0f).OnComplete(
				delegate 
				{
					_emptyRing();
				});
		}
		else
		{
			_loadingImage.GetComponent<CanvasGroup>().DOFade(0.0f,0.25f);
		}
	}

	protected void _emptyRing()
	{
		_loadingImage.transform.GetChild(0).GetComponent<Image>().fillClockwise = false;
		_loadingImage.transform.GetChild(0).GetComponent<Image>().DOFillAmount(0.0f,1.0f).OnComplete(
			delegate 
			{
				_fillRing();
			});
	}

	protected void _showNoConnection()
	{
		_youtubeVideo.noConnection();
		_loadingImage.sprite = noConnectionSprite;
		_loadingImage.GetComponent<CanvasGroup>().DOFade(1.0f,tweenTime);
	}

	protected IEnumerator _testInternet()
	{
		_isConnected = false;
		WWW testWeb = new WWW("https://youtube.com");
		yield return testWeb;
	    string error = testWeb.error;
	    _isConnected = (error == null);
	    testWeb.Dispose();

		if(!_isConnected)
		{
			_showNoConnection();
		}
		else
		{
			mediator.notifyBGAudioMuted(true);
			_youtubeVideo.startTrailer();
		}

		// The back button slides in to -50 whatever the result; exitTrailerView moves it back to
		// 100.
		_backBtn.DOAnchorPosY(-50.0f,tweenTime);
		yield return null;
	}
}
