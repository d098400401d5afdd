/*
 * Checks for a network connection by requesting a fixed URL in a coroutine, then shows or hides a
 * modal warning popup based on the result. Each result is stored in
 * GlobalAppVariables.s_InternetConnected and reported to the mediator. testInternet starts a check
 * only when none is running. Before the first successful check, dismissing the popup only shrinks
 * it and runs the check again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class InternetWarning : BaseView
{
	protected const string MEDIATOR_NAME = "InternetWarningMediator";

	public InternetWarningMediator mediator { get { return (InternetWarningMediator)_mediator; } }

	protected bool _isConnected;
	protected bool _initialTestComplete;
	protected bool _webTestOngoing;

	public Button modal;
	public RectTransform popup;

	// Use this for initialization
	void Start()
	{
		_mediator = _createMediator<InternetWarningMediator>(MEDIATOR_NAME);
		gameObject.SetActive(false);
		_initialTestComplete = false;
	}

	/// <summary>
	/// After the first success the warning just closes; before it, the popup shrinks and a new
	/// check starts when the scale tween ends, reopening the warning if still offline.
	/// </summary>
	public void dismissWarning()
	{
		if(_initialTestComplete)
		{
			_hideInternetWarning();
		}
		else
		{
			popup.DOScale(0.0f,0.25f).OnComplete(
				delegate 
				{
					StartCoroutine(_testInternet());
				});
		}
	}

	public void testInternet()
	{
		if(!_webTestOngoing)
		{
			_webTestOngoing = true;
			gameObject.SetActive(true);
			StartCoroutine(_testInternet());
		}
	}

	protected IEnumerator _testInternet()
	{
		_isConnected = false;
		WWW testWeb = new WWW("https://www.google.com");
		yield return testWeb;
	    string error = testWeb.error;
	    // Only a null error counts as connected; any error text means offline.
	    _isConnected = (error == null);
	    testWeb.Dispose();

		if(!_isConnected)
		{
			_showInternetWarning();
		}
		else
		{
			_hideInternetWarning();

			if(!_initialTestComplete)
			{
				_initialTestComplete = true;
			}
		}
		GlobalAppVariables.s_InternetConnected = _isConnected;
		mediator.notifyWebTestComplete();
		// Cleared last, so testInternet calls made while the request is pending are ignored.
		_webTestOngoing = false;
		yield return null;
	}

	protected void _showInternetWarning()
	{
		modal.interactable = true;
		modal.GetComponent<CanvasGroup>().DOFade(1.0f,0.25f);
		popup.DOScale(1.0f,0.25f);
	}

	protected void _hideInternetWarning()
	{
		modal.GetComponent<CanvasGroup>().DOFade(0.0f,0.25f);
		popup.DOScale(0.0f,0.25f).OnComplete(
			delegate 
			{
				// Deactivation waits for the shrink tween so the popup finishes animating first.
				modal.interactable = false;
				gameObject.SetActive(false);
			});
	}
}
