/*
 * Loads the patch property list from a local cache file, then, if the build supports it, downloads
 * a fresh copy in a coroutine. On success the copy is saved to the cache for the next launch and
 * replaces plist. Every GameObject and any subscriber of patchDownloadedDelegate is then told to
 * apply it. Other code can poll isDownloading and hasDownloaded to see where this stands.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{

    /// <summary>
    /// Status of the patch
    /// </summary>
    public bool isDownloading = false;

    /// <summary>
    /// Has the patch already been downloaded
    /// </summary>
    public bool hasDownloaded = false;

    /// <summary>
    /// Patch storage
    /// </summary>
    public GameEnginePropertyList plist;

    string localCacheFileName = "patch_v1.plist";

    // Use this for initialization
    void Awake() {
        // This is set before the cache load so pollers see the work as in progress, and it is
        // cleared in each branch below.
        isDownloading = true;

        plist = new GameEnginePropertyList();

        if (!plist.LoadFromFile(GameEngineStorage.GetAbsoluteExistingStoragePath(localCacheFileName), "PATCH_STORAGE_KEY_PLACEHOLDER_32")) {
            Debug.Log("Patch: No local cached patch available");
            // If the load fails, the list is replaced with an empty one, so plist is never the
            // list whose load failed.
            plist = new GameEnginePropertyList();
        }else {
            Debug.Log("Patch: Loaded from local cache");
        }

        if (GameEngine.buildConfiguration.supportsPatchDownload) {
            StartCoroutine("DownloadPatch");
        }
        else {
            isDownloading = false;
            hasDownloaded = true;
        }

    }

    // Download patch file
    IEnumerator DownloadPatch() {

        string patchFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/patch_v1.plist";

        // Have to add a timestamp to the end of the string to prevent Unity from caching the result
        System.TimeSpan t = System.DateTime.Now - new System.DateTime(1970, 1, 1, 0, 0, 0);
        // Adds the seconds since 1970, with a fraction, so each request URL differs.
        patchFile = patchFile + "?nocache=" + t.TotalSeconds;


        Debug.Log("Patch: Trying to download patch '" + patchFile + "'...");
        WWW www = new WWW(patchFile);
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            PatchDownloaded(www);
        }
        else {
            Debug.Log("Patch: Failed to download patch, " + www.error);
            // On failure hasDownloaded stays false, and plist keeps the cached or empty contents
            // from Awake.
            isDownloading = false;
        }
    }

    void PatchDownloaded(WWW www) {
        Debug.Log("Patch: Patch downloaded successfully");
        

        GameEnginePropertyList patchList = new GameEnginePropertyList();
        patchList.LoadFromString(www.text);
        // The copy is saved under the same key that Awake uses to read it.
        patchList.SaveToFile(GameEngineStorage.GetAbsoluteStoragePath(localCacheFileName), "PATCH_STORAGE_KEY_PLACEHOLDER_32");



        plist = patchList;

        isDownloading = false;
        hasDownloaded = true;

        GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();
        // DontRequireReceiver skips objects that have no ApplyPatch method, with no error.
        foreach (GameObject gameObject in gameObjects) gameObject.SendMessage("ApplyPatch", SendMessageOptions.DontRequireReceiver);
        if (patchDownloadedDelegate != null) patchDownloadedDelegate();
    }

    public delegate void PatchDownloadedDelegate();
    public static event PatchDownloadedDelegate patchDownloadedDelegate;

}
