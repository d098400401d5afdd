/*
 * Makes an object gaze-selectable. Pointer enter and exit, registered on its EventTrigger in
 * Awake, start and reset a focus timer. After 1.5 seconds of unbroken focus, the object invokes
 * every Select entry on that trigger. An optional TimeImage child scales with focus progress, and
 * an optional SpriteRenderer takes a highlight tint.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class VRInteractableScript : MonoBehaviour {

    private const float _optimalDistance = 3f;
	private const float _focusToInteractTime = 1.5f;
	
	public Color highlitColor;

    public bool sphericalOrientation;
    public bool onSpriteRenderer;
	
	protected float _focusTime;
	protected bool _isFocused;
	protected Transform _timeVisual;
	protected EventTrigger _events;

    void Awake()
    {
        // Optional child; every use checks it first.
        _timeVisual = transform.Find("TimeImage");
		_events = GetComponent<EventTrigger>();


        EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
			// Listeners are appended to the trigger list, so entries set up in the inspector stay
			// and still fire.
			entry.callback.AddListener( ( eventData ) => { focusedOnObject(); } );
		_events.triggers.Add(entry);

		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerExit;
			entry.callback.AddListener( ( eventData ) => { objectOutOfFocus(); } );
		_events.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
          entry.callback.AddListener( ( eventData ) => { focusedTapOnObject(); } );
        _events.triggers.Add(entry);
    }

    void Start()
    {
        // relocate to optimal distance from camera

        if (sphericalOrientation)
        {
            // Normalizing places the object 3 units from the world origin along its current
            // direction, e.g. (0,0,10) becomes (0,0,3).
            transform.position = transform.position.normalized * _optimalDistance;

            // LookRotation faces the camera; the added 180-degree turn about up points the
            // object's forward axis away from it.
            transform.rotation = Quaternion.LookRotation(Camera.main.transform.position - transform.position) * Quaternion.AngleAxis(180, Vector3.up);
        }
		_focusTime = 0;
    }

    void Update()
    {
        if (_isFocused) 
        {
			_focusTime += Time.deltaTime;
			// Firing clears focus, so a held gaze fires once until the pointer exits and
			// re-enters.
			if (_focusTime > _focusToInteractTime)
			{
				_focusTimeReached();
			}
            
            if (_timeVisual)
            {
                // Fraction of the hold time, e.g. 0.75 s of 1.5 s gives scale 0.5.
                _timeVisual.localScale = Vector3.one * (_focusTime/_focusToInteractTime); 
            }
		}
    }

    public void focusedOnObject()
    {
	    _isFocused = true;

        if (onSpriteRenderer)
            transform.GetComponent<SpriteRenderer>().color = highlitColor;
    }

    public void objectOutOfFocus()
    {
        _isFocused = false;

		_focusTime = 0;
        if (_timeVisual)
        {
		    _timeVisual.localScale = Vector3.zero; 
        }

        if (onSpriteRenderer)
            transform.GetComponent<SpriteRenderer>().color = Color.white;
    }

    public void focusedTapOnObject()
    {

    }

	protected void _focusTimeReached()
	{
		_focusTime = 0;
		_isFocused = false;

		if (_timeVisual)
			_timeVisual.localScale = Vector3.zero;

		foreach (EventTrigger.Entry e in _events.triggers)
        {
			// Select handlers receive null event data.
			if (e.eventID == EventTriggerType.Select)
				e.callback.Invoke(null);
		}
	}
}
