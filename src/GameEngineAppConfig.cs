/*
 * Downloads a remote plist of app settings and tells listeners when it arrives. Awake builds a
 * platform URL with a cache-busting query and, except on WebGL, calls CheckForDownload. That
 * method skips when there is no URL, a download is running, or a download succeeded less than an
 * hour ago. Otherwise it stores the attempt time in GameEngineStorage and starts the
 * DownloadAppConfig coroutine. On success the text replaces appConfig, storage is told,
 * subscribers run and a success event is logged; on failure only a failure event and a console
 * message follow. isDownloading and hasDownloaded carry the state between these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Prefab("")]
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
    public string appConfigFile;
    public GameEnginePropertyList appConfig;

	/// <summary>
	/// Set only by a successful download and never cleared; it turns on the hourly throttle and
	/// makes newly added handlers run at once.
	/// </summary>
	public bool hasDownloaded;
	/// <summary>
	/// Set before the coroutine starts and cleared when it ends, whether it failed or not, so
	/// overlapping requests are ignored.
	/// </summary>
	public bool isDownloading;

	public delegate void AppConfigDownloadedDelegate();
	private static event AppConfigDownloadedDelegate _appConfigDownloadedEvent;
	/// <summary>
	/// Custom accessors wrap the private event so a handler added after a successful download is
	/// also called immediately instead of waiting for the next one.
	/// </summary>
	public static event AppConfigDownloadedDelegate appConfigDownloadedEvent
	{
		add
		{
			_appConfigDownloadedEvent += value;
			if(GameEngineSingleton<GameEngineAppConfig>.Instance.hasDownloaded) 
				value();
		}
		remove { _appConfigDownloadedEvent -= value; }
	}

	IEnumerator DownloadAppConfig()
	{
		WWW www = new WWW(appConfigFile);
		// Yielding the WWW suspends the coroutine until the request finishes.
		yield return www;

		// A null or empty error string counts as success.
		if (string.IsNullOrEmpty(www.error))
		{
			AppConfigDownloaded (www);
		}
		else
		{
			GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Appconfig Failed",new Dictionary<string, object>() { { "Reason", www.error} } );
			Debug.Log ("GameEngineAppConfig: Failed to download appconfig, " + www.error);
		}
		// Cleared after both outcomes so a later CheckForDownload can start again.
		isDownloading = false;
	}

	public void CheckForDownload(string reason)
	{
		if (appConfigFile == null)
		{
			return;
		}

		if (isDownloading)
		{
			return;
		}

		if (hasDownloaded)
		{
			// Download not more 1 per hour.
			DateTime lastDate = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("AppConfigLastDownloadDate", DateTime.MinValue);
			if (lastDate == DateTime.MinValue) 
			{
				lastDate = DateTime.MinValue;
				GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", lastDate);
			}
			
			DateTime dateNow = DateTime.Now;
			TimeSpan ts = dateNow.Subtract(lastDate);
			// A stored time of 10:00 and a current time of 10:40 give 2400 seconds, under 3600, so
			// the request is skipped; at 11:05 it proceeds.
			if (ts.TotalSeconds < 3600)
			{
				Debug.Log ("GameEngineAppConfig: don't downloaded appconfig, too early");
				return;
			}
		}

		isDownloading = true;
		Debug.Log ("GameEngineAppConfig: downloading appconfig....");
		// The time is stored when the attempt starts, so the hour is counted from the attempt,
		// whatever its outcome.
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate ("AppConfigLastDownloadDate", DateTime.Now);

		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Appconfig Download",new Dictionary<string, object>() { { "Reason", reason} } );
		// The coroutine is started by name, so renaming DownloadAppConfig breaks the download
		// without a compile error.
		StartCoroutine ("DownloadAppConfig");

	}

	// Standard GameEngineSingleton methods - handle setup and tear down
	// ===============================================================================

	#region StandardMethods

	void Awake ()
	{
		// An empty list is in place before any download, so appConfig is not null before one
		// completes.
		appConfig = new GameEnginePropertyList();

		// The file name carries the config version and a platform suffix: the device's
		// platformName for Android, Amazon and MacOS, fixed names for WSA, WebGL and Xbox One,
		// none otherwise.
		switch (GameEngineSingleton<GameEngineDevice>.Instance.platform)
		{
		case GameEngineDevice.Platform.Android:
			appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
			break;
		case GameEngineDevice.Platform.Amazon:
			appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
			break;
		case GameEngineDevice.Platform.WSA:
			appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".windows.plist";
			break;
		case GameEngineDevice.Platform.MacOS:
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
			break;
        case GameEngineDevice.Platform.WebGL:
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".webgl.plist";
            return;
        case GameEngineDevice.Platform.XboxOne:
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".xboxone.plist";
            break;
        default:
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".plist";
            break;
		}
		// Local-time seconds since 1970, fraction included, are appended as a query so each launch
		// requests a different URL.
		TimeSpan span = DateTime.Now.Subtract(new DateTime(1970,1,1,0,0,0));
        appConfigFile = appConfigFile + "?nocache=" + span.TotalSeconds;
		Debug.Log ("GameEngineAppConfig: appconfig file located at '" + appConfigFile + "'");
		CheckForDownload("App Start");

	}

	// Use this for initialization
	void Start () 
	{
	}

	#endregion

	// AppConfig file handling methods
	// ===============================================================================

	void AppConfigDownloaded(WWW www)
	{
		// Marked before parsing so the throttle and the immediate call for late handlers apply
		// from here on.
		hasDownloaded = true;

		Debug.Log ("GameEngineAppConfig: appconfig file downloaded successfully");

		// Yippeee!!!
		appConfig = new GameEnginePropertyList();
		// A fresh list replaces the old one instead of merging into it.
		appConfig.LoadFromString(www.text);

		// Storage is notified before the event handlers run.
		GameEngineSingleton<GameEngineStorage>.Instance.OnAppConfigDownloaded();
		if (_appConfigDownloadedEvent != null)
			_appConfigDownloadedEvent();
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Appconfig Success");
    }
}
