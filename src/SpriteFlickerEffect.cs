/*
 * Makes a CanvasGroup flicker at random moments. Update counts down a random delay, then the
 * coroutine flips alpha between 1 and 0.5 three or four times with 0.04–0.1 second gaps. _reset
 * then restores full alpha and picks a new delay of 1–4 seconds.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof (CanvasGroup))]
public class SpriteFlickerEffect : MonoBehaviour {
	protected CanvasGroup _canvas;
	protected float _remaining;
	protected int _flickerCount;
	protected bool _isFlickering;
	protected float _timeToFlicker = 3.0f;

	private void Awake()
	{
		_canvas = GetComponent<CanvasGroup>();
		_timeToFlicker = Random.Range (0.5f, 1.5f);
		_remaining = _timeToFlicker;
	}

	private void Update()
	{
		if(!_isFlickering)
		{
			_remaining -= Time.deltaTime;

			if(_remaining < 0)
				_startFlicker();
		}
	}

	private void OnEnable()
	{
		// Only a flicker cut short by a disable is reset, so the first enable keeps Awake's delay.
		if(_isFlickering)
			_reset();
	}

		//protected methods
		protected void _startFlicker(){
			_isFlickering = true;
			// The integer Random.Range excludes its maximum, so this gives 3 or 4.
			_flickerCount = Random.Range(3,5);
			StartCoroutine("_flicker");
		}
	
		protected IEnumerator _flicker()
		{
			while(_flickerCount > 0)
			{
				_canvas.alpha = flippedAlpha;
				_flickerCount -= 1;
				yield return new WaitForSeconds(Random.Range(0.04f, 0.1f));
			}

			_reset();
		}
	
	protected void _reset()
	{
		_timeToFlicker = Random.Range (1f, 4.0f);
		_remaining = _timeToFlicker;
		_isFlickering = false;
		_canvas.alpha = 1.0f;
	}

	protected float flippedAlpha{
		get{
			// Any alpha below 1 becomes 1, and full alpha becomes 0.5.
			return (_canvas.alpha < 1) ? 1 : 0.5f;
		}
	}
}
