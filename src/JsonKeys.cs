/*
 * Holds the string keys used to read a JSON manifest: its version, per-player video lists,
 * platform identifiers, and per-video fields such as folders, file names, title, audio track and
 * platform. Readers and writers must use these exact strings to match manifest fields.
 */
using UnityEngine;

public class JSONKeys {

	public const string MANIFEST_VERSION = "version";
	public const string PLAYER_1_DATA 	= "player1vid";
	public const string PLAYER_2_DATA 	= "player2vid";
	public const string PLAYER_3_DATA 	= "player3vid";

	public const string PLATFORM_IOS 			= "ios";
	public const string PLATFORM_IOS6 			= "ios6";
	public const string PLATFORM_ANDROID 		= "android";
	public const string PLATFORM_GEARVR 		= "gearvr";
	public const string PLATFORM_ANDROID_LOWRES = "androidlowres";
	public const string PLATFORM_ANY 			= "any";

	/// <summary>
	/// Keys for fields of a single video entry, plus the manifest's root URL.
	/// </summary>
	public const string TRAILER_LINK 			= "trailer";
	public const string ROOT_URL 				= "rootURL";
	public const string VIDEO_TITLE 			= "title";
	public const string VIDEO_FOLDER 			= "videoFolder";
	public const string VIDEO_THUMB_FOLDER 		= "thumbFolder";
	public const string VIDEO_FILE 				= "videoFile";
	public const string VIDEO_THUMB_FILE 		= "thumbFile";
	public const string VIDEO_AUDIO_TRACK 		= "audioTrack";
	public const string VIDEO_PLATFORM 			= "platform";

	public const string WATCHER_PLAYER_VIDEOS 	= "watcherVideos";
	public const string BG_LOOP_VIDEO 			= "bgloop";
	
}
