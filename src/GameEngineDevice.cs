using System.Security.Cryptography;
using UnityEngine;
using System.Security.Cryptography.X509Certificates;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

/// @ingroup Device Identification
/// @brief Singleton to identify the device platform
///
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
	public enum Platform
	{
		iOS, Android, Amazon, WSA, WebGL, MacOS, XboxOne
	}

	public Platform platform;
	public string platformName;
	public string platformReadableName;

	void Awake() {

		if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
			platform = Platform.Amazon;
			platformName = "amazon";
			platformReadableName = "Amazon";
		} else if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.iOS) {
			platform = Platform.iOS;
			platformName = "ios";
			platformReadableName = "iOS";
		} else if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.MacOS) {
			platform = Platform.MacOS;
			platformName = "macos";
			platformReadableName = "MacOS";
		} else if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Windows10) {
			platform = Platform.WSA;
			platformName = "windows";
			platformReadableName = "Windows";
		} else if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.XboxOne) {
			platform = Platform.XboxOne;
			platformName = "xboxone";
			platformReadableName = "XboxOne";
		} else if (IsAndroidTV()) {
			platform = Platform.Android;
			platformName = "androidtv";
			platformReadableName = "AndroidTV";
		} else {
			platform = Platform.Android;
			platformName = "android";
			platformReadableName = "Android";
		}
	}

	void Start() {
	}

	private bool didCheckAndroidTV = false;
	private bool isAndroidTV = false;

	public bool IsAndroidTV() {
		if (didCheckAndroidTV) {
			return isAndroidTV;
		}

		didCheckAndroidTV = true;
		isAndroidTV = false;

		try  {
			if (GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon) {
				return isAndroidTV;
			}

			AndroidJavaClass unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaClass contextClass = new AndroidJavaClass("android.content.Context");
			AndroidJavaObject contextObj = contextClass.GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");
			AndroidJavaObject uiModeService = activity.Call<AndroidJavaObject>("getSystemService", contextObj);
			int deviceMode = uiModeService.Call<int>("getCurrentModeType");

			AndroidJavaClass configurationClass = new AndroidJavaClass("android.content.res.Configuration");
			int TYPE_TELEVISION = configurationClass.GetStatic<int>("UI_MODE_TYPE_TELEVISION");

			isAndroidTV = TYPE_TELEVISION == deviceMode;
			return isAndroidTV;
		} catch {
			return isAndroidTV;
		}
	}

}
