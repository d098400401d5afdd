using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class AppInit : MonoBehaviour {


	//lifecycle methods
	void Start()
	{
		//Give other components time to load, we need to load once so we don't clobber our duplicate views
		Invoke("setupApp", 0.1f);
	}
	
	private void setupApp()
	{
		//Determine if we are on a high density screen
		if(Screen.dpi > GlobalAppVariables.RETINA_DPI || SystemInfo.deviceType == DeviceType.Desktop)
		{
			GlobalAppVariables.s_IsRetina = true;
			
		}
		
		//setup some basic app level stuff
		if(Application.platform == RuntimePlatform.Android)
		{

			using(AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using(AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
			using(AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			using(AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager"))
			using(AndroidJavaObject defaultDisplay = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
			{
				defaultDisplay.Call("getMetrics", metrics);
				float pixelsY = metrics.Get<int>("heightPixels");
				float pixelsX = metrics.Get<int>("widthPixels");
				float dpiX = metrics.Get<float>("xdpi");
				float dpiY = metrics.Get<float>("ydpi");
				// Physical size is pixels divided by DPI, for example 1920 px at 400 dpi is 4.8
				// in.
				float inchesY = pixelsY / dpiY;
				float inchesX = pixelsX / dpiX;


				// A screen counts as large only when it is at least 5 in wide and 3 in tall.
				if(inchesX < 5.0f || inchesY < 3.0f)
				{
					GlobalAppVariables.s_HasLargeScreen = false;
				}
				else
				{
					GlobalAppVariables.s_HasLargeScreen = true;
				}

				// processorFrequency is in MHz, so below 2 GHz marks a low-end device.
				GlobalAppVariables.s_AndroidLowDPIDevice = SystemInfo.processorFrequency < 2000;
			}
		}
		
		DOTween.defaultEaseType = Ease.InOutCubic;
		
		GlobalAppVariables.s_AppInitComplete = true;
		// Playback keeps running when the app loses focus.
		Application.runInBackground = true;
	}
}
