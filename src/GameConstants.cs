/// <summary>
/// Holds shared string constants for scene names, view names, image paths and one key name, so that
/// callers refer to them instead of repeating the literals.
/// </summary>
public class GameConstants
{	
	/// <summary>
	/// Both PanoVideoScene.exitScene and VideoUI.exitToMainMenu request this scene.
	/// </summary>
	public const string SCENE_HOME_SCREEN = "HomeScene";
	public const string SCENE_PLAYER_VIDEO = "PanoVideoScene";
	public const string SCENE_WATCHER_VIDEO = "WatcherVideoScene";
	
	public const string VIEW_HOME = "Home";
	public const string VIEW_ABOUT = "About";
	public const string VIEW_PLAYER_SELECTION = "PlayerSelection";
	public const string VIEW_WATCHER_SELECTION = "WatcherSelection";
	public const string VIEW_COVER = "Cover";
	
	public const string SID_FULL_SCREEN_IMAGE = "PlayerView/sid-loading";
	public const string VEE_FULL_SCREEN_IMAGE = "PlayerView/vee-loading";
	public const string NEW_GUY_FULL_SCREEN_IMAGE = "PlayerView/newguy-loading";
	public const string VIDEO_MANIFEST_VER_KEY = "videoManifestVersion";
}
