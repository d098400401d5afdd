/*
 * Defines the notification names passed through the facade. They are grouped by view and VR state,
 * scene loading, canvas visibility, player selection, video control, UI overlays and web
 * downloads. Senders and listeners match on each constant's string value, so two constants must
 * never share a value.
 */
using UnityEngine;

public class Notifications {

	public const string VR_STATE_UPDATE 		= "vrStateUpdate";
	public const string EXIT_CURRENT_VIEW 		= "exitCurrentView";
	public const string SWITCH_VIEW 			= "switchView";
	public const string SET_INITIAL_VIEW 		= "setInitialView";
	
	public const string LOAD_SCENE_BY_NAME		= "loadSceneByName";
	public const string SCENE_LOADED 			= "sceneLoaded";

	public const string DISABLE_VIEW_CANVAS 	= "disableViewCanvas";
	public const string ENABLE_VIEW_CANVAS 		= "enableViewCanvas";

	public const string PLAYER_1_SELECTED 		= "player1Selected";
	public const string PLAYER_2_SELECTED 		= "player2Selected";
	public const string PLAYER_3_SELECTED 		= "player3Selected";
	public const string AUDIO_BG_MUTED 			= "audioBGMuted";

	public const string VIDEO_HAS_STARTED 		= "videoHasStarted";

	/// <summary>
	/// Video control names; each value is the constant name in camel case.
	/// </summary>
	public const string VIDEO_START				= "videoStart";
	public const string VIDEO_PLAY 				= "videoPlay";
	public const string VIDEO_RESUME 			= "videoResume";
	public const string VIDEO_REWIND			= "videoRewind";
	public const string VIDEO_STOP 				= "videoStop";
	public const string VIDEO_PAUSE 			= "videoPause";
	public const string VIDEO_IS_READY 			= "videoIsReady";
	public const string VIDEO_LOAD 				= "videoLoad";

	public const string UI_SHOW_PAUSE 			= "uiShowPause";
	public const string UI_COVER_VISIBLE		= "uiCoverVisible";
	public const string UI_SHOW_VIDEO_END 		= "uiShowVideoEnd";

	/// <summary>
	/// Download and connectivity names; several values are shortened or differ from the constant
	/// name, e.g. WEB_DOWNLOAD_PROGRESS is webDownloadsRemaining, so trace listeners by the string
	/// value.
	/// </summary>
	public const string WEB_INITIAL_DOWNLOADS_COMPLETE 	= "webInitDownloadComp";
	public const string WEB_DOWNLOAD_QUEUED				= "webDownloadQueued";
	public const string WEB_DOWNLOAD_PROGRESS 			= "webDownloadsRemaining";
	public const string WEB_DOWNLOADS_ONGOING 			= "webDownloadsOngoing";
	public const string WEB_CONNECTION_STATE 			= "webConnectionState";
	public const string WEB_TEST_CONNECTION 			= "webTestConnection";
	public const string WEB_CONNECTION_TEST_COMPLETE 	= "webTestComplete";
	public const string WEB_CANCEL_DOWNLOAD				= "webCancelDownload";

 }
