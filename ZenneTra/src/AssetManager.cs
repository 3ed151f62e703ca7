/*
 * Connects a Unity app to a remote player API through BestHTTP and keeps a per-project file cache.
 * Request methods fill URL templates built in OnStart, and their callbacks mostly push an
 * EventArgs onto _eventQueue, which Update drains on the main thread into the matching public
 * event. Projects download one at a time: Update takes a queued project, prunes and compares the
 * cached manifest, and starts streamed requests for marked items; their callback writes the files,
 * rewrites the manifest and reports completion. LoadProjectItem reads a file on a pool thread for
 * Update to turn into a texture or asset. Awake must run before OnStart, and OnStart before any
 * request.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using GalvoVo;
using System.Text;
using System.Threading;
using System.Globalization;
using BestHTTP;
using Newtonsoft.Json;

/// <summary>
/// Component whose single live object is published through the static instance property in Awake,
/// so other code reaches it without a scene reference.
/// </summary>
public class AssetManager : MonoBehaviour
{
    #region Classes opening

    /// <summary>
    /// Serializable working copy of a project: the format written to and read from cache.obj, and
    /// the object graph Update and the download callbacks mutate while a project downloads.
    /// </summary>
    [Serializable]
    public class ProjectData
    {
        public float progress;
        public bool isDownloading;
        public List<ProjectItem> items = new List<ProjectItem>();
        public string id = String.Empty;

        public ProjectData()
        {
        }

        /// <summary>
        /// Builds a local copy from the engine type: scalar fields are copied and every item goes
        /// through ProjectItem.CreateFromEngine, so the result shares no item objects with the
        /// argument and starts with all runtime-only item flags at their defaults.
        /// </summary>
        public static ProjectData CreateFromEngine(GalvoVo.ProjectData projectData)
        {
            ProjectData r = new ProjectData();
            r.progress = projectData.progress;
            r.isDownloading = projectData.isDownloading;
            r.id = projectData.id;

            for (int i = 0; i < projectData.items.Count; i++)
            {
                r.AddItem(ProjectItem.CreateFromEngine(projectData.items[i]));
            }
            return r;
        }

        /// <summary>
        /// Reverse conversion, building new engine items from each local item; event args call it
        /// in their constructors, so subscribers get a snapshot taken at enqueue time rather than
        /// the live download objects.
        /// </summary>
        public GalvoVo.ProjectData ToEngineProjectData()
        {
            GalvoVo.ProjectData r = new GalvoVo.ProjectData();
            r.progress = this.progress;
            r.isDownloading = this.isDownloading;
            r.id = this.id;

            for (int i = 0; i < items.Count; i++)
            {
                r.AddItem(items[i].ToEngineProjectItem());
            }

            return r;
        }

        #region Inherited functions

        /// <summary>
        /// Returns the first item whose itemID matches, whatever its itemType; null when nothing
        /// matches or items is null.
        /// </summary>
        public ProjectItem this[string itemID]
        {
            get
            {
                if (items != null)
                {
                    for (var i = 0; i < items.Count; i++)
                    {
                        if (items[i].itemID == itemID)
                            return items[i];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The null check covers a list left null by JSON that holds "items": null, since
        /// Newtonsoft then overwrites the initialised list.
        /// </summary>
        public void AddItem(ProjectItem item)
        {
            if (items == null)
                items = new List<ProjectItem>();

            items.Add(item);
        }

        #endregion

        #region My functions

        /// <summary>
        /// Linear search for the first item matching both id and checksum; null when there is none.
        /// </summary>
        public ProjectItem GetItemByIdAndChecksum(string id, string checksum)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].itemID == id && items[i].checksum == checksum)
                    {
                        return items[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Items are matched on the (itemID, itemType) pair here; CleanProjectOnDisk and
        /// GetMarkedMissingItems both use this lookup to pair cached entries with freshly received
        /// ones.
        /// </summary>
        public ProjectItem GetItemByIdAndType(string id, string itemType)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].itemID == id && items[i].itemType == itemType)
                    {
                        return items[i];
                    }
                }
            }
            return null;
        }

        #endregion
    }

    /// <summary>
    /// One downloadable file of a project. Plain fields are persisted in cache.obj; the JsonIgnore
    /// fields live only in memory and are lost on every save and reload.
    /// </summary>
    [Serializable]
    public class ProjectItem
    {
        public string itemType = String.Empty;
        public string itemID = String.Empty;
        public string itemName = String.Empty;
        public string checksum = String.Empty;
        public string version = String.Empty;
        public string link = String.Empty;
        public string additionalData = String.Empty;
        /// <summary>
        /// Byte size as given by the server; GetTotalBytesFromProjectData sums it for marked items,
        /// widening each value to ulong.
        /// </summary>
        public int length = 0;
        public bool isCached = false;
        public string projectId = String.Empty;
        /// <summary>
        /// Fraction from 0 to 1, set per streamed chunk by OnProjectItemBinaryProgress and forced
        /// to 1 for items reused from cache.
        /// </summary>
        public float downloadProgress = 0;
        /// <summary>
        /// Set only once the whole stream has been written; together with version and storageLink
        /// it decides whether GetMarkedMissingItems may reuse the cached file.
        /// </summary>
        public bool savedToDisk = false;
        /// <summary>
        /// Stored relative to _baseAppPath, as in
        /// "/cache/&lt;projectId&gt;/&lt;itemID&gt;&lt;itemType&gt;"; FixStorageLinksForProject
        /// prepends the base path on copies handed to callers.
        /// </summary>
        public string storageLink = String.Empty;

        /// <summary>
        /// The request in flight for this item, kept so StopProjectDownload can abort it; cleared
        /// once the item is saved or its download fails.
        /// </summary>
        [JsonIgnore]
        public HTTPRequest httpReqObject;

        /// <summary>
        /// Set by GetMarkedMissingItems; Update starts requests only for marked items, and
        /// completion counts only marked items that are not yet saved.
        /// </summary>
        [JsonIgnore]
        public bool markForDownload;

        /// <summary>
        /// Switches the fragment writer from creating (truncating) the target file to appending, so
        /// only the first fragment batch of a download overwrites an older copy.
        /// </summary>
        [JsonIgnore]
        public bool firstWriteDone;

        /// <summary>
        /// Filled on the main thread by Update from a finished LoadJob: a Texture2D for image types
        /// or the first "model" asset of a ".wa" bundle.
        /// </summary>
        [JsonIgnore]
        public UnityEngine.Object loadedObject;

        public ProjectItem()
        {
        }

        /// <summary>
        /// Field-by-field copy of the persisted fields; the JsonIgnore fields are not copied, so
        /// the new item has no request, no load result and markForDownload false.
        /// </summary>
        public static ProjectItem CreateFromEngine(GalvoVo.ProjectItem projectItem)
        {
            return new ProjectItem()
            {
                itemType = projectItem.itemType,
                itemID = projectItem.itemID,
                checksum = projectItem.checksum,
                version = projectItem.version,
                link = projectItem.link,
                additionalData = projectItem.additionalData,
                length = projectItem.length,
                isCached = projectItem.isCached,
                projectId = projectItem.projectId,
                downloadProgress = projectItem.downloadProgress,
                savedToDisk = projectItem.savedToDisk,
                storageLink = projectItem.storageLink,
            };
        }

        public GalvoVo.ProjectItem ToEngineProjectItem()
        {
            return new GalvoVo.ProjectItem()
            {
                itemType = this.itemType,
                itemID = this.itemID,
                checksum = this.checksum,
                version = this.version,
                link = this.link,
                additionalData = this.additionalData,
                length = this.length,
                isCached = this.isCached,
                projectId = this.projectId,
                downloadProgress = this.downloadProgress,
                savedToDisk = this.savedToDisk,
                storageLink = this.storageLink,
            };
        }
    }

    /// <summary>
    /// Deserialisation target for the search and dynamic-list endpoints; the indexer reads and
    /// writes the array directly, so a null array or an out-of-range index throws.
    /// </summary>
    [Serializable]
    public class SearchResults
    {
        public GalvoVo.SearchItem[] items;
        public SearchResults() { }

        public GalvoVo.SearchItem this[int i]
        {
            get
            {
                return items[i];
            }
            set
            {
                items[i] = value;
            }
        }
    }

    [Serializable]
    public class ProjectReview
    {
        public string title;
        public string description;
        public int rating = 0;

        public ProjectReview()
        {
        }
    }

    /// <summary>
    /// One entry of the getpromotedcategories response, deserialised by Newtonsoft inside
    /// PromotedCategories.
    /// </summary>
    [Serializable]
    public class PromotedCategoryItem
    {
        public string id;
        public string name;
        public int order;
        public string methodName;
        public int projectType;

        public PromotedCategoryItem()
        {
        }
    }

    [Serializable]
    public class PromotedCategories
    {
        public PromotedCategoryItem[] items;

        public PromotedCategories()
        {
        }

        public PromotedCategoryItem this[int i]
        {
            get
            {
                return items[i];
            }
            set
            {
                items[i] = value;
            }
        }
    }

    #endregion

    #region Default events

    /// <summary>
    /// One delegate per event-args type, each following the (sender, args) pattern.
    /// </summary>
    public delegate void ProjectDataRequestEvent(object sender, ProjectDataRequestEventArgs e);
    public delegate void ProjectDownloadedEventHandler(object sender, ProjectDownloadEventArgs e);
    public delegate void ProjectToggleLikeEventHandler(object sender, ProjectLikeEventArgs e);
    public delegate void ImageTargetScanEventHandler(object sender, ImageTargetScanEventArgs e);
    public delegate void ProjectViewEventHandler(object sender, ProjectViewEventArgs e);
    public delegate void ErrorEventHandler(object sender, ProjectErrorEventArgs e);
    public delegate void FileSavedEventHandler(object sender, FileSavedEventArgs e);
    public delegate void ProjectInProgressEventHandler(object sender, ProjectProgressEventArgs e);
    public delegate void ProjectEngineFileDownloadedEventHandler(object sender, ProjectEngineFileDownloadEventArgs e);
    public delegate void SearchResultsDownloadedEventHandler(object sender, SearchResultsDownloadEventArgs e);
    public delegate void PromotedCategoriesEventHandler(object sender, PromotedCategoriesEventArgs e);
    public delegate void PromotedEntitisEventHandler(object sender, PromotedEntitisEventArgs e);
    public delegate void SessionStateEventHandler(object sender, SessionStateEventArgs e);

    /// <summary>
    /// Raised through the Raise* helpers below. Most reach subscribers from Update, on the main
    /// thread, after their args have sat in _eventQueue.
    /// </summary>
    public event ProjectDataRequestEvent OnProjectDataReceived;
    public event ProjectDownloadedEventHandler OnProjectDownloaded;
    public event ProjectToggleLikeEventHandler OnToggleProjectLike;
    public event ImageTargetScanEventHandler OnImageTargetScanSentEvent;
    public event ProjectViewEventHandler OnViewProjectRequestComplete;
    public event ErrorEventHandler OnError;
    public event FileSavedEventHandler OnFileSaved;
    public event ProjectInProgressEventHandler OnProjectProgress;
    public event ProjectEngineFileDownloadedEventHandler OnProjectEngineFileDownloaded;
    public event SearchResultsDownloadedEventHandler OnSearchResultsDownloaded;
    public event PromotedCategoriesEventHandler OnPromotedCategoriesDownloaded;
    public event PromotedEntitisEventHandler OnPromotedEntitisDownloaded;
    /// <summary>
    /// OnSessionStarted and OnSessionStopped share one args type; Update picks between them with
    /// the args' state flag.
    /// </summary>
    public event SessionStateEventHandler OnSessionStarted;
    public event SessionStateEventHandler OnSessionStopped;


    #endregion

    #region Events

    /// <summary>
    /// Converts to the engine type at construction, so later edits to the local ProjectData do not
    /// reach the args waiting in the queue.
    /// </summary>
    public class ProjectDataRequestEventArgs : EventArgs
    {
        public GalvoVo.ProjectData projectData;

        public ProjectDataRequestEventArgs(ProjectData projectData)
        {
            this.projectData = projectData.ToEngineProjectData();
        }
    }

    /// <summary>
    /// Same snapshot-on-construction rule as ProjectDataRequestEventArgs; it carries a finished
    /// project whose storage links have already been made absolute.
    /// </summary>
    public class ProjectDownloadEventArgs : EventArgs
    {
        public GalvoVo.ProjectData projectData;

        public ProjectDownloadEventArgs(ProjectData projectData)
        {
            this.projectData = projectData.ToEngineProjectData();
        }
    }

    public class ImageTargetScanEventArgs : EventArgs
    {
        public string imageName = String.Empty;
        public ImageTargetScanEventArgs(string imageName)
        {
            this.imageName = imageName;
        }
    }

    public class ProjectViewEventArgs : EventArgs
    {
        public string projectID = String.Empty;
        public ProjectViewEventArgs(string projectID)
        {
            this.projectID = projectID;
        }
    }

    public class ProjectLikeEventArgs : EventArgs
    {
        public string projectID = String.Empty;
        public bool like;
        public ProjectLikeEventArgs(string projectID, bool like)
        {
            this.projectID = projectID;
            this.like = like;
        }
    }

    /// <summary>
    /// Derives from System.IO.ErrorEventArgs and wraps the message in an Exception, so subscribers
    /// read it through GetException().Message.
    /// </summary>
    public class ProjectErrorEventArgs : ErrorEventArgs
    {
        /// <summary>
        /// Names the operation that failed, so one OnError handler can tell session, search,
        /// download and load failures apart.
        /// </summary>
        public enum ProjectErrorOrigin
        {
            GetProjectSerializedFile,
            GetProjectData,
            SearchByTargetID,
            SearchByKeyword,
            SearchByLocation,
            GetPromotedCategories,
            GetEntitiesDynamicRequest,
            BeginSession,
            EndSession,
            ToggleLike,
            DownloadProjectItemBinary,
            LoadingProjectItemFromMemory,
            CastingProjectItemFromBinary,
            ProjectProgressEvent,
            ProjectViewCount,
            ImageTargetScanCount
        }

        public ProjectErrorOrigin origin;
        /// <summary>
        /// Holds whatever identifier the failing call had: a project id, the session id, an image
        /// target name or, for keyword search errors, the request URI; it can be null.
        /// </summary>
        public string projectID = String.Empty;
        /// <summary>
        /// Set only by the four-argument constructor, which the item binary download paths use so
        /// handlers can inspect the failed request.
        /// </summary>
        public BestHTTP.HTTPRequest request;

        public ProjectErrorEventArgs(string projectID, string errorMsg, ProjectErrorOrigin origin, BestHTTP.HTTPRequest request) : base(new Exception(errorMsg))
        {
            this.projectID = projectID;
            this.origin = origin;
            this.request = request;
        }

        public ProjectErrorEventArgs(string projectID, string errorMsg, ProjectErrorOrigin origin) : base(new Exception(errorMsg))
        {
            this.projectID = projectID;
            this.origin = origin;
        }
    }

    public class FileSavedEventArgs : EventArgs
    {
        public ProjectItem item;

        public FileSavedEventArgs(ProjectItem item)
        {
            this.item = item;
        }
    }

    public class ProjectProgressEventArgs : EventArgs
    {
        public string projectId;
        public float progress;

        public ProjectProgressEventArgs(string projectId, float progress)
        {
            this.projectId = projectId;
            this.progress = progress;
        }
    }

    public class ProjectEngineFileDownloadEventArgs : EventArgs
    {
        public string projectID = String.Empty;
        public string projectFile = String.Empty;

        public ProjectEngineFileDownloadEventArgs(string projectID, string projectFile)
        {
            this.projectID = projectID;
            this.projectFile = projectFile;
        }
    }

    public class SearchResultsDownloadEventArgs : EventArgs
    {
        public SearchResults searchResults;
        public string targetID = String.Empty;

        public SearchResultsDownloadEventArgs(string targetID, SearchResults searchResults)
        {
            this.targetID = targetID;
            this.searchResults = searchResults;
        }
    }


    public class PromotedCategoriesEventArgs : EventArgs
    {
        public PromotedCategories promotedCategories;

        public PromotedCategoriesEventArgs(PromotedCategories promotedCategories)
        {
            this.promotedCategories = promotedCategories;
        }
    }

    public class PromotedEntitisEventArgs : EventArgs
    {
        public SearchResults promotedEntitis;
        public string groupId;

        public PromotedEntitisEventArgs(SearchResults promotedEntitis, string groupId)
        {
            this.promotedEntitis = promotedEntitis;
            this.groupId = groupId;
        }
    }

    public class SessionStateEventArgs : EventArgs
    {
        public string guid;
        public DateTime datetime;
        public bool state; // true for started, false for stopped

        public SessionStateEventArgs(string guid, DateTime datetime, bool state)
        {
            this.guid = guid;
            this.datetime = datetime;
            this.state = state;
        }
    }

    #endregion

    #region Custom classes and enums

    /// <summary>
    /// Selects which base URL the url property and GetServerIP return; Awake restores it from
    /// PlayerPrefs under TYPE_PREFS_KEY, stored as the enum name.
    /// </summary>
    public enum EntitiBuildType
    {
        Development,
        Production,
        Custom
    }

    #endregion

    #region Public variables

    /// <summary>
    /// Sent as the uversion query value of every project data request; it is inlined into the
    /// template rather than passed to string.Format.
    /// </summary>
    public const string UNITY_BUNDLE_VERSION = "5";
    public const string TYPE_PREFS_KEY = "BuildType";
    /// <summary>
    /// When true, OnGetProjectDataRequestFinished rewrites every item link to go through a fixed
    /// proxy endpoint, with the original link appended as its objUrl value.
    /// </summary>
    public bool overrideLinksForChina = false;
    /// <summary>
    /// Sent by SearchByLocation as a GetProjectTypeID code and by DownloadDynamicProjectList as the
    /// raw enum integer.
    /// </summary>
    public GalvoVo.ProjectType projectType = ProjectType.Both;
    public EntitiBuildType buildType = EntitiBuildType.Production;
    /// <summary>
    /// OS name reported to the server while running in the Windows or macOS editor, where GetOSName
    /// has no real player platform to report.
    /// </summary>
    public string debugOsName = "ios";

    /// <summary>
    /// Persisted in PlayerPrefs and read on every access, returning the literal "empty" when never
    /// set; debug logs print "***" in its place.
    /// </summary>
    public static string DeveloperToken
    {
        get { return PlayerPrefs.GetString("DEVELOPER_TOKEN_STRING", "empty"); }
        set { PlayerPrefs.SetString("DEVELOPER_TOKEN_STRING", value); }
    }

    /// <summary>
    /// Sent as the lim query value of all three search types.
    /// </summary>
    public int maxSearchResults = 30;
    /// <summary>
    /// While false, Update starts no queued project; queued projects stay in the queue until it is
    /// set back to true.
    /// </summary>
    public bool shouldProcessAwaitingProjects = true;

    /// <summary>
    /// Picks the base URL for the current buildType; Awake uses it to detect an empty address,
    /// while OnStart builds its templates from GetServerIP.
    /// </summary>
    public string url
    {
        get
        {
            switch (buildType)
            {
                case EntitiBuildType.Development:
                    return developmentUrl;
                case EntitiBuildType.Production:
                    return productionUrl;
                case EntitiBuildType.Custom:
                    return customUrl;
                default:
                    return productionUrl;
            }
        }
    }

    public string developmentUrl = "http://dev-playerapi.example";
    public string productionUrl = "https://prodplayerapi.example";
    /// <summary>
    /// Filled from the CUSTOM_URL PlayerPrefs key in Awake; if empty while buildType is Custom,
    /// Awake falls back to Production.
    /// </summary>
    public string customUrl;

    /// <summary>
    /// Set to Application.streamingAssetsPath in Awake; every cache path and every relative
    /// storageLink is resolved against it.
    /// </summary>
    private string _baseAppPath = string.Empty;

    #endregion

    #region Private members and properties

    /// <summary>
    /// The single project whose items are downloading; null means idle. Update starts another
    /// project only while this is null, and completion, StopProjectDownload or a cache-only load
    /// clear it.
    /// </summary>
    private ProjectData projectBeingDownloaded;

    /// <summary>
    /// Filled from HTTP callbacks and pool threads under its own lock and drained by Update under
    /// the same lock.
    /// </summary>
    Queue<EventArgs> _eventQueue;
    /// <summary>
    /// FIFO of projects waiting to download, guarded by locking the queue itself; Update also holds
    /// that lock while deciding whether to start the next project.
    /// </summary>
    Queue<ProjectData> _projectsDownloadQueue;

    /// <summary>
    /// Serialises reads and rewrites of cache.obj between manifest pruning, item marking, public
    /// cache loads and the save after each finished item.
    /// </summary>
    object _cacheLockObject;

    /// <summary>
    /// At most one search is in flight across all three search types: starting a search aborts this
    /// one, and the finishing callbacks reset it to null.
    /// </summary>
    HTTPRequest _globalSearchRequest;

    /// <summary>
    /// Stored in and fetched from OMap under the AssetManager type; it reads whatever Awake last
    /// registered.
    /// </summary>
    public static AssetManager instance
    {
        get
        {
            return OMap.Get<AssetManager>();
        }
        private set
        {
            OMap.Set(typeof(AssetManager), value);
        }
    }

    /// <summary>
    /// Jobs whose bytes LoadFileProc has read on a pool thread, waiting for Update to build Unity
    /// objects from them on the main thread.
    /// </summary>
    Queue<LoadJob> _loadJobQueue;
    Dictionary<string, object> _loadedAssets;

    #region Service properties and members

    /// <summary>
    /// 32 hex digits: OnStart strips the dashes from a new Guid, so a 36-character Guid string
    /// becomes 32 characters; it is sent with session, like, view and scan requests.
    /// </summary>
    public static string sessionId { get; set; }

    /// <summary>
    /// Composite format strings built in OnStart and filled with string.Format by the request
    /// methods; they stay null until OnStart runs.
    /// </summary>
    private string _serviceProjectDataUrl;
    private string _serviceProjectSerializedFileUrl;
    private string _serviceSearchByTargetUrl;
    private string _serviceSearchByKeywordUrl;
    private string _serviceSearchByLocationUrl;
    private string _servicePromotedCategoriesUrl;
    private string _servicePromotedEntitiesDynamicRequest;
    private string _serviceBeginSessionUrl;
    private string _serviceEndSessionUrl;
    private string _serviceLikeUnlikeUrl;
    private string _serviceViewProjectUrl;
    private string _serviceScanImageTargetUrl;

    #endregion
    #endregion

    #region Public Interface functions

    /// <summary>
    /// Reads and deserialises cache.obj for a project, returning null when the file is absent or
    /// reading raises an IOException. It takes no lock itself; the pruning and marking methods call
    /// it while holding _cacheLockObject.
    /// </summary>
    private ProjectData LoadCachedDataForProjectInternal(string projectId)
    {
        ProjectData cached = null;

        if (DoesCacheFileExist(projectId))
        {
            try
            {
                string jsonData = File.ReadAllText(GetCachePath(projectId));
                cached = JsonConvert.DeserializeObject<ProjectData>(jsonData);
            }
            catch (IOException)
            {
            }
        }

        return cached;
    }

    /// <summary>
    /// For project "abc" this yields &lt;_baseAppPath&gt;/cache/abc/cache.obj, the manifest that
    /// lists the project's items and their relative storage links.
    /// </summary>
    public string GetCachePath(string projectID)
    {
        return _baseAppPath + "/cache/" + projectID + "/cache.obj";
    }

    public bool DoesCacheFileExist(string projectID)
    {
        string path = GetCachePath(projectID);

        if (File.Exists(path))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Creates the cache root first and then the project folder beneath it; existing folders are
    /// left alone.
    /// </summary>
    private void CreateCacheDirectory(string projectID)
    {
        if (!Directory.Exists(_baseAppPath + "/cache/"))
        {
            Directory.CreateDirectory(_baseAppPath + "/cache/");
        }

        if (!Directory.Exists(_baseAppPath + "/cache/" + projectID))
        {
            Directory.CreateDirectory(_baseAppPath + "/cache/" + projectID);
        }
    }

    /// <summary>
    /// Returns the absolute project folder, creating it on demand; the download callback calls it
    /// before opening any file in it.
    /// </summary>
    private string GetCacheDirectory(string projectID)
    {
        string path = _baseAppPath + "/cache/" + projectID;

        if (!Directory.Exists(path))
        {
            CreateCacheDirectory(projectID);
        }

        return path;
    }

    /// <summary>
    /// Serialises the whole project, JsonIgnore fields excluded, and overwrites cache.obj. No
    /// folder is created here: callers reach it only after GetCacheDirectory ran or the manifest
    /// was read from the folder.
    /// </summary>
    private void SaveToCache(ProjectData data)
    {
        string jsonSerialized = JsonConvert.SerializeObject(data);

        if (data != null)
        {
            File.WriteAllText(GetCachePath(data.id), jsonSerialized);
        }
    }

    /// <summary>
    /// Sums length over items with markForDownload set; unmarked items, a null project and a null
    /// item list all count as 0 bytes.
    /// </summary>
    private ulong GetTotalBytesFromProjectData(ProjectData data)
    {
        ulong totalBytes = 0;

        if (data != null && data.items != null)
        {
            for (int i = 0; i < data.items.Count; i++)
            {
                if (data.items[i].markForDownload == true)
                {
                    totalBytes += Convert.ToUInt64(data.items[i].length);
                }
            }
        }

        return totalBytes;
    }

    /// <summary>
    /// Prunes the cached manifest against the newly received project data. Each cached non-viewer
    /// item whose id and type pair no longer appears in the new data has its file deleted and its
    /// entry removed, and cache.obj is rewritten after each removal. Example: cache lists A(.png)
    /// and B(.wa), new data lists only A, so B's file is deleted and the manifest keeps A. Without
    /// a manifest nothing happens.
    /// </summary>
    private void CleanProjectOnDisk(ProjectData downloaded)
    {
        lock (_cacheLockObject)
        {
            ProjectData cached = this.LoadCachedDataForProjectInternal(downloaded.id);
            if (cached == null)
            {
                return;
            }

            // Removals go to this separate copy so cached.items can be iterated without modifying
            // the list being looped over.
            ProjectData fileSystemSafeData = new ProjectData();
            fileSystemSafeData.id = cached.id;
            fileSystemSafeData.isDownloading = cached.isDownloading;
            fileSystemSafeData.progress = cached.progress;

            fileSystemSafeData.items.AddRange(cached.items);

            // Will search and mark all cached files on HDD by their actual file names and not by their checksum.
            for (int i = 0; i < cached.items.Count; i++)
            {
                ProjectItem cachedItem = cached.items[i];

                // Items whose type contains "viewer" are never deleted or dropped from the
                // manifest here.
                if (cachedItem.itemType.Contains("viewer"))
                {
                    continue;
                }

                ProjectItem itemDownloaded = downloaded.GetItemByIdAndType(cachedItem.itemID, cachedItem.itemType);

                if (itemDownloaded == null)
                {
                    try
                    {
                        string storedFilePath = _baseAppPath + cachedItem.storageLink;
                        // The stored link is resolved and must fall inside the cache folder before
                        // deletion, so a link such as "/cache/p/../../x" is left untouched.
                        if (IsPathInsideDirectory(storedFilePath, _baseAppPath + "/cache/"))
                        {
                            File.Delete(storedFilePath);
                        }
                    }
                    catch (IOException)
                    {
                        Debug.Log("Error trying to delete non-existing file: " + _baseAppPath + cachedItem.storageLink);
                    }
                    // The entry is dropped even if deletion failed or was skipped, so the manifest
                    // stops referring to the file.
                    fileSystemSafeData.items.Remove(cachedItem);
                    this.SaveToCache(fileSystemSafeData);
                }
            }
        }
    }

    /// <summary>
    /// Decides, item by item, which entries of the new data must be fetched, by comparing them with
    /// the cached manifest under _cacheLockObject. The returned project reuses the same item
    /// objects as the argument, so their flags change on the caller's data too.
    /// </summary>
    private ProjectData GetMarkedMissingItems(ProjectData downloaded)
    {
        lock (_cacheLockObject)
        {
            ProjectData markedData = new ProjectData();
            markedData.id = downloaded.id;

            ProjectData cached = this.LoadCachedDataForProjectInternal(downloaded.id);

            if (cached == null)
            {
                // Nothing in cache. Download all items
                for (int i = 0; i < downloaded.items.Count; i++)
                {
                    // With no manifest every item is marked, so a project seen for the first time
                    // downloads completely.
                    ProjectItem downloadedItem = downloaded.items[i];

                    downloadedItem.markForDownload = true;

                    markedData.AddItem(downloadedItem);
                }
                return markedData;
            }

            // Have at least some data, update only invalid items
            for (int j = 0; j < downloaded.items.Count; j++)
            {
                // A cached match with the same version, savedToDisk true and a storage link is
                // reused; anything else is marked. Example: cached v2 saved at "/cache/p/i.png"
                // and new v2 keeps that link with progress 1, while new v3, a half-saved item or
                // an unknown item is marked.
                ProjectItem downloadedItem = downloaded.items[j];

                ProjectItem cachedItem = cached.GetItemByIdAndType(downloadedItem.itemID, downloadedItem.itemType);

                if (cachedItem != null)
                {
                    if (cachedItem.version != downloadedItem.version)
                    {
                        downloadedItem.markForDownload = true;
                    }
                    else if (cachedItem.savedToDisk == false)
                    {
                        downloadedItem.markForDownload = true;
                    }
                    else if (string.IsNullOrEmpty(cachedItem.storageLink))
                    {
                        downloadedItem.markForDownload = true;
                    }
                    else
                    {
                        // Reused items take over the cached relative link and count as complete in
                        // progress averages; markForDownload stays false from creation.
                        downloadedItem.savedToDisk = true;
                        downloadedItem.storageLink = cachedItem.storageLink;
                        downloadedItem.downloadProgress = 1;
                    }
                }
                else
                {
                    downloadedItem.markForDownload = true;
                }

                markedData.AddItem(downloadedItem);
            }

            return markedData;
        }
    }

    /// <summary>
    /// Both paths go through Path.GetFullPath, and the directory is given exactly one trailing
    /// separator so a sibling like "/cache2/x" does not match "/cache". The ordinal comparison is
    /// case-sensitive.
    /// </summary>
    private static bool IsPathInsideDirectory(string path, string directory)
    {
        string fullDirectory = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(fullDirectory, StringComparison.Ordinal);
    }

    /// <summary>
    /// Prepends _baseAppPath to every storageLink in place, turning "/cache/p/i.png" into an
    /// absolute path; applying it twice to one object would prefix the base path twice.
    /// </summary>
    private void FixStorageLinksForProject(ProjectData projectData)
    {
        for (int i = 0; i < projectData.items.Count; i++)
        {
            projectData.items[i].storageLink = _baseAppPath + projectData.items[i].storageLink;
        }
    }

    /// <summary>
    /// Carries an item to a pool thread and its file bytes back; binary is null until LoadFileProc
    /// reads it.
    /// </summary>
    private class LoadJob
    {
        public ProjectItem item;
        public byte[] binary;

        public LoadJob(ProjectItem item, byte[] binary)
        {
            this.item = item;
            this.binary = binary;
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread. The storageLink is passed straight to File.Exists, so it must
    /// already be absolute; the whole file is read into memory and the job queued for Update, or an
    /// error event queued if the file is missing.
    /// </summary>
    private void LoadFileProc(object loadJobObject)
    {
        LoadJob job = loadJobObject as LoadJob;

        if (File.Exists(job.item.storageLink))
        {
            job.binary = File.ReadAllBytes(job.item.storageLink);

            lock (_loadJobQueue)
            {
                _loadJobQueue.Enqueue(job);
            }
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(job.item.projectId, "Attempting to load a file which doesn't exist", ProjectErrorEventArgs.ProjectErrorOrigin.LoadingProjectItemFromMemory));
        }
    }

    /// <summary>
    /// Maps the running platform to the OS name the server expects; both editors report
    /// debugOsName, and any unlisted platform reports "windows".
    /// </summary>
    private string GetOSName()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return "windows";
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return debugOsName;
        }

        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            return "osx";
        }

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            return debugOsName;
        }

        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            return "linux";
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            return "android";
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return "ios";
        }

        return "windows";
    }

    private string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    private string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    private string GetOSFullNameAndVersion()
    {
        return SystemInfo.operatingSystem;
    }

    /// <summary>
    /// Every caller-supplied or device value goes through the PerformPercentEncoding extension
    /// before being spliced into a URL template.
    /// </summary>
    private string EscapeArgument(string arg)
    {
        return arg.PerformPercentEncoding();
    }

    /// <summary>
    /// Same choice as the url property, except that the fallback starts as developmentUrl; OnStart
    /// builds every service URL from this value.
    /// </summary>
    private string GetServerIP()
    {
        string server = developmentUrl;

        switch (buildType)
        {
            case EntitiBuildType.Production:
                server = productionUrl;
                break;
            case EntitiBuildType.Custom:
                server = customUrl;
                break;
        }

        return server;
    }

    /// <summary>
    /// Wire codes for project type: AugmentedReality is "0", VirtualReality "1", and Both or any
    /// other value "10".
    /// </summary>
    private string GetProjectTypeID(ProjectType type)
    {
        switch (type)
        {
            case ProjectType.AugmentedReality:
                return "0";
            case ProjectType.VirtualReality:
                return "1";
            case ProjectType.Both:
                return "10";
            default:
                return "10";
        }
    }

    /// <summary>
    /// The 0x0 texture is only a placeholder; LoadImage replaces its size and contents with the
    /// decoded PNG or JPEG, without mipmaps.
    /// </summary>
    private Texture2D LoadTextureFromBytes(byte[] bytes)
    {
        Texture2D t = new Texture2D(0, 0, TextureFormat.ARGB32, false);
        t.LoadImage(bytes);
        return t;
    }

    /// <summary>
    /// Starts a streamed request for one item: 1 MB fragments, a three-minute timeout and progress
    /// reporting. The item rides along as the request Tag so both callbacks can recover it, and
    /// httpReqObject keeps the request abortable.
    /// </summary>
    private void DownloadProjectItemBinary(ProjectItem item)
    {
        if (item != null)
        {
            HTTPRequest request = new HTTPRequest(new Uri(item.link), this.OnProjectItemBinaryDownloaded);
            item.httpReqObject = request;
            request.Tag = item;
            request.OnProgress += this.OnProjectItemBinaryProgress;
            request.Timeout = TimeSpan.FromMinutes(3);
            request.StreamFragmentSize = 1024 * 1024;
            request.UseStreaming = true;
            request.Send();
        }
    }

    /// <summary>
    /// Creates the lock object and queues before anything can enqueue, restores buildType and
    /// customUrl from PlayerPrefs, and falls back to Production (persisting it) when the chosen URL
    /// is empty; the warning is logged before that fallback. It also caps the thread pool at 5
    /// worker and 5 I/O threads and BestHTTP at 6 connections per server.
    /// </summary>
    private void Awake()
    {
        instance = this;

        _cacheLockObject = new object();

        _projectsDownloadQueue = new Queue<ProjectData>();
        _eventQueue = new Queue<EventArgs>();

        customUrl = PlayerPrefs.GetString("CUSTOM_URL", String.Empty);
        buildType = (EntitiBuildType)Enum.Parse(typeof(EntitiBuildType), PlayerPrefs.GetString(TYPE_PREFS_KEY, "Production"));

        Debug.LogWarning("Using build type " + buildType + " with url " + url);

        if (String.IsNullOrEmpty(url))
        {
            Debug.LogError("Empty url. falling pack to production");
            buildType = EntitiBuildType.Production;
            PlayerPrefs.SetString(TYPE_PREFS_KEY, buildType.ToString());
        }

        #region BestHTTP threads control and request timeouts control

        // Threads
        ThreadPool.SetMaxThreads(5, 5);

        // Request number
        BestHTTP.HTTPManager.MaxConnectionPerServer = 6;
        BestHTTP.HTTPManager.UseAlternateSSLDefaultValue = false;

        #endregion

        _loadJobQueue = new Queue<LoadJob>();

        _baseAppPath = Application.streamingAssetsPath;
    }

    /// <summary>
    /// Not a Unity message, so it must be called after Awake; until then every URL template is null
    /// and the request methods' string.Format calls throw. Each call subscribes the log handlers
    /// again, creates a new session id and starts a session.
    /// </summary>
    public void OnStart()
    {
        string server = GetServerIP();

        // Placeholders are filled by the matching request method; here {0} id, {1} os, {2} device
        // id and {3} developer token, with uversion fixed by UNITY_BUNDLE_VERSION.
        _serviceProjectDataUrl = server + "/api/project/getprojectdatainfoplayer?" + "id={0}&os={1}&deviceid={2}&uversion=" + UNITY_BUNDLE_VERSION + "&developerToken={3}&isMp4=true";
        _serviceProjectSerializedFileUrl = server + "/api/project/getprojectdata?" + "id={0}&developerToken={1}";
        _serviceSearchByTargetUrl = server + "/api/project/searchbytargetid?" + "id={0}&lat={1}&lng={2}&lim={3}&rad={4}&developertoken={5}&projecttype={6}&deviceId={7}";
        _serviceSearchByKeywordUrl = server + "/api/project/searchbykeyword?" + "keywords={0}&lat={1}&lng={2}&lim={3}&rad={4}&developertoken={5}&projecttype={6}&deviceId={7}";
        _serviceSearchByLocationUrl = server + "/api/project/searchbylocation?" + "lat={0}&lng={1}&lim={2}&rad={3}&developertoken={4}&projecttype={5}&deviceId={6}";
        _servicePromotedCategoriesUrl = server + "/api/promotedcategory/getpromotedcategories?" + "playertype={0}&projecttype={1}&getProjectCategories=true";
        // {0} is a path segment taken from the caller's method name, not a query value;
        // DownloadDynamicProjectList fills it.
        _servicePromotedEntitiesDynamicRequest = server + "/api/promotedcategory/{0}" + "?deviceId={1}&playerType={2}";
        _serviceBeginSessionUrl = server + "/api/project/setsessionstarted?" + "deviceid={0}&devicename={1}&os={2}&osversion={3}&sessionid={4}";
        _serviceEndSessionUrl = server + "/api/project/setsessionstopped?" + "deviceid={0}&devicename={1}&os={2}&osversion={3}&sessionid={4}";
        _serviceLikeUnlikeUrl = server + "/api/project/likeunlike?" + "deviceId={0}&entitiid={1}&sessionId={2}";
        _serviceViewProjectUrl = server + "/api/project/addview?" + "deviceId={0}&entitiid={1}&sessionId={2}";
        _serviceScanImageTargetUrl = server + "/api/project/addscanlogbytargetid?" + "targetId={0}&lat={1}&lng={2}&sessionid={3}&deviceid={4}";

        this.OnSessionStarted += AssetManager_OnSessionStarted;
        this.OnSessionStopped += AssetManager_OnSessionStopped;

        sessionId = System.Guid.NewGuid().ToString().Replace("-", string.Empty);
        StartSession();
    }

    private void AssetManager_OnSessionStopped(object sender, SessionStateEventArgs e)
    {
        Debug.Log("session stopped for guid: " + e.guid);
    }

    private void AssetManager_OnSessionStarted(object sender, SessionStateEventArgs e)
    {
        Debug.Log("session started for guid: " + e.guid);
    }

    /// <summary>
    /// Runs three phases each frame: start the next queued project if none is downloading, dispatch
    /// every queued event on the main thread, then build Unity objects from finished load jobs.
    /// </summary>
    private void Update()
    {
        lock (_projectsDownloadQueue)
        {
            // A project starts only when processing is enabled, nothing is downloading and the
            // queue is not empty, so at most one project is dequeued per frame.
            if (shouldProcessAwaitingProjects == true && projectBeingDownloaded == null && _projectsDownloadQueue.Count > 0)
            {
                ProjectData downloaded = _projectsDownloadQueue.Dequeue();

                if (downloaded.items != null && downloaded.items.Count > 0)
                {
                    // Pruning runs first so GetMarkedMissingItems compares against a manifest that
                    // no longer lists removed items.
                    this.CleanProjectOnDisk(downloaded);

                    projectBeingDownloaded = this.GetMarkedMissingItems(downloaded);

                    bool sendFinishEvent = false;
                    for (int i = 0; i < projectBeingDownloaded.items.Count; i++)
                    {
                        if (projectBeingDownloaded.items[i].markForDownload)
                        {
                            sendFinishEvent = true;
                            // The item's projectId names the cache folder and the storage link its
                            // download will produce, so it is set before the request starts.
                            projectBeingDownloaded.items[i].projectId = projectBeingDownloaded.id;
                            DownloadProjectItemBinary(projectBeingDownloaded.items[i]);
                        }
                    }

                    // When every item was reusable the finished event is raised at once, directly
                    // rather than through the queue, with links made absolute.
                    if (!sendFinishEvent)
                    {
                        FixStorageLinksForProject(projectBeingDownloaded);
                        RaiseProjectDownloadedEvent(this, new ProjectDownloadEventArgs(projectBeingDownloaded));
                    }
                }
                else
                {
                    // A project received without items is served from the cache alone: if a
                    // manifest exists its absolute-linked copy is queued as downloaded, otherwise
                    // nothing is reported.
                    ProjectData cachedData = this.LoadCachedDataForProjectInternal(downloaded.id);

                    if (cachedData != null)
                    {
                        projectBeingDownloaded = null;
                        FixStorageLinksForProject(cachedData);
                        EnqueueEvent(new ProjectDownloadEventArgs(cachedData));
                    }
                    else
                    {
                        projectBeingDownloaded = null;
                    }
                }
            }
        }

        // The lock is held while handlers run; it is reentrant on this thread, so a handler that
        // enqueues adds to the same loop, while other threads block until dispatch ends.
        lock (_eventQueue)
        {
            while (_eventQueue.Count > 0)
            {
                EventArgs t = DequeueEvent();

                #region RaiseEvents

                if (t is ProjectProgressEventArgs)
                {
                    RaiseProjectProgressEvent(this, t as ProjectProgressEventArgs);
                }
                else if (t is FileSavedEventArgs)
                {
                    RaiseFileSavedEvent(this, t as FileSavedEventArgs);
                }
                else if (t is ProjectDataRequestEventArgs)
                {
                    RaiseProjectDataRequestEvent(this, t as ProjectDataRequestEventArgs);
                }
                else if (t is ProjectDownloadEventArgs)
                {
                    RaiseProjectDownloadedEvent(this, t as ProjectDownloadEventArgs);
                }
                else if (t is PromotedEntitisEventArgs)
                {
                    RaisePromotedEntitisDownloaded(this, t as PromotedEntitisEventArgs);
                }
                else if (t is PromotedCategoriesEventArgs)
                {
                    RaisePromotedCategoriesDownloaded(this, t as PromotedCategoriesEventArgs);
                }
                else if (t is SearchResultsDownloadEventArgs)
                {
                    RaiseSearchResultsDownloaded(this, t as SearchResultsDownloadEventArgs);
                }
                else if (t is ProjectViewEventArgs)
                {
                    RaiseProjectViewSentEvent(this, t as ProjectViewEventArgs);
                }
                else if (t is ImageTargetScanEventArgs)
                {
                    RaiseImageTargetScanSentEvent(this, t as ImageTargetScanEventArgs);
                }
                else if (t is ProjectLikeEventArgs)
                {
                    RaiseProjectToggleLikeEvent(this, t as ProjectLikeEventArgs);
                }
                else if (t is SessionStateEventArgs)
                {
                    // Session args carry a state flag: true goes to OnSessionStarted, false to
                    // OnSessionStopped.
                    SessionStateEventArgs args = t as SessionStateEventArgs;
                    if (args.state == true)
                    {
                        RaiseSessionStartedEvent(this, args);
                    }
                    else
                    {
                        RaiseSessionStoppedEvent(this, args);
                    }
                }
                else if (t is ProjectEngineFileDownloadEventArgs)
                {
                    RaiseProjectEngineFileDownloadedEvent(this, t as ProjectEngineFileDownloadEventArgs);
                }
                else if (t is ProjectErrorEventArgs)
                {
                    RaiseOnError(this, t as ProjectErrorEventArgs);
                }

                #endregion
            }
        }

        lock (_loadJobQueue)
        {
            while (_loadJobQueue.Count > 0)
            {
                LoadJob job = _loadJobQueue.Dequeue();

                // itemType is lowercased before comparing, so ".PNG", ".Jpg" and ".jpeg" all
                // decode to a Texture2D.
                if (job.item.itemType.ToLower().Equals(".png") || job.item.itemType.ToLower().Equals(".jpg") || job.item.itemType.ToLower().Equals(".jpeg"))
                {
                    Texture2D t2d = LoadTextureFromBytes(job.binary);
                    job.item.loadedObject = t2d;
                }
                else if (job.item.itemType.ToLower().Equals(".wa"))
                {
                    // The bundle is loaded from the bytes and the first asset whose path contains
                    // "model" is kept; Unload(false) then releases the bundle while the loaded
                    // asset stays alive.
                    AssetBundle ab = AssetBundle.LoadFromMemory(job.binary);

                    string[] assets_paths = ab.GetAllAssetNames();

                    for (int i = 0; i < assets_paths.Length; i++)
                    {
                        if (assets_paths[i].ToLower().Contains("model"))
                        {
                            job.item.loadedObject = ab.LoadAsset(assets_paths[i]);
                            ab.Unload(false);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// On pause it waits for the end-session request; on resume it sends a new start request under
    /// the same sessionId. StartCoroutine finds StopSessionCoroutine by its name string, so
    /// renaming that method breaks this.
    /// </summary>
    IEnumerator OnApplicationPause(bool pauseStatus)
    {
        if (!String.IsNullOrEmpty(sessionId))
        {
            if (pauseStatus)
            {
                yield return StartCoroutine("StopSessionCoroutine", sessionId);
            }
            else
            {
                this.StartSession();
            }
        }
    }

    /// <summary>
    /// Deletes the whole cache tree, manifests included, so every project downloads in full next
    /// time; an IOException is only logged.
    /// </summary>
    public void ClearCache()
    {
        try
        {
            Directory.Delete(_baseAppPath + "/cache", true);
            Debug.Log("<color=green>Success in deleting cache folder</color>");
        }
        catch (IOException exception)
        {
            Debug.Log("<color=red>Error deleting cache folder: </color>" + exception.Message);
        }
    }

    /// <summary>
    /// Public locked variant of the manifest read: it logs IO failures instead of swallowing them,
    /// makes the storage links absolute, and returns an engine copy, or null when the project has
    /// no manifest.
    /// </summary>
    public GalvoVo.ProjectData LoadCachedDataForProject(string projectId)
    {
        lock (_cacheLockObject)
        {
            ProjectData pdata = null;
            try
            {
                string jsonData = null;

                if (DoesCacheFileExist(projectId))
                {
                    jsonData = File.ReadAllText(GetCachePath(projectId));
                    pdata = JsonConvert.DeserializeObject<ProjectData>(jsonData);
                }
            }
            catch (IOException ex)
            {
                Debug.Log("Error trying to load cached object for project: " + projectId + " " + ex.Message.ToString());
            }

            if (pdata == null)
            {
                return null;
            }

            this.FixStorageLinksForProject(pdata);

            return pdata.ToEngineProjectData();
        }
    }

    /// <summary>
    /// Removes one project's folder recursively, so its next download fetches every item; an
    /// IOException is only logged.
    /// </summary>
    public void ClearProjectCache(string projectId)
    {
        try
        {
            Directory.Delete(_baseAppPath + "/cache/" + projectId, true);
            Debug.Log("<color=green>Success in deleting cache folder for project: " + projectId + "</color>");
        }
        catch (IOException exception)
        {
            Debug.Log("<color=red>Error deleting cache folder for project: " + projectId + "</color>" + exception.Message);
        }
    }

    /// <summary>
    /// Converts the engine data to the local type and sums the length of items marked for download.
    /// </summary>
    public ulong GetTotalBytes(GalvoVo.ProjectData projectData)
    {
        return GetTotalBytesFromProjectData(ProjectData.CreateFromEngine(projectData));
    }

    public bool CanAssetsBeDownloadedAndSaved(ulong totalAssetsByteSize)
    {
        return true;
    }

    /// <summary>
    /// Copies the queue under its lock and scans the copy outside it; the project currently
    /// downloading is not in the queue and so is not found here.
    /// </summary>
    public bool IsProjectInDownloadQueue(string projectId)
    {
        ProjectData[] projects = null;
        lock (_projectsDownloadQueue)
        {
            projects = _projectsDownloadQueue.ToArray();
        }

        for (int i = 0; i < projects.Length; i++)
        {
            if (projects[i].id.Equals(projectId))
            {
                // We found one. The project is already in the download queue.
                return true;
            }
        }

        // Nothing == the project is not in the download queue.
        return false;
    }

    /// <summary>
    /// Runs the same marking as Update against the current manifest. Example: three items, one
    /// cached with the same version and saved to disk, gives 2.
    /// </summary>
    public int CountDownloadsRequired(GalvoVo.ProjectData projectData)
    {
        ProjectData requiredDownloads = GetMarkedMissingItems(ProjectData.CreateFromEngine(projectData));

        int res = 0;

        for (int i = 0; i < requiredDownloads.items.Count; i++)
        {
            if (requiredDownloads.items[i].markForDownload)
            {
                res++;
            }
        }

        return res;
    }

    /// <summary>
    /// Empties only the waiting queue; a project already downloading continues until
    /// StopProjectDownload or completion.
    /// </summary>
    public void ClearAllPendingDownloads()
    {
        lock (_projectsDownloadQueue)
        {
            _projectsDownloadQueue.Clear();
        }
    }

    public string GetCacheDirectoryForProject(string projectID)
    {
        return GetCacheDirectory(projectID);
    }

    /// <summary>
    /// Works on a converted copy of the item, so its storageLink must already be absolute, as
    /// LoadCachedDataForProject returns it; the read happens on a pool thread and the result is
    /// finished by Update.
    /// </summary>
    public void LoadProjectItem(GalvoVo.ProjectItem item)
    {
        ThreadPool.QueueUserWorkItem(new WaitCallback(LoadFileProc), new LoadJob(ProjectItem.CreateFromEngine(item), null));
    }

    /// <summary>
    /// The only producer path into _eventQueue, callable from HTTP callbacks and pool threads
    /// alike.
    /// </summary>
    private void EnqueueEvent(EventArgs args)
    {
        lock (_eventQueue)
        {
            _eventQueue.Enqueue(args);
        }
    }

    /// <summary>
    /// Takes no lock itself; Update calls it only while holding the _eventQueue lock.
    /// </summary>
    private EventArgs DequeueEvent()
    {
        if (_eventQueue.Count > 0)
        {
            return _eventQueue.Dequeue();
        }

        return null;
    }

    /// <summary>
    /// Sends device id, model, OS name, full OS string and sessionId; OnStartSessionRequestFinished
    /// queues the started event or a BeginSession error.
    /// </summary>
    private void StartSession()
    {
        string[] parameters = { EscapeArgument(GetDeviceID()), EscapeArgument(GetDeviceModel()), EscapeArgument(GetOSName()), EscapeArgument(GetOSFullNameAndVersion()), EscapeArgument(sessionId) };
        string generatedUrl = string.Format(_serviceBeginSessionUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]);

        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnStartSessionRequestFinished);
        request.Send();
    }

    /// <summary>
    /// Blocks the calling thread until the WWW request completes, then queues either an EndSession
    /// error or a stopped event carrying the encoded session id.
    /// </summary>
    private void StopSessionOnQuit(string sessionId)
    {
        string[] parameters = { EscapeArgument(GetDeviceID()), EscapeArgument(GetDeviceModel()), EscapeArgument(GetOSName()), EscapeArgument(GetOSFullNameAndVersion()), EscapeArgument(sessionId) };
        string generatedUrl = string.Format(_serviceEndSessionUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]);

        WWW www = new WWW(generatedUrl);

        while (www.isDone == false)
        {
        }
        if (!String.IsNullOrEmpty(www.error))
        {
            EnqueueEvent(new ProjectErrorEventArgs(null, www.error, ProjectErrorEventArgs.ProjectErrorOrigin.EndSession));
        }
        else
        {
            EnqueueEvent(new SessionStateEventArgs(parameters[4], DateTime.Now, false));
            Debug.Log("Session: " + parameters[4] + " stopped");
        }
    }

    /// <summary>
    /// Yields until the end-session request completes, then queues an EndSession error or a stopped
    /// event whose guid is null.
    /// </summary>
    IEnumerator StopSessionCoroutine(string sessionID)
    {
        string[] parameters = { EscapeArgument(GetDeviceID()), EscapeArgument(GetDeviceModel()), EscapeArgument(GetOSName()), EscapeArgument(GetOSFullNameAndVersion()), EscapeArgument(sessionId) };
        string generatedUrl = string.Format(_serviceEndSessionUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]);

        WWW www = new WWW(generatedUrl);

        yield return www;

        if (!String.IsNullOrEmpty(www.error))
        {
            EnqueueEvent(new ProjectErrorEventArgs(null, www.error, ProjectErrorEventArgs.ProjectErrorOrigin.EndSession));
        }
        else
        {
            EnqueueEvent(new SessionStateEventArgs(null, DateTime.Now, false));
        }
    }

    // --
    // Public Interface functions
    // --

    public void DownloadPromotedCategories(ProjectType filter = ProjectType.Both)
    {
        // The same type code fills both the playertype and projecttype values, so Both sends "10"
        // twice.
        string[] parameters = { EscapeArgument(GetProjectTypeID(filter)), EscapeArgument(GetProjectTypeID(filter)) };
        string generatedUrl = string.Format(_servicePromotedCategoriesUrl, parameters[0], parameters[1]);

        Debug.Log(generatedUrl);

        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnDownloadPromotedCategoriesRequestFinished);
        request.Send();
    }

    /// <summary>
    /// The method name is inserted unencoded as a path segment. If it already holds a query string,
    /// the template's "?" becomes "&amp;" so the device id and player type extend that query:
    /// "top?limit=5" yields ".../promotedcategory/top?limit=5&amp;deviceId=...&amp;playerType=...".
    /// </summary>
    public void DownloadDynamicProjectList(string methodName)
    {
        string finalRequestFormatting = this._servicePromotedEntitiesDynamicRequest;

        if (methodName.Contains("?"))
        {
            finalRequestFormatting = finalRequestFormatting.Replace("?", "&");
        }

        string[] parameters = { EscapeArgument(GetDeviceID()), EscapeArgument(((int)projectType).ToString()) };
        string generatedUrl = string.Format(finalRequestFormatting, methodName, parameters[0], parameters[1]);

        Debug.Log("category url final = " + generatedUrl);


        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnDownloadDynamicProjectListRequestFinished);

        request.Send();
    }

    public void SearchByLocation(float lat, float lng, float radius)
    {
        // Floats are formatted with the invariant culture, so 45.5 is sent as "45.5" on any device
        // locale.
        string[] parameters = { lat.ToString(CultureInfo.InvariantCulture).PerformPercentEncoding(), EscapeArgument(lng.ToString(CultureInfo.InvariantCulture)),
                                                                  EscapeArgument(maxSearchResults.ToString()), EscapeArgument(radius.ToString(CultureInfo.InvariantCulture)), EscapeArgument(DeveloperToken), EscapeArgument(GetProjectTypeID(this.projectType)), EscapeArgument(GetDeviceID()) };
        string generatedUrl = string.Format(_serviceSearchByLocationUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], parameters[5], parameters[6]);

        // Aborting the previous search means only the newest search of any kind is expected to
        // deliver results.
        if (_globalSearchRequest != null)
        {
            _globalSearchRequest.Abort();
        }

        _globalSearchRequest = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, OnSearchByLocationRequestFinished);
        _globalSearchRequest.Send();
    }

    public void SearchByKeywords(string keywords, float lat, float lng, float radius)
    {
        // Keyword search always asks for both project types, whatever projectType is set to.
        string[] parameters = { EscapeArgument(keywords), EscapeArgument(lat.ToString(CultureInfo.InvariantCulture)), EscapeArgument(lng.ToString(CultureInfo.InvariantCulture)),
                                                                 EscapeArgument(maxSearchResults.ToString()), EscapeArgument(radius.ToString(CultureInfo.InvariantCulture)), EscapeArgument(DeveloperToken), EscapeArgument(GetProjectTypeID(ProjectType.Both)), EscapeArgument(GetDeviceID())
                                                               };
        string generatedUrl = string.Format(_serviceSearchByKeywordUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], parameters[5], parameters[6], parameters[7]);

        // The log repeats the URL with the developer token replaced by "***".
        Debug.Log("Search by keywords url: " + string.Format(_serviceSearchByKeywordUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], "***", parameters[6], parameters[7]));

        if (_globalSearchRequest != null)
        {
            _globalSearchRequest.Abort();
        }

        _globalSearchRequest = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, OnSearchByKeywordsRequestFinished);
        _globalSearchRequest.Send();
    }

    public void SearchByTargetImage(string targetId, float lat, float lng, float radius)
    {
        // Same flow as the other searches: project type is always Both, and the previous search
        // request is aborted before this one starts.
        string[] parameters = { EscapeArgument(targetId), EscapeArgument(lat.ToString()), EscapeArgument(lng.ToString()),
                                                                 EscapeArgument(maxSearchResults.ToString()), EscapeArgument(radius.ToString()), EscapeArgument(DeveloperToken), EscapeArgument(GetProjectTypeID(ProjectType.Both)), EscapeArgument(GetDeviceID())
                                                               };
        string generatedUrl = string.Format(_serviceSearchByTargetUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], parameters[5], parameters[6], parameters[7]);

        if (_globalSearchRequest != null)
        {
            _globalSearchRequest.Abort();
        }

        _globalSearchRequest = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, OnSearchByTargetImageRequestFinished);
        _globalSearchRequest.Send();
    }

    public void ToggleLikeStatusForProject(string projectId)
    {
        // The project id is carried as the request Tag so the callback can report which project
        // changed.
        string[] parameters = { EscapeArgument(GetDeviceID()), EscapeArgument(projectId), EscapeArgument(sessionId) };
        string generatedUrl = string.Format(_serviceLikeUnlikeUrl, parameters[0], parameters[1], parameters[2]);

        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnToggleLikeRequestFinished);
        request.Tag = projectId;
        request.Send();
    }

    public void SendView(string projectId)
    {
        // Counts a view of the project; the Tag lets the callback report the project id in its
        // success or error event.
        string[] parameters = { EscapeArgument(GetDeviceID()), EscapeArgument(projectId), EscapeArgument(sessionId) };
        string generatedUrl = string.Format(_serviceViewProjectUrl, parameters[0], parameters[1], parameters[2]);

        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnSendViewRequestFinished);
        request.Tag = projectId;
        request.Send();
    }

    public void SendScan(string imageTargetName, float latitude, float longitude)
    {
        // Logs a scan of an image target with position, session and device; the target name rides
        // along as the Tag.
        string[] parameters = { EscapeArgument(imageTargetName), EscapeArgument(latitude.ToString()), EscapeArgument(longitude.ToString()), EscapeArgument(sessionId), EscapeArgument(GetDeviceID()) };
        string generatedUrl = string.Format(_serviceScanImageTargetUrl, parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]);

        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnSendScanRequestFinished);
        request.Tag = imageTargetName;
        request.Send();
    }

    public void RequestProjectData(string projectId)
    {
        // The fifth element is not referenced by the format call; the version comes from the
        // template itself.
        string[] parameters = { EscapeArgument(projectId), EscapeArgument(GetOSName()), EscapeArgument(GetDeviceID()), EscapeArgument(DeveloperToken), UNITY_BUNDLE_VERSION };
        string generatedUrl = string.Format(_serviceProjectDataUrl, parameters[0], parameters[1], parameters[2], parameters[3]);

        Debug.Log("requested data: " + string.Format(_serviceProjectDataUrl, parameters[0], parameters[1], parameters[2], "***"));

        // The Tag carries the requested id, which the callback writes into the received project
        // data.
        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnGetProjectDataRequestFinished);
        request.Tag = projectId;
        request.Send();
    }

    /// <summary>
    /// Stores a converted copy, so later changes to the caller's object do not affect the queued
    /// download; the same project can be queued more than once.
    /// </summary>
    public void DownloadProject(GalvoVo.ProjectData data)
    {
        lock (_projectsDownloadQueue)
        {
            _projectsDownloadQueue.Enqueue(ProjectData.CreateFromEngine(data));
        }
    }

    public void RequestProjectEngineFile(string projectId)
    {
        string[] parameters = { EscapeArgument(projectId), EscapeArgument(DeveloperToken) };
        string generatedUrl = string.Format(_serviceProjectSerializedFileUrl, parameters[0], parameters[1]);

        HTTPRequest request = new HTTPRequest(new Uri(generatedUrl), HTTPMethods.Get, this.OnProjectSerializedFileDownloaded);
        request.Tag = projectId;
        request.Send();
    }

    /// <summary>
    /// Averages the items' downloadProgress values. Example: items at 1, 0.5 and 0 give 0.5; with
    /// no items the float division 0/0 yields NaN.
    /// </summary>
    public float GetProjectDownloadProgress(GalvoVo.ProjectData projectDataBeingDownloaded)
    {
        var totalItems = projectDataBeingDownloaded.items.Count;
        float totalProgress = 0;

        for (int i = 0; i < projectDataBeingDownloaded.items.Count; i++)
        {
            totalProgress += projectDataBeingDownloaded.items[i].downloadProgress;
        }

        return totalProgress / totalItems;
    }

    /// <summary>
    /// Aborts every item request not yet finished, drops the handles and clears
    /// projectBeingDownloaded so Update can start the next project; files already written and the
    /// manifest stay as they are.
    /// </summary>
    public void StopProjectDownload()
    {
        for (int i = 0; i < projectBeingDownloaded.items.Count; i++)
        {
            ProjectItem item = projectBeingDownloaded.items[i];
            if (item.httpReqObject != null)
            {
                if (item.httpReqObject.State < HTTPRequestStates.Finished)
                {
                    item.httpReqObject.Abort();
                }

                item.httpReqObject = null;
            }
        }

        projectBeingDownloaded = null;
    }

    #endregion

    #region Service callbacks

    /// <summary>
    /// A null response, which BestHTTP passes on connection failure, timeout or abort, is dropped
    /// without any event.
    /// </summary>
    private void OnStartSessionRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            EnqueueEvent(new SessionStateEventArgs(sessionId, DateTime.Now, true));
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(sessionId, response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.BeginSession));
        }
    }

    /// <summary>
    /// A 200 body that deserialises to null becomes an error event; any other status reports the
    /// response message as a GetPromotedCategories error.
    /// </summary>
    private void OnDownloadPromotedCategoriesRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            PromotedCategories promCategories = JsonConvert.DeserializeObject<PromotedCategories>(response.DataAsText);

            if (promCategories == null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(null, "promoted categories data from web could not be deserialized", ProjectErrorEventArgs.ProjectErrorOrigin.GetPromotedCategories));
            }
            else
            {
                EnqueueEvent(new PromotedCategoriesEventArgs(promCategories));
            }
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(null, response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.GetPromotedCategories));
        }
    }

    /// <summary>
    /// The full request URI becomes the groupId, so subscribers can match results to the method
    /// name they asked for; non-200 responses raise no event here.
    /// </summary>
    private void OnDownloadDynamicProjectListRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            SearchResults promData = JsonConvert.DeserializeObject<SearchResults>(response.DataAsText);

            if (promData == null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(null, "promoted entitis data from web could not be deserialized", ProjectErrorEventArgs.ProjectErrorOrigin.GetEntitiesDynamicRequest));
            }
            else
            {
                EnqueueEvent(new PromotedEntitisEventArgs(promData, request.Uri.ToString()));
            }
        }
    }

    /// <summary>
    /// Non-200 responses produce no event here; the shared search handle is cleared on every path.
    /// </summary>
    private void OnSearchByLocationRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            _globalSearchRequest = null;
            return;
        }

        if (response.StatusCode == 200)
        {
            SearchResults results = JsonConvert.DeserializeObject<SearchResults>(response.DataAsText);

            if (results == null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(null, "Could not deserialize search results from text", ProjectErrorEventArgs.ProjectErrorOrigin.SearchByLocation));
            }
            else
            {
                EnqueueEvent(new SearchResultsDownloadEventArgs(request.Uri.ToString(), results));
            }
        }

        _globalSearchRequest = null;
    }

    /// <summary>
    /// Error events for keyword search carry the request URI in the projectID field.
    /// </summary>
    private void OnSearchByKeywordsRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            _globalSearchRequest = null;
            return;
        }

        if (response.StatusCode == 200)
        {
            SearchResults results = JsonConvert.DeserializeObject<SearchResults>(response.DataAsText);

            if (results == null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(null, "Could not deserialize search results from text", ProjectErrorEventArgs.ProjectErrorOrigin.SearchByKeyword));
            }
            else
            {
                EnqueueEvent(new SearchResultsDownloadEventArgs(request.Uri.ToString(), results));
            }
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(request.Uri.ToString(), response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.SearchByKeyword));
        }

        _globalSearchRequest = null;
    }

    /// <summary>
    /// Mirrors the keyword callback but reports errors with a null id and the SearchByTargetID
    /// origin.
    /// </summary>
    private void OnSearchByTargetImageRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            _globalSearchRequest = null;
            return;
        }

        if (response.StatusCode == 200)
        {
            SearchResults results = JsonConvert.DeserializeObject<SearchResults>(response.DataAsText);

            if (results == null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(null, "Could not deserialize search results from text", ProjectErrorEventArgs.ProjectErrorOrigin.SearchByTargetID));
            }
            else
            {
                EnqueueEvent(new SearchResultsDownloadEventArgs(request.Uri.ToString(), results));
            }
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(null, response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.SearchByTargetID));
        }

        _globalSearchRequest = null;
    }

    /// <summary>
    /// The body must parse with bool.TryParse, which accepts "true" or "false" in any letter case
    /// with surrounding whitespace; any other text becomes a ToggleLike error.
    /// </summary>
    private void OnToggleLikeRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            string text = response.DataAsText;
            bool like;
            if (bool.TryParse(text, out like))
            {
                EnqueueEvent(new ProjectLikeEventArgs(request.Tag.ToString(), like));
            }
            else
            {
                EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), "Could not deserialize like boolean from response text", ProjectErrorEventArgs.ProjectErrorOrigin.ToggleLike));
            }
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.ToggleLike));
        }
    }

    private void OnSendViewRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            EnqueueEvent(new ProjectViewEventArgs(request.Tag.ToString()));
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.ProjectViewCount));
        }
    }

    private void OnSendScanRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            EnqueueEvent(new ImageTargetScanEventArgs(request.Tag.ToString()));
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.ImageTargetScanCount));
        }
    }

    /// <summary>
    /// The id is overwritten with the requested one from the Tag, so caching and later events key
    /// on the id the caller asked for.
    /// </summary>
    private void OnGetProjectDataRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            ProjectData projectData = Newtonsoft.Json.JsonConvert.DeserializeObject<ProjectData>(response.DataAsText);

            if (projectData == null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), "Could not deserialize project data from text", ProjectErrorEventArgs.ProjectErrorOrigin.GetProjectData));
            }
            else
            {
                projectData.id = request.Tag.ToString();

                if (overrideLinksForChina)
                {
                    for (int i = 0; i < projectData.items.Count; i++)
                    {
                        ProjectItem item = projectData.items[i];

                        string link = ("http://203.0.113.10/home?key=YOUR_PROXY_KEY&objUrl=" + item.link);

                        item.link = link;
                    }
                }

                EnqueueEvent(new ProjectDataRequestEventArgs(projectData));
            }
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.GetProjectData));
        }
    }

    /// <summary>
    /// Item progress is bytes received over expected length, e.g. 512 KB of 2 MB gives 0.25; the
    /// project average is then queued. Without a current project the error is raised directly, not
    /// through the queue.
    /// </summary>
    private void OnProjectItemBinaryProgress(HTTPRequest request, int downloaded, int downloadLength)
    {
        ProjectItem item = request.Tag as ProjectItem;

        if (projectBeingDownloaded != null && item != null)
        {
            item.downloadProgress = (float)downloaded / (float)downloadLength;
            EnqueueEvent(new ProjectProgressEventArgs(projectBeingDownloaded.id, this.GetProjectDownloadProgress(projectBeingDownloaded.ToEngineProjectData())));
        }
        else
        {
            if (item != null)
                RaiseOnError(this, new ProjectErrorEventArgs(item.projectId, "Project is not being downloaded", ProjectErrorEventArgs.ProjectErrorOrigin.ProjectProgressEvent));
            else
                RaiseOnError(this, new ProjectErrorEventArgs(null, "Project or item is null", ProjectErrorEventArgs.ProjectErrorOrigin.ProjectProgressEvent));
        }
    }

    /// <summary>
    /// Handles each streamed batch of one item. It rejects unsafe file names and non-2xx replies,
    /// writes fragments in arrival order, and when the stream ends records the item, rewrites the
    /// manifest and, once no marked item is left unsaved, reports the project as downloaded.
    /// </summary>
    private void OnProjectItemBinaryDownloaded(HTTPRequest request, HTTPResponse response)
    {
        ProjectItem item = request.Tag as ProjectItem;

        if (response == null)
        {
            // An aborted request, as from StopProjectDownload, is silent; any other failure while
            // a project is active reports an error and stops the whole project.
            if (request.State != HTTPRequestStates.Aborted && projectBeingDownloaded != null)
            {
                EnqueueEvent(new ProjectErrorEventArgs(item.projectId, "Project item download failed: " + request.State, ProjectErrorEventArgs.ProjectErrorOrigin.DownloadProjectItemBinary, request));
                this.StopProjectDownload();
            }
            return;
        }

        if (response != null)
        {
            // The file is named item id plus item type, e.g. id "tex1" with type ".png" in project
            // "p" saves to <cache>/p/tex1.png.
            string extension = item.itemType == ".ogv" ? ".ogv" : item.itemType;
            string cacheDirectory = this.GetCacheDirectory(item.projectId);
            string saveFilePath = cacheDirectory + "/" + item.itemID + extension;

            // An item id that steps outside the project folder, such as "../x", aborts that item
            // alone and reports an invalid file name.
            if (!IsPathInsideDirectory(saveFilePath, cacheDirectory))
            {
                if (request.State < HTTPRequestStates.Finished)
                {
                    request.Abort();
                }
                item.httpReqObject = null;
                EnqueueEvent(new ProjectErrorEventArgs(item.projectId, "Invalid file name for project item: " + item.itemID, ProjectErrorEventArgs.ProjectErrorOrigin.DownloadProjectItemBinary, request));
                return;
            }

            // A non-2xx reply aborts this item and, if a project is active, reports the error and
            // stops every other item of the project.
            if (response.StatusCode < 200 || response.StatusCode >= 300)
            {
                if (request.State < HTTPRequestStates.Finished)
                {
                    request.Abort();
                }
                item.httpReqObject = null;
                if (projectBeingDownloaded != null)
                {
                    EnqueueEvent(new ProjectErrorEventArgs(item.projectId, response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.DownloadProjectItemBinary, request));
                    this.StopProjectDownload();
                }
                return;
            }

            if (response.HasStreamedFragments() == true)
            {
                List<byte[]> fragments = response.GetStreamedFragments();

                // Locking the item keeps fragment batches of one item from interleaving; the first
                // write creates or truncates the file and later ones append.
                lock (item)
                {
                    for (int i = 0; i < fragments.Count; i++)
                    {
                        if (item.firstWriteDone == false)
                        {
                            using (FileStream fs = new FileStream(saveFilePath, FileMode.Create))
                            {
                                fs.Write(fragments[i], 0, fragments[i].Length);
                            }
                            item.firstWriteDone = true;
                        }
                        else
                        {
                            using (FileStream fs = new FileStream(saveFilePath, FileMode.Append))
                            {
                                fs.Write(fragments[i], 0, fragments[i].Length);
                            }
                        }
                    }

                    if (response.IsStreamingFinished == true)
                    {
                        // The manifest keeps the relative link; saving the whole current project
                        // writes the not-yet-finished items too, but with savedToDisk false they
                        // are marked again by a later run.
                        item.storageLink = "/cache/" + item.projectId + "/" + item.itemID + item.itemType;
                        item.savedToDisk = true;
                        item.httpReqObject = null;

                        lock (_cacheLockObject)
                        {
                            this.SaveToCache(projectBeingDownloaded);
                        }

                        EnqueueEvent(new FileSavedEventArgs(item));

                        // Completion counts only marked items still unsaved; reused items never
                        // block it.
                        int totalItemsNotDownloadedYet = 0;
                        for (int i = 0; i < projectBeingDownloaded.items.Count; i++)
                        {
                            if (!projectBeingDownloaded.items[i].savedToDisk && projectBeingDownloaded.items[i].markForDownload)
                            {
                                totalItemsNotDownloadedYet++;
                            }
                        }

                        if (totalItemsNotDownloadedYet == 0)
                        {
                            // The finished project is re-read from the manifest just written and
                            // its links made absolute before it is reported.
                            ProjectData finalData = this.LoadCachedDataForProjectInternal(projectBeingDownloaded.id);

                            this.FixStorageLinksForProject(finalData);

                            EnqueueEvent(new ProjectDownloadEventArgs(finalData));

                            projectBeingDownloaded = null;
                        }
                    }
                }
            }
            else if (response.IsStreamingFinished == true)
            {
                // A stream that ends without fragments in this call is finalised the same way as
                // the fragment path above.
                item.storageLink = "/cache/" + item.projectId + "/" + item.itemID + extension;
                item.savedToDisk = true;
                item.httpReqObject = null;

                lock (_cacheLockObject)
                {
                    this.SaveToCache(projectBeingDownloaded);
                }

                EnqueueEvent(new FileSavedEventArgs(item));

                int totalItemsNotDownloadedYet = 0;
                for (int i = 0; i < projectBeingDownloaded.items.Count; i++)
                {
                    if (!projectBeingDownloaded.items[i].savedToDisk && projectBeingDownloaded.items[i].markForDownload)
                    {
                        totalItemsNotDownloadedYet++;
                    }
                }

                if (totalItemsNotDownloadedYet == 0)
                {
                    ProjectData finalData = this.LoadCachedDataForProjectInternal(projectBeingDownloaded.id);

                    // Unlike the fragment path, a missing manifest here skips the downloaded event
                    // but still clears the current project.
                    if (finalData != null)
                    {
                        this.FixStorageLinksForProject(finalData);
                        EnqueueEvent(new ProjectDownloadEventArgs(finalData));
                    }

                    projectBeingDownloaded = null;
                }
            }
        }
    }

    /// <summary>
    /// The body text is handed to subscribers unparsed, together with the requested project id from
    /// the Tag.
    /// </summary>
    private void OnProjectSerializedFileDownloaded(HTTPRequest request, HTTPResponse response)
    {
        if (response == null)
        {
            return;
        }

        if (response.StatusCode == 200)
        {
            EnqueueEvent(new ProjectEngineFileDownloadEventArgs(request.Tag.ToString(), response.DataAsText));
        }
        else
        {
            EnqueueEvent(new ProjectErrorEventArgs(request.Tag.ToString(), response.Message, ProjectErrorEventArgs.ProjectErrorOrigin.GetProjectSerializedFile));
        }
    }

    #endregion

    #region Events raising

    /// <summary>
    /// Each Raise helper checks for subscribers first, so an event with no handlers is skipped
    /// instead of throwing.
    /// </summary>
    private void RaiseProjectDataRequestEvent(object sender, ProjectDataRequestEventArgs e)
    {
        if (this.OnProjectDataReceived != null)
            this.OnProjectDataReceived(sender, e);
    }


    private void RaiseProjectDownloadedEvent(object sender, ProjectDownloadEventArgs e)
    {
        if (this.OnProjectDownloaded != null)
            this.OnProjectDownloaded(sender, e);
    }

    private void RaiseProjectToggleLikeEvent(object sender, ProjectLikeEventArgs e)
    {
        if (this.OnToggleProjectLike != null)
            this.OnToggleProjectLike(sender, e);
    }

    private void RaiseImageTargetScanSentEvent(object sender, ImageTargetScanEventArgs e)
    {
        if (this.OnImageTargetScanSentEvent != null)
            this.OnImageTargetScanSentEvent(sender, e);
    }

    private void RaiseProjectViewSentEvent(object sender, ProjectViewEventArgs e)
    {
        if (this.OnViewProjectRequestComplete != null)
            this.OnViewProjectRequestComplete(sender, e);
    }

    private void RaiseOnError(object sender, ProjectErrorEventArgs e)
    {
        if (this.OnError != null)
            this.OnError(sender, e);
    }

    private void RaiseFileSavedEvent(object sender, FileSavedEventArgs e)
    {
        if (this.OnFileSaved != null)
            this.OnFileSaved(sender, e);
    }

    private void RaiseProjectProgressEvent(object sender, ProjectProgressEventArgs e)
    {
        if (this.OnProjectProgress != null)
            this.OnProjectProgress(sender, e);
    }

    private void RaiseProjectEngineFileDownloadedEvent(object sender, ProjectEngineFileDownloadEventArgs e)
    {
        if (this.OnProjectEngineFileDownloaded != null)
            this.OnProjectEngineFileDownloaded(sender, e);
    }

    private void RaiseSearchResultsDownloaded(object sender, SearchResultsDownloadEventArgs e)
    {
        if (this.OnSearchResultsDownloaded != null)
            this.OnSearchResultsDownloaded(sender, e);
    }

    private void RaisePromotedCategoriesDownloaded(object sender, PromotedCategoriesEventArgs e)
    {
        if (this.OnPromotedCategoriesDownloaded != null)
            this.OnPromotedCategoriesDownloaded(sender, e);
    }

    private void RaisePromotedEntitisDownloaded(object sender, PromotedEntitisEventArgs e)
    {
        if (this.OnPromotedEntitisDownloaded != null)
            this.OnPromotedEntitisDownloaded(sender, e);
    }

    private void RaiseSessionStartedEvent(object sender, SessionStateEventArgs e)
    {
        if (this.OnSessionStarted != null)
            this.OnSessionStarted(sender, e);
    }

    /// <summary>
    /// Public, unlike the other Raise helpers, so outside code can fire OnSessionStopped directly
    /// without going through the queue.
    /// </summary>
    public void RaiseSessionStoppedEvent(object sender, SessionStateEventArgs e)
    {
        if (this.OnSessionStopped != null)
            this.OnSessionStopped(sender, e);
    }

    #endregion
}
