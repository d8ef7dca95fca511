/*
 * Wraps the current Android activity in a lazily created singleton and forwards version lookup,
 * interstitial ads, screen and event tracking, URL opening, rating and preference export to it
 * through JNI. On iPhone and the Windows or OSX editor, GetJava returns null, so each wrapper does
 * nothing and the version name is "".
 */
using UnityEngine;

public class ASGlobal {

	/// <summary>
	/// Starts far in the past, so the first ConsiderShowInterstitial call always passes the
	/// 90-second check.
	/// </summary>
	static float LastAdShownTime=-10000;

	private static ASGlobal instance;

	private AndroidJavaObject java;	
	
	private ASGlobal () {
	}

	public static ASGlobal Instance {
		get {
			if (instance==null) {
				instance = new ASGlobal();
			}
			return instance;
		}
	}

	public AndroidJavaObject GetJava(){
		// The activity is looked up once and then cached. On the excluded platforms it returns
		// null on every call without caching anything.
		if (java==null){
			if (Application.platform==RuntimePlatform.IPhonePlayer){
				return null;
			}
			if (Application.platform==RuntimePlatform.WindowsEditor){
				return null;
			}
			if (Application.platform==RuntimePlatform.OSXEditor){
				return null;
			}
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			if (jc!=null){
				java = jc.GetStatic<AndroidJavaObject>("currentActivity");
			}
		}
		return java;
	}

	public string GetPackageVersionName(){
		if (GetJava()==null){
			return "";
		} else {
			return GetJava().Call<string>("getVersionNameUnity");
		}
	}

	public void ConsiderShowInterstitial(){
		// This throttles ads by real time. For example, after an ad at 100 s, the next is allowed
		// only after 190 s.
		if (GetJava()!=null && Time.realtimeSinceStartup-LastAdShownTime>90){
			GetJava().Call("showInterstitialUnity");
			LastAdShownTime=Time.realtimeSinceStartup;
		}
	}

	public void TrackScreen(string screen){
		if (GetJava()!=null){
			GetJava().Call("trackScreenUnity", screen);
		}
	}

	public void TrackEvent2(string category, string action, string label, int value){
		if (GetJava()!=null){
			GetJava().Call("trackEventUnity", category, action, label, value);
		}
	}

	public void OpenUrl(string url){
		if (GetJava()!=null){
			GetJava().Call("openUrlUnity", url);
		}
	}
	public void RateIt(){
		if (GetJava()!=null){
			GetJava().Call("rateItUnity");
		}
	}
	public void ExportPreferences(){
		if (GetJava()!=null){
			GetJava().Call("exportPreferencesUnity");
		}
	}
}
