using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

[Prefab("NE-GameEngine")]
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
    // exposed properties
    // ******************

    public GameEnginePropertyList plist;

    public enum InstallType
    {
        UNKNOWN,
        FREE,
        PAID
    }

    public InstallType appFirstInstallType;

    public DateTime installVersionDate;
    public DateTime installDate;
    public DateTime startDate;

    public int      lastPlayedSeconds;

    public string storageFileName = string.Empty;

    private const string storageKey = "STORAGE_KEY_PLACEHOLDER_32_BYTES";


    public static string GetInternalStoragePath(string fileName)
    {
        // standard
        string path=Path.Combine(Application.persistentDataPath, fileName);

        // fallback path inside the app's data directory
        string internalPath="/data/data/" + Application.bundleIdentifier + "/files/" + fileName;

        try
        {
            IntPtr objClass = AndroidJNI.FindClass ("android/content/ContextWrapper");
            IntPtr getDirMethod = AndroidJNIHelper.GetMethodID (objClass, "getFilesDir", "()Ljava/io/File;");

            using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject  jo = jc.GetStatic<AndroidJavaObject> ("currentActivity")) {

                    IntPtr filesDir = AndroidJNI.CallObjectMethod(jo.GetRawObject (),  
                                                                    getDirMethod, 
                                                                    new jvalue[0]) ;

                    IntPtr fileClass     = AndroidJNI.FindClass ("java/io/File");
                    IntPtr getAbsolutePathMethod = AndroidJNIHelper.GetMethodID (fileClass, "getAbsolutePath", "()Ljava/lang/String;");

                    path= AndroidJNI.CallStringMethod(filesDir, 
                                                        getAbsolutePathMethod, 
                                                        new jvalue[0]);
                    if(path!=null)
                    {
                        path=Path.Combine(path, fileName);
                        Debug.Log("GameEngineStorage: internal path: " + path);
                    }
                }
            }
        }
        catch(Exception ex)
        {
            Debug.Log(ex.ToString());
        }

        // if everything crashes, return internal path
        if(path==null)
        {
            Debug.Log("GameEngineStorage: Use internal fallback path " + path);
            path=internalPath;
        }
        return path;
    }

    public static string GetAbsoluteStoragePath(string fileName)
    {
        string path=null;
        #if (UNITY_ANDROID)
        // Android always uses internal path 
        path=GetInternalStoragePath(fileName);
        #else
        path=GetInternalStoragePath(fileName);
        #endif
        return path;
    }

    public static string GetAbsoluteExistingStoragePath(string fileName)
    {
        string path=null;

        #if (UNITY_ANDROID)
        // Android always uses internal path 
        path=GetInternalStoragePath(fileName);
        #else
        path=GetInternalStoragePath(fileName);
        #endif

        // /data/data/ on Unity 5 Android
        try
        {
            if (!Application.isEditor && !File.Exists(path))
            {
                path = "/data/data/" + Application.bundleIdentifier + "/files/" + fileName;
                if (!File.Exists(path))
                {
                    path = "/data/data/" + Application.bundleIdentifier + "/" + fileName;
                    if (!File.Exists(path))
                    {
                        path = Application.persistentDataPath + "/" + fileName;
                        if (!File.Exists(path))
                        {
                            path = GetAbsoluteStoragePath(fileName);
                        }
                    }
                }
            }
            else
            {
				// path as is
            }
        }
        catch
        {
            path = GetAbsoluteStoragePath(fileName);
        }

        return path;
    }

    /// <summary>
    /// Awake the instance
    /// </summary>
    private void Awake()
    {
        // internal file name of the game data
        
        storageFileName="gameData.plist"; 
 
        // load stage plist from storage

        plist=new GameEnginePropertyList();
        plist.LoadFromFile(GetAbsoluteExistingStoragePath(storageFileName),storageKey);

        // increase app start counter on file

        Debug.Log("GameEngineStorage: app start count is " + plist.addInt("StartCount",1));

        if(plist.getString("LastPlayedVersion",string.Empty)==string.Empty)
        {
            plist.setString("LastPlayedVersion","0.0");
            plist.setDate("InstallDate", DateTime.Now);
            plist.setString("InstallType", "UNKNOWN");
            appFirstInstallType=InstallType.UNKNOWN;
        }
        else
        {
            string lastInstallType=plist.getString("InstallType",string.Empty);
            if(lastInstallType=="FREE")
            {
                appFirstInstallType=InstallType.FREE;
            }
            else if(lastInstallType=="PAID")
            {
                appFirstInstallType=InstallType.PAID;
            }
        }

        // track for version upgrades
        string gameVersion=GameEngine.buildConfiguration.gameVersion;
        string versionBefore=plist.getString("LastPlayedVersion","0.0");
        if(gameVersion!=plist.getString("LastPlayedVersion",string.Empty))
        {
            Debug.Log("GameEngineStorage: Version upgrade from " + plist.getString("LastPlayedVersion",string.Empty) + " to " + gameVersion);
            plist.setString("LastPlayedVersion",gameVersion);
            plist.setDate("InstallVersionDate", DateTime.Now);

            GameEngine.ResetAskToRateApp();
        }

        if(!plist.ContainsKey("InstallDate"))
        {
            plist.setDate("InstallDate",DateTime.Now);
        }
        if(!plist.ContainsKey("InstallVersionDate"))
        {
            plist.setDate("InstallVersionDate",DateTime.Now);
        }


        // last version upgrade
        this.installVersionDate=plist.getDate("InstallVersionDate",DateTime.MinValue);

        // install date (first app start)
        this.installDate=plist.getDate("InstallDate",DateTime.MinValue);

        // start date
        this.startDate=DateTime.Now;

        // used time
        this.lastPlayedSeconds=plist.getInt("PlayTimeSeconds",0);
        if(this.lastPlayedSeconds<0)
        {
            this.lastPlayedSeconds=0;
        }

        Debug.Log("GameEngineStorage: install Date         : " + installDate);
        Debug.Log("GameEngineStorage: install Version Date : " + installVersionDate);
        Debug.Log("GameEngineStorage: start Date           : " + startDate);
        Debug.Log("GameEngineStorage: played Seconds       : " + lastPlayedSeconds);
        Debug.Log("GameEngineStorage: app was installed as : " + (appFirstInstallType == InstallType.PAID ? "PAID" : (appFirstInstallType == InstallType.FREE ? "FREE" : "UNKNOWN")) + ", last played version " + versionBefore);

        // save updated info
        Save();
    }


    public int playedSeconds
    {
        get
        {
            return lastPlayedSeconds+(int)DateTime.Now.Subtract(startDate).TotalSeconds;
        }
    }

    public void OnAppConfigDownloaded()
    {
        // fetch free vs paid
        string lastInstallType=plist.getString("InstallType",string.Empty);
        if(lastInstallType==string.Empty || lastInstallType=="UNKNOWN")
        {
            bool lite = System.Convert.ToBoolean(GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.GetValueForPath("Pricing/AppIsFreeOnAppStore", false));
            if(lite)
            {
                appFirstInstallType=InstallType.FREE;
                plist.setString("InstallType", "FREE");
                Debug.Log("GameEngineStorage: mark game as FREE install");
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("App Install", new Dictionary<string, object>() { {"Type","Free" }, {"Version",GameEngine.buildConfiguration.gameVersion } });
            }
            else
            {
                appFirstInstallType=InstallType.PAID;
                plist.setString("InstallType", "PAID");
                Debug.Log("GameEngineStorage: mark game as PAID install");
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("App Install", new Dictionary<string, object>() { {"Type","Paid"  }, {"Version",GameEngine.buildConfiguration.gameVersion    } });
            }
        }
    }

    private void Start()
    {
    }
    
    void OnApplicationPause(bool pause) 
    {
        if(pause)
        {
            Save(true);
        }
        else
        {
            // Time in the background is not played time.
            this.lastPlayedSeconds=plist.getInt("PlayTimeSeconds",0);
            this.startDate=DateTime.Now;
        }
    }
    
    /// <summary>
    /// Raises the application quit event.
    /// </summary>
    void OnApplicationQuit()
    {
        Save(true);
    }

    public void Save(bool setPlayTime)
    {
        if (setPlayTime)
        {
            plist.setInt("PlayTimeSeconds", this.playedSeconds);
        }

        Save();
    }
    
    public void Save()
    {
        plist.SaveToFile(GetAbsoluteStoragePath(storageFileName), storageKey);
    }

    public static bool WriteToFileAtomically(string path, byte[] data)
    {
        bool result = false;
        // Write to temp file first
        string tempFile = path + ".tmp";

        try
        {
            File.Delete(tempFile);
        }
        catch (Exception)
        {
            // Ignore failed deletes
        }

        FileStream file = null;

        try
        {
            file = new FileStream(tempFile, FileMode.Create, FileAccess.Write);
            if (file != null)
            {
                file.Write(data, 0, data.Length);
                file.Flush();
                file.Close();
                file = null;

                // Overwrite existing save file
                File.Delete(path);

                // Rename temp file to new save file
                File.Move(tempFile, path);

                result = true;
            }
        }
        catch (Exception)
        {
            // Close file before returning if we failed partway through writing it
            if (file != null)
            {
                file.Close();
            }
        }

        if (!result)
        {
            Debug.Log("failed to save " + path);
            return false;
        }

        // Finally
        return true;
    }   
}
