/*
 * A thumbnail button for one video. setVideo stores the data, loads the thumbnail from the
 * documents folder and shows the new-video badge. Pressing play reports this button to the shared
 * static watcherView, which must be assigned first. Awake expects the parent to hold a CanvasGroup
 * whose second and third children are the preview image and the badge.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WatcherSelectorButton : Button {

	public static WatcherSelectionView watcherView;

	protected VideoData _videoData;
	protected CanvasGroup _canvas;
	protected Image _previewImage;
	protected RectTransform _newIndicator;
	protected Vector3 _startPos;

	public RectTransform rootTrans;

	protected override void Awake()
	{
		base.Awake();
		_canvas = transform.parent.GetComponent<CanvasGroup>();
		rootTrans  = _canvas.transform as RectTransform;
		_previewImage = rootTrans.GetChild(1).GetComponent<Image>();
		_newIndicator = rootTrans.GetChild(2) as RectTransform;
	}

	public void updateStartPosition()
	{
		_startPos = rootTrans.localPosition;
	}
	

	public void setVideo(VideoData pVideo)
	{
		_videoData = pVideo;
		
		// The preview is hidden when no thumbnail file exists, since convertToSprite returns null
		// then.
		Sprite s = SpriteUtil.convertToSprite(URLVideoManager.documentsPath + _videoData.formattedThumbName());
		if(s!=null) {
			_previewImage.gameObject.SetActive(true);
			_previewImage.sprite = s;
		}
		else {
			_previewImage.gameObject.SetActive(false);
		}

		updateNewIndicator();
	}

	public void updateNewIndicator()
	{
		_newIndicator.gameObject.SetActive(_videoData.isNew);
	}

	public void onPlayPressed()
	{
		watcherView.setAsSelected(this);
	}

	public Tween tweenIntoPosition(float tweenTime)
	{
		_startPos = rootTrans.localPosition;
		// Starts 1000 units right of its current spot and slides back to it over tweenTime.
		rootTrans.localPosition = new Vector3(_startPos.x + 1000, _startPos.y, _startPos.z);
		return rootTrans.DOLocalMove(_startPos, tweenTime);
	}

	public string streamSource {
		get {
			return _videoData.absolutePath;
		}
	}

}
