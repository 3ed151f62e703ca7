/*
 * Caches downloaded assets in memory, one dictionary per kind (models, images, derived normal
 * maps, videos, audio, text), keyed by the library's DataAsset records. GetAsset returns a cached
 * copy at once; otherwise it records the caller's completion and progress callbacks and starts a
 * coroutine download. The coroutine fetches the asset's project URL, converts the response by
 * asset type, stores it, then fires every waiting callback for that asset id. Initialize must run
 * before any other member, and ClearAssets stops in-flight downloads before emptying all shared
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using Newtonsoft.Json;
using ZenneTra.Serialization;
using System;
using UnityEngine.UI;

/// <summary>
/// Singleton class that loads in asset bundles and hands them off to any objects requesting an asset.
/// </summary>
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Receives the finished asset, or null on failure, plus the param supplied when the caller
    /// registered.
    /// </summary>
    public delegate void AssetDownloadedCallback(object asset, object param);
    /// <summary>
    /// Receives download progress from 0 to 1 plus the caller's registered param.
    /// </summary>
    public delegate void AssetDownloadingCallback(float progress, object param);

    /// <summary>
    /// Assigned by Initialize, not by Awake.
    /// </summary>
    public static DataManager instance;

    /// ------ LISTS TO STORE ASSETS
    private Dictionary<DataAsset, ModelData> _meshAssets;
    /// <summary>
    /// Filled only by finished Image downloads.
    /// </summary>
    private Dictionary<DataAsset, Texture2D> _textureAssets;
    /// <summary>
    /// Normal maps derived lazily from cached textures by GetTextureAsBumpMap.
    /// </summary>
    private Dictionary<DataAsset, Texture2D> _bumpMapAssets;
    private Dictionary<DataAsset, VideoData> _videoAssets;
    private Dictionary<DataAsset, AudioClip> _audioClipAssets;
    /// <summary>
    /// Raw response text of Text assets.
    /// </summary>
    private Dictionary<DataAsset, string> _textAssets;

    /// <summary>
    /// Completion callbacks still waiting; each entry is removed after it fires once.
    /// </summary>
    private List<CallbackWaitingListData> _widgetsWaitingForAssetList;

    /// <summary>
    /// Keyed by the delegate itself, so a given delegate can be registered for only one asset at a
    /// time; Add throws on a duplicate key.
    /// </summary>
    private Dictionary<AssetDownloadingCallback, CallbackValueStructure> _assetDownloadProgressCallbacks;

    /// ------ LIST TO MANAGE ASSET DOWNLOAD STATUS 
    List<DataAsset> _assetsBeingDownloadedList;

    public GameObject loadingObject3D;
    public Texture2D loadingMaterial2D;

    /// <summary>
    /// This holds the data for the model including the prefab as well as the serialized data that defines the properties to configure with.
    /// </summary>
    public class ModelData
    {
        public GameObject modelPrefab;
        public AssetModelData modelSettings;

        public ModelData(GameObject modelPrefab, AssetModelData modelSettings)
        {
            this.modelPrefab = modelPrefab;
            this.modelSettings = modelSettings;
        }
    }

    /// <summary>
    /// A downloaded movie and its optional thumbnail, which stays null when no thumbnail URL is
    /// given or its download fails.
    /// </summary>
    public class VideoData
    {
        public MovieTexture movie;
        public Texture2D thumbnail;

        public VideoData(MovieTexture movie, Texture2D thumbnail)
        {
            this.movie = movie;
            this.thumbnail = thumbnail;
        }
    }

    /// <summary>
    /// Collider shape settings; type holds one of the Types strings, and radius fields apply to the
    /// sphere and capsule shapes.
    /// </summary>
    [System.Serializable]
    public class ColliderData
    {
        public string type = Types.NONE;

        public struct Types
        {
            public const string NONE = "none";
            public const string BOX = "box";
            public const string SPHERE = "sphere";
            public const string CAPSULE = "capsule";
        }
        public Vector3 size;
        public Vector3 visSize;
        public float radius;
        public float visRadius;
        public Vector3 offset;
        public bool isTrigger;
    }

    /// <summary>
    /// Initializes all dictionaries etc.
    /// </summary>
    public void Initialize()
    {
        // Every dictionary and list is null until this runs, so all other members depend on it
        // having been called.
        instance = this;
        _meshAssets = new Dictionary<DataAsset, ModelData>();
        _textureAssets = new Dictionary<DataAsset, Texture2D>();
        _bumpMapAssets = new Dictionary<DataAsset, Texture2D>();
        _videoAssets = new Dictionary<DataAsset, VideoData>();
        _audioClipAssets = new Dictionary<DataAsset, AudioClip>();
        _textAssets = new Dictionary<DataAsset, string>();
        _assetsBeingDownloadedList = new List<DataAsset>();
        _widgetsWaitingForAssetList = new List<CallbackWaitingListData>();
        _assetDownloadProgressCallbacks = new Dictionary<AssetDownloadingCallback, CallbackValueStructure>();

    }

    /// <summary>
    /// Clears ALL stored assets.
    /// </summary>
    public void ClearAssets()
    {
        // Stops running downloads first so that no coroutine writes into the dictionaries after
        // they are cleared.
        StopAllCoroutines();
        _textureAssets.Clear();
        _meshAssets.Clear();

        _videoAssets.Clear();
        _audioClipAssets.Clear();

        _textAssets.Clear();
        _assetsBeingDownloadedList.Clear();
        _assetDownloadProgressCallbacks.Clear();
        _widgetsWaitingForAssetList.Clear();
        _bumpMapAssets.Clear();
    }

    public void AddWidgetToAssetWaitingList(string assetID, AssetDownloadedCallback callback, GameObject callbackObj, object param)
    {
        // A null callback is dropped because nothing would be invoked on completion; duplicate
        // registrations are kept and each one fires.
        if (callback == null)
            return;
        CallbackValueStructure callbackValues = new CallbackValueStructure(callbackObj, assetID, param);

        _widgetsWaitingForAssetList.Add(new CallbackWaitingListData(callbackValues, callback));
    }

    /// <summary>
    /// What a callback was registered with: the requesting object, the asset id it waits on and its
    /// opaque param.
    /// </summary>
    private class CallbackValueStructure
    {
        public GameObject obj;
        public string assetId;
        public object param;
        public CallbackValueStructure(GameObject obj, string assetId, object param)
        {
            this.obj = obj;
            this.assetId = assetId;
            this.param = param;
        }
    }

    private class CallbackWaitingListData
    {
        public CallbackValueStructure values;
        public AssetDownloadedCallback callback;
        public CallbackWaitingListData(CallbackValueStructure values, AssetDownloadedCallback callback)
        {
            this.values = values;
            this.callback = callback;
        }
    }
    /// <summary>
    /// Called from anything wishing to retrieve a mesh asset from an asset key.
    /// This immediately returns a mesh if it exists in the library, otherwise, it adds the task of sending the mesh to the object by a callback should the mesh finish downloading. 
    /// </summary>
    /// <param name="id"> Mesh asset key </param>
    /// <param name="callbackObj"> Gameobject wishing to receive the mesh asset, it will be checked to see if it exists before returning. </param>
    /// <param name="callback"> Callback to send the mesh asset to. </param>
    /// <returns></returns>
    public object GetAsset(string assetID, GameObject callbackObj, AssetDownloadedCallback callback, AssetDownloadingCallback progressCallback = null, object param = null)
    {
        // Null or empty ids return null with no callback registered and no download started.
        if (assetID == null || assetID == string.Empty) return null;

        // The id is resolved to the library record first, because the cache is matched on that
        // record's id and version.
        DataAsset ass = MainManager.instance.libraryModule.libraryManager.GetAsset(assetID);
        if (ass == null || ass.id == string.Empty)
            return null;

        // A cache hit needs both id and version to match, so a newer library version misses and is
        // downloaded again.
        object retAsset = _GetAsset(ass);
        if (retAsset != null)
        {
            // On a hit, progress is reported as complete straight away and the completion callback
            // is not called; the value comes back as the return.
            if (progressCallback != null)
                progressCallback(1, param);
            return retAsset;
        }

        // On a miss the result arrives later through callback, so the method returns null here.
        AddWidgetToAssetWaitingList(ass.id, callback, callbackObj, param);

        // The ContainsKey check avoids the exception a second Add of the same delegate would
        // throw.
        if (progressCallback != null && !_assetDownloadProgressCallbacks.ContainsKey(progressCallback))
            AddAssetDownloadProgressListener(ass.id, progressCallback, callbackObj, param);

        // If this id is already being downloaded no new coroutine starts; the waiting entry above
        // is still served by the running download, since notification matches by id.
        DownloadAsset(ass, callbackObj, progressCallback);
        return null;
    }

    public Texture2D GetTextureAsBumpMap(string assetID)
    {
        DataAsset key = MainManager.instance.libraryModule.libraryManager.GetAsset(assetID);
        // A cached normal map wins; otherwise one is built from the cached texture once and
        // stored, so later calls skip the conversion.
        if (_bumpMapAssets.ContainsKey(key))
            return _bumpMapAssets[key];
        else if (_textureAssets.ContainsKey(key))
        {
            Texture2D result = Utilities.TextureToNormalMap(_textureAssets[key]);
            _bumpMapAssets.Add(key, result);
            return result;
        }
        return null;
    }

    public bool AssetExists(string assetID)
    {
        // Matches by id alone, ignoring version, and checks every cache except the derived normal
        // maps.
        foreach (KeyValuePair<DataAsset, ModelData> asset in _meshAssets)
        {
            if (asset.Key.id == assetID)
            {
                return true;
            }
        }

        foreach (KeyValuePair<DataAsset, Texture2D> asset in _textureAssets)
        {
            if (asset.Key.id == assetID)
            {
                return true;
            }
        }

        foreach (KeyValuePair<DataAsset, VideoData> asset in _videoAssets)
        {
            if (asset.Key.id == assetID)
            {
                return true;
            }
        }

        foreach (KeyValuePair<DataAsset, AudioClip> asset in _audioClipAssets)
        {
            if (asset.Key.id == assetID)
            {
                return true;
            }
        }

        foreach (KeyValuePair<DataAsset, string> asset in _textAssets)
        {
            if (asset.Key.id == assetID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks all dictionaries to see if an asset exists, returns what is found or returns null.
    /// </summary>
    /// <param name="ass"></param>
    /// <returns></returns>
    private object _GetAsset(DataAsset ass)
    {
        // Searches caches in order model, image, video, audio, text and returns the first
        // id-and-version match; keys are compared by field, so a different DataAsset instance with
        // equal values still matches.
        foreach (KeyValuePair<DataAsset, ModelData> asset in _meshAssets)
        {
            if (asset.Key.id == ass.id && ass.version == asset.Key.version)
            {
                return asset.Value;
            }
        }

        foreach (KeyValuePair<DataAsset, Texture2D> asset in _textureAssets)
        {
            if (asset.Key.id == ass.id && ass.version == asset.Key.version)
            {
                return asset.Value;
            }
        }

        foreach (KeyValuePair<DataAsset, VideoData> asset in _videoAssets)
        {
            if (asset.Key.id == ass.id && ass.version == asset.Key.version)
            {
                return asset.Value;
            }
        }

        foreach (KeyValuePair<DataAsset, AudioClip> asset in _audioClipAssets)
        {
            if (asset.Key.id == ass.id && ass.version == asset.Key.version)
            {
                return asset.Value;
            }
        }

        foreach (KeyValuePair<DataAsset, string> asset in _textAssets)
        {
            if (asset.Key.id == ass.id && ass.version == asset.Key.version)
            {
                return asset.Value;
            }
        }
        return null;
    }

    public int isAssetUpToDate(DataAsset ass)
    {
        // Returns 1 when the first cached entry with this id has the same version, 0 when it has
        // another version, and -1 when no cache holds the id.
        foreach (KeyValuePair<DataAsset, ModelData> asset in _meshAssets)
        {
            if (asset.Key.id == ass.id)
            {
                return ass.version == asset.Key.version ? 1 : 0;

            }
        }

        foreach (KeyValuePair<DataAsset, Texture2D> asset in _textureAssets)
        {
            if (asset.Key.id == ass.id)
            {
                return ass.version == asset.Key.version ? 1 : 0;
            }
        }

        foreach (KeyValuePair<DataAsset, VideoData> asset in _videoAssets)
        {
            if (asset.Key.id == ass.id)
            {
                return ass.version == asset.Key.version ? 1 : 0;
            }
        }

        foreach (KeyValuePair<DataAsset, AudioClip> asset in _audioClipAssets)
        {
            if (asset.Key.id == ass.id)
            {
                return ass.version == asset.Key.version ? 1 : 0;
            }
        }

        foreach (KeyValuePair<DataAsset, string> asset in _textAssets)
        {
            if (asset.Key.id == ass.id)
            {
                return ass.version == asset.Key.version ? 1 : 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Checks if an asset is currently being downloaded.
    /// </summary>
    /// <param name="id"> Asset Key </param>
    /// <returns></returns>
    public bool IsAssetBeingDownloaded(string id)
    {
        // Compares ids only, so two versions of one asset count as the same download.
        for (int i = 0; i < _assetsBeingDownloadedList.Count; i++)
        {
            if (_assetsBeingDownloadedList[i].id == id)
            {
                return true;
            }
        }
        return false;
    }

    public void AddAssetDownloadProgressListener(string assetID, AssetDownloadingCallback progressCallback, GameObject callbackObj, object param)
    {
        _assetDownloadProgressCallbacks.Add(progressCallback, new CallbackValueStructure(callbackObj, assetID, param));
    }

    public void DownloadAsset(DataAsset asset, GameObject callbackObj, AssetDownloadingCallback progressCallback = null)
    {
        // Guards against starting a second coroutine for an id that is already downloading.
        if (!IsAssetBeingDownloaded(asset.id))
            StartCoroutine(_DownloadAsset(asset, callbackObj, progressCallback));
    }

    public string GetAssetURL(string id)
    {
        // Linear search of the project's items; the first item with a matching itemID supplies the
        // link, and no match gives an empty string.
        for (int i = 0; i < OMap.Get<ProjectManager>().projectData.items.Count; i++)
        {
            if (OMap.Get<ProjectManager>().projectData.items[i].itemID == id)
            {
                return OMap.Get<ProjectManager>().projectData.items[i].link;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Handles url loading for libraryAssets. Also handles where the asset ends up based on asset type.
    /// </summary>
    /// <param name="asset"> Asset to download. </param>
    /// <param name="callbackObj"> Object the asset is being loaded for. Currently redundant.</param>
    /// <param name="progressCallback"> Callback to notify the object of the download progress percentage.</param>
    /// <returns> This is a coroutine</returns>
    private IEnumerator _DownloadAsset(DataAsset asset, GameObject callbackObj, AssetDownloadingCallback progressCallback)
    {
        // An empty URL skips the download entirely and falls through to notifying waiters with
        // null.
        string baseURL = GetAssetURL(asset.id);
        // Appending the current tick count makes every request URL distinct, for example
        // "…/a.bundle?v=638000000000000000".
        string url = baseURL + "?v=" + DateTime.Now.Ticks.ToString();
        
        object downloadedAsset = null;
        if (!string.IsNullOrEmpty(baseURL))
        {
            // Registered as in flight before the first yield, so concurrent GetAsset calls see it
            // through IsAssetBeingDownloaded.
            _assetsBeingDownloadedList.Add(asset);

            WWW assetDownloader = null;
            // The loop body runs once: an error ends the coroutine and success breaks out to the
            // type switch.
            while (true)
            {
                Caching.CleanCache();
                // Single server disk space at some point server was getting filled here so this will clear out the cache each call
                if (asset.assetType == AssetType.Model)
                    assetDownloader = WWW.LoadFromCacheOrDownload(url, 1);
                else
                    assetDownloader = new WWW(url);
                // Polls progress once per frame and forwards it to every listener registered for
                // this asset id.
                while (!assetDownloader.isDone)
                {
                    InvokeProgressCallbacks(asset.id, assetDownloader.progress, null);
                    yield return new WaitForEndOfFrame();
                }

                // Reports completion even on error, so progress listeners always receive a final
                // 1.
                InvokeProgressCallbacks(asset.id, 1, null);
                // On failure the asset is removed from the in-flight list, waiters get null, and
                // this request's progress listener is dropped.
                if (!string.IsNullOrEmpty(assetDownloader.error) == true)
                {
                    _assetsBeingDownloadedList.Remove(asset);
                    _NotifyWidgetsOfAssetDownload(asset, null);
                    if (progressCallback != null)
                        _assetDownloadProgressCallbacks.Remove(progressCallback);
                    yield break;
                }
                else
                {
                    break;
                }
            }
            switch (asset.assetType)
            {
                case AssetType.Model:
                    // Loads the first bundle entry whose name contains "model", else the bundle's
                    // main asset.
                    GameObject garbage = (GameObject)_GetModelFromBundle(assetDownloader.assetBundle);

                    // An optional "settings" text entry in the bundle is parsed with Json.NET into
                    // the model's configuration; without it the settings stay null.
                    TextAsset bundlText = (TextAsset)assetDownloader.assetBundle.LoadAsset("settings");
                    _meshAssets[asset] = new ModelData(garbage, bundlText == null ? null : JsonConvert.DeserializeObject<AssetModelData>(bundlText.text));

                    // Unloading with false releases the bundle while keeping the prefab already
                    // loaded from it.
                    assetDownloader.assetBundle.Unload(false);
                    downloadedAsset = _meshAssets[asset];
                    break;

                case AssetType.Image:
                    downloadedAsset = assetDownloader.texture;
                    _textureAssets[asset] = (Texture2D)downloadedAsset;
                    break;

                case AssetType.Video:
                    WWW thumbnailDownloader = null;
                    Texture2D thumbnail = null;
                    // additionalData is treated as the thumbnail URL; the coroutine waits for that
                    // second download before storing the video.
                    if (!string.IsNullOrEmpty((string) asset.additionalData)) {
                        thumbnailDownloader = new WWW((string) asset.additionalData);
                        yield return thumbnailDownloader;
                        if (string.IsNullOrEmpty(thumbnailDownloader.error))
                            thumbnail = thumbnailDownloader.texture;
                    }
                    _videoAssets[asset] = new VideoData(assetDownloader.movie, thumbnail);
                    downloadedAsset = _videoAssets[asset];
                    break;

                case AssetType.Sound:
                    // Decoded as Ogg Vorbis, as a non-3D, non-streamed clip.
                    downloadedAsset = assetDownloader.GetAudioClip(false, false, AudioType.OGGVORBIS);
                    _audioClipAssets[asset] = (AudioClip)downloadedAsset;
                    break;
                case AssetType.Text:
                    downloadedAsset = assetDownloader.text;
                    _textAssets[asset] = assetDownloader.text;
                    break;
            }
        }
        // Waiters are notified before the in-flight entry is removed, so any callback still sees
        // this asset as downloading.
        _NotifyWidgetsOfAssetDownload(asset, downloadedAsset);
        _assetsBeingDownloadedList.Remove(asset);

        // Only the listener passed to this call is removed; other listeners for the same id stay
        // registered.
        if (progressCallback != null && _assetDownloadProgressCallbacks.ContainsKey(progressCallback))
        {
            _assetDownloadProgressCallbacks.Remove(progressCallback);
        }
    }

    private object _GetModelFromBundle(AssetBundle bundle)
    {
        // Names are lowercased before matching, e.g. "Assets/House_Model.prefab" matches "model".
        string[] assets = bundle.GetAllAssetNames();
        for (int i = 0; i < assets.Length; i++)
        {
            if (assets[i].ToLower().Contains("model"))
            {
                return bundle.LoadAsset(assets[i]);
            }
        }
        return bundle.mainAsset;
    }

    private void InvokeProgressCallbacks(string assetID, float progress, object param = null)
    {

        // Entries whose object has been destroyed compare equal to null in Unity and are skipped;
        // each listener receives its own stored param.
        foreach (KeyValuePair<AssetDownloadingCallback, CallbackValueStructure> kvp in _assetDownloadProgressCallbacks)
        {
            if (kvp.Value.assetId == assetID && kvp.Value.obj != null)
            {
                kvp.Key(progress, kvp.Value.param);
            }
        }
    }

    private AudioClip GetAudioClipFromWWW(WWW wwwAudio)
    {
        AudioClip newAudioClip = null;

        // Tries formats in turn (MPEG, WAV, Ogg Vorbis, then the remaining types) and keeps the
        // first decode with a positive length.
        newAudioClip = wwwAudio.GetAudioClip(false, true, AudioType.MPEG);
        if (newAudioClip.length <= 0)
        {
            newAudioClip = wwwAudio.GetAudioClip(false, true, AudioType.WAV);
        }
        if (newAudioClip.length <= 0)
        {
            newAudioClip = wwwAudio.GetAudioClip(false, true, AudioType.OGGVORBIS);
        }
        if (newAudioClip.length <= 0)
        {
            newAudioClip = wwwAudio.GetAudioClip(false, true, AudioType.ACC);
        }
        if (newAudioClip.length <= 0)
        {
            newAudioClip = wwwAudio.GetAudioClip(false, true, AudioType.AIFF);
        }
        return newAudioClip;
    }

    private void _NotifyWidgetsOfAssetDownload(DataAsset asset, object assetObject)
    {
        // Matching entries are copied first so that removal from the shared list does not disturb
        // the loop that invokes them.
        List<CallbackWaitingListData> list = new List<CallbackWaitingListData>();
        for (int i = 0; i < _widgetsWaitingForAssetList.Count; i++)
        {
            if (_widgetsWaitingForAssetList[i].values.assetId == asset.id)
                list.Add(_widgetsWaitingForAssetList[i]);
        }
        for (int i = 0; i < list.Count; i++)
        {
            // The callback fires before its entry is removed, matched by reference, so each
            // registration is served exactly once.
            list[i].callback(assetObject, list[i].values.param);
            for (int k = 0; k < _widgetsWaitingForAssetList.Count; k++)
            {
                if (list[i] == _widgetsWaitingForAssetList[k])
                {
                    _widgetsWaitingForAssetList.Remove(_widgetsWaitingForAssetList[k]);
                    break;
                }
            }
        }
    }

    public List<DataAsset> SerializeAssets()
    {
        List<DataAsset> assets = new List<DataAsset>();
        // Builds fresh DataAsset records marked readyToUse with "0" as the last argument, covering
        // the model, image, video and audio caches.
        foreach (KeyValuePair<DataAsset, ModelData> asset in _meshAssets)
        {
            AssetType at = AssetType.Model;
            assets.Add(new DataAsset(asset.Key.name, asset.Key.id, at, DataAsset.StatusType.readyToUse, "0"));
        }

        foreach (KeyValuePair<DataAsset, Texture2D> asset in _textureAssets)
        {
            AssetType at = AssetType.Image;
            assets.Add(new DataAsset(asset.Key.name, asset.Key.id, at, DataAsset.StatusType.readyToUse, "0"));
        }

        foreach (KeyValuePair<DataAsset, VideoData> asset in _videoAssets)
        {
            AssetType at = AssetType.Video;
            assets.Add(new DataAsset(asset.Key.name, asset.Key.id, at, DataAsset.StatusType.readyToUse, "0"));
        }

        foreach (KeyValuePair<DataAsset, AudioClip> asset in _audioClipAssets)
        {
            AssetType at = AssetType.Sound;
            assets.Add(new DataAsset(asset.Key.name, asset.Key.id, at, DataAsset.StatusType.readyToUse, "0"));
        }
        return assets;
    }
}
