using UnityEngine;

public class GlobalAppVariables {
    public const string TEST_URL = "https://www.google.com"; 
    /// <summary>
    /// Screens above this DPI are treated as retina.
    /// </summary>
    public const int RETINA_DPI = 210;
    public const string IPHONE_1 = "iPhone1,1";
    public const string IPHONE_3G = "iPhone1,2";
    public const string IPHONE_3GS = "iPhone2,1";
    /// <summary>
    /// Bare prefixes cover every sub-model of that generation.
    /// </summary>
    public const string IPHONE_4 = "iPhone3";
    public const string IPHONE_4S = "iPhone4";
    public const string IPHONE_5 = "iPhone5";
    public const string IPHONE_5S = "iPhone6";
    public const string IPHONE_6 = "iPhone7,2";
    public const string IPHONE_6PLUS = "iPhone7,1";
    public const string IPOD_3 = "iPod3";
    public const string IPOD_4 = "iPod4";
    public const string IPOD_5 = "iPod5";
    public const string IPAD_1 = "iPad1";
    public const string IPAD_2 = "iPad2";
    public const string IPAD_3 = "iPad3";
    public const string IPAD_4 = "iPad4";
    public const string IPAD_5 = "iPad5";

    //need to access these from various places
    public static bool s_InternetConnected = false;
    public static bool s_AndroidLowDPIDevice = false;

    public static bool s_IsRetina = false;
    public static bool s_HasLargeScreen = false;
    /// <summary>
    /// Set before the video scene loads; it selects the UI, input module and Cardboard mode.
    /// </summary>
    public static bool s_IsVREnabled = false;
    public static string NERVE_BG_LOOP = string.Empty;


    public static bool s_iOS1080VideoCap = true; //this flag lets us know if we are disabling video with a resolution higher then 1080, which will drop Pnly players to 'HD';

    public static bool s_AppInitComplete = false;
    /// <summary>
    /// Root for texture loads, pointing at the 2x texture set.
    /// </summary>
    public static string s_TextureRootFolder = "Textures/2x/";
}
