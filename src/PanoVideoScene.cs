/*
 * Builds and runs the panoramic video scene. Awake picks the VR or 360 UI prefab from
 * s_IsVREnabled, configures Cardboard, creates the mediator, and points the AVPro MediaPlayer at a
 * cached file that the mediator names. It then either sets up the separate spatial audio decoder
 * or deactivates it. Media player events move _videoState forward, and resumeVideo, pauseVideo and
 * restartVideo each check that state before acting. In VR mode a tap while playing pauses the
 * video and asks the mediator for the pause UI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// This handles loading all the cardboard compatible objects into the scene
/// Manages the state and lifecycle of the scene
/// </summary>
public class PanoVideoScene : BaseViewComponent {
	//Provide View A reference to the mediator
	private const string MEDIATOR_NAME = "PanoVideoMediator";

	//member fields
	protected EVideoState _videoState;
	/// <summary>
	/// Set when resume is asked for before the video is Ready, so that FirstFrameReady plays
	/// instead of pausing.
	/// </summary>
	protected bool _autoPlay;
	/// <summary>
	/// When true, sound comes from audioDecoder, and the player's own audio is muted on each
	/// resume.
	/// </summary>
	protected bool _tbeAudio;
	protected RenderHeads.Media.AVProVideo.MediaPlayer _mediaPlayer;
	protected Cardboard _cardboard;
	protected Transform _360sphere;
	protected VideoUI _videoUI;

	public TBE.TBSpatDecoder audioDecoder;
	
	public CardboardReticle cardboardReticle;

	public Transform _vrUI;
	public Transform _360UI;
	public Transform worldSphere;
	
	private void Awake() 
	{
		// Relies on child order: child 1 holds Cardboard, child 2 is the sphere, and the sphere's
		// child 1 holds the MediaPlayer.
		_cardboard = transform.GetChild(1).GetComponent<Cardboard>();
		_360sphere = transform.GetChild(2);

		Transform ui;

		// The UI prefab is chosen once here, so changing s_IsVREnabled later does not swap it.
		if(GlobalAppVariables.s_IsVREnabled)
			ui = Instantiate(_vrUI, new Vector3(0, 0, 0), Quaternion.identity);
		else
			ui = Instantiate(_360UI, new Vector3(0, 0, 0), Quaternion.identity);

		_videoUI = ui.GetComponent<VideoUI>();

		//do not destroy cardboard, just set reference to it
		_updateCardboardVRState();

		//set state
		_videoState = EVideoState.Loading;
		_autoPlay = false;

		//video fields are set by restoring state data
		_mediator = _createMediator<PanoVideoMediator>(MEDIATOR_NAME);
		_mediaPlayer = _360sphere.GetChild(1).GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
		_mediaPlayer.Events.AddListener(mediaPlayerEvent);
		// The path joins the cache folder with the mediator's file name, so the mediator must be
		// created before this line.
		_mediaPlayer.m_VideoPath = URLVideoManager.cachePath + mediator.getVideoFileName();
		_mediaPlayer.m_VideoLocation = RenderHeads.Media.AVProVideo.MediaPlayer.FileLocation.AbsolutePathOrURL;

		// Read once from the URLVideoManager singleton; every later audio branch in this class
		// uses this cached value.
		_tbeAudio = URLVideoManager.instance.currentPlayerHasSeparateAudio;

		if(_tbeAudio)
		{
			audioDecoder.enableFocus(true, true);
			audioDecoder.offFocusLevel = 0.3f;
			audioDecoder.streamingAsset = mediator.getAudioFileName(); 
		}
		else
		{
			// Without separate audio the decoder object is disabled, and the video's own track
			// plays unmuted.
			audioDecoder.gameObject.SetActive(false);
		}
	}
	
	//lifecycle methods
	private void Start() 
	{
		if(GlobalAppVariables.s_IsVREnabled)
		{
			// In VR the UI moves under the sphere.
			_videoUI.transform.SetParent(_360sphere);
		}

		mediator.setTargetView("PlayerSelection");
	}
	
	private void Update() 
	{
		if(GlobalAppVariables.s_IsVREnabled)
		{
			if(Input.GetMouseButtonDown(0))
			{
				_handleVRInputForCurrentState();
			}
		}
	}

	//event handlers
	public void mediaPlayerEvent(RenderHeads.Media.AVProVideo.MediaPlayer pPlayer, RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType pEventType)
	{
		switch(pEventType)
		{
		// Ready only records the state; playback is started by resumeVideo or by the
		// FirstFrameReady branch.
		case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.ReadyToPlay:
			_videoState = EVideoState.Ready;
			break;
		case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FinishedPlaying:
			_videoState = EVideoState.Finished;
			mediator.requestPauseUI();
			break;
		// The first frame is shown, then any resume request stored earlier in _autoPlay is
		// honoured; otherwise the video is held paused on that frame.
		case RenderHeads.Media.AVProVideo.MediaPlayerEvent.EventType.FirstFrameReady:
			mediator.notifyVideoIsReady();
			if(_autoPlay)
				resumeVideo();
			else
				pauseVideo();
			break;
		}
	}

	//public methods
	public void resumeVideo()
	{
		// Relies on EVideoState order, where states from Ready onward count as playable; an
		// earlier state such as Loading only sets _autoPlay.
		if(_videoState >= EVideoState.Ready)
		{
			_mediaPlayer.Play();

			if(_tbeAudio)
			{
				audioDecoder.play();
				_mediaPlayer.Control.MuteAudio(true);
			}

			_videoState = EVideoState.Playing;
		}
		else
		{
			_autoPlay = true; 
		}

		// Runs whether playback started or was deferred, fading this object's AudioSource to
		// silence over one second before stopping it.
		if(GetComponent<AudioSource>().volume > 0)
		{
			GetComponent<AudioSource>().DOFade(0, 1).OnComplete(()=>
			{
				GetComponent<AudioSource>().Stop();
			});
		}

		if(GlobalAppVariables.s_IsVREnabled)
		{
			cardboardReticle.allowCursorInvisible();
		}
	}
	
	public void pauseVideo()
	{
		// Skips the player and decoder when already paused, but the VR cursor is still made
		// visible below.
		if(_videoState != EVideoState.Paused)
		{
			_mediaPlayer.Pause();

			if(_tbeAudio)
			{
				audioDecoder.pause();
			}

			_videoState = EVideoState.Paused;
		}

		if(GlobalAppVariables.s_IsVREnabled)
		{
			cardboardReticle.ensureCursorVisible();
		}
	}
	
	/// <summary>
	/// While Loading, the player is started instead of rewound.
	/// </summary>
	public void restartVideo()
	{
		//don't permit restart if in middle of opening the video
		if(_videoState != EVideoState.Loading)
		{
			//Resets the video to the starting frame, and continues playing if it was upon the call
			_mediaPlayer.Rewind(false);

			// Stop followed by play restarts the separate audio from its beginning together with
			// the rewind.
			if(_tbeAudio)
			{
				audioDecoder.stop();
				audioDecoder.play();
			}
		}
		else
		{
			_mediaPlayer.Start();
		}
	}
	
	public void exitScene()
	{
		if(_tbeAudio)
		{
			audioDecoder.stop();
		}
		
		mediator.requestSceneLoad(GameConstants.SCENE_HOME_SCREEN);
	}

	//used for checking canvas raycaster components
	public void update360InputState()
	{
		// Only the first EventSystem found is changed: gaze input is on in VR and pointer input is
		// on otherwise.
		EventSystem[] eventSystems = UnityEngine.Object.FindObjectsOfType<EventSystem>();

		if(eventSystems.Length > 0)
		{
			eventSystems[0].transform.GetComponent<GazeInputModule>().enabled = GlobalAppVariables.s_IsVREnabled;
			eventSystems[0].transform.GetComponent<PointerInputModule>().enabled = !GlobalAppVariables.s_IsVREnabled;
		}
	}

	//called once the enter gaze ui has ceased
	public void startTimer()
	{
		_videoUI.startTimer();
	}
	
	//protected methods
	protected void _handleVRInputForCurrentState()
	{	
		// Taps in any state other than Playing are ignored.
		if(_videoState == EVideoState.Playing)
		{
			pauseVideo();
			mediator.requestPauseUI();
		}
	}
	
	//protected methods
	protected void _updateCardboardVRState()
	{
		_cardboard.VRModeEnabled = GlobalAppVariables.s_IsVREnabled;
		_cardboard.EnableSettingsButton = GlobalAppVariables.s_IsVREnabled;
		CardboardHead head = _cardboard.transform.Find("Head").GetComponent<CardboardHead>();
		head.trackPosition = false;
		head.trackRotation = true;

		// The reticle is found by name under Camera.main and shown only in VR.
		GameObject reticle = Camera.main.transform.Find ("CardboardReticle").gameObject;
		reticle.SetActive (GlobalAppVariables.s_IsVREnabled);

		update360InputState();
	}
	
	/// <summary>
	/// Casts the base _mediator created in Awake, so it is valid only after Awake has run.
	/// </summary>
	public PanoVideoMediator mediator
	{
		get
		{
			return (PanoVideoMediator)_mediator;
		}
	}
}
