/*
 * Holds the editor's one open project: it fetches a project record and its JSON from the server,
 * turns that into FullProjectData, and rebuilds scenes, flows and mode-specific tools from it. It
 * also serializes the editor state back for saving and drives publishing. DownloadAndLoadProject
 * starts a coroutine that resolves the project data, either as a URL to download or as inline
 * JSON. The coroutine then hands the result to LoadProject, which first unloads any open project.
 * SaveProject gathers the current flow and scenes into _fullProjectData, sends them to the server
 * and reports the outcome through the save events, and PublishCurrentProject hooks onto those
 * events before asking the server to publish.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ZenneTra;
using ZenneTra.Serialization;

using Newtonsoft.Json;
using Creator.Localisation;

using MainMenus = ZenneTra.MainMenus;
using Newtonsoft.Json.Bson;
using ZenneTra.Logic;
using ZenneTra.ImageTargetLibrary;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;
using Bloom = UnityStandardAssets.CinematicEffects.Bloom;

/// <summary>
/// Autoload singleton class, managing flow loading/saving and widget changing as well as displaying to correct widget forms
/// Autoload script refrence - Nothing
/// </summary>
public class ProjectManager : MonoBehaviour
{
    /// <summary>
    /// UpdateProjectPublishStatus casts the server's integer reply straight to this enum, so these
    /// numeric values must match the server's.
    /// </summary>
    public enum ProjectPublishedStatus
    {
        Unpublished = 0,
        Published = 1,
        RepublishRequired = 2
    }
    #region Callbacks
    public event Action onProjectLoaded;
    /// <summary>
    /// Raised each time projectData is assigned, after any link rewriting in the setter.
    /// </summary>
    public event Action onProjectChanged;
    public event Action onProjectUnloaded;
    public event Action onProjectSaveStarted;
    /// <summary>
    /// Raised from the save request callback when it has no error. PublishCurrentProject subscribes
    /// to this and to onProjectCompletedError only while one publish is pending.
    /// </summary>
    public event Action onProjectSaveCompletedSuccesfuly;
    public event Action onProjectPublished;
    public event Action<string> onProjectCompletedError; // An asynchronous error has occured with the server. This will pass the error message to the callback.
    public event Action<ProjectManager.ProjectPublishedStatus> onProjectPublishStatusChanged;
    #endregion
    #region Private Properties
    /// <summary>
    /// Set just before the save request is sent and cleared in its callback. SaveProject refuses to
    /// start while it is set, and PublishCurrentProject reads it to tell whether SaveProject began
    /// a save.
    /// </summary>
    private bool _isSaving;
    /// <summary>
    /// True only during the synchronous body of LoadProject.
    /// </summary>
    private bool _isLoadingProject;
    /// <summary>
    /// Set at the end of LoadProject and cleared at the start of UnloadProject.
    /// </summary>
    private bool _isProjectLoaded;
    private ProjectPublishedStatus _projectPublishStatus;
    /// <summary>
    /// Server record for the project. After a download, its ProjectData holds the project JSON text
    /// in place of any URL it held.
    /// </summary>
    private Project _projectDetails;
    private FullProjectData _fullProjectData;
    private AssetManager.ProjectData _projectData;
    #endregion
    #region Public Properties
    /// <summary>
    /// Flag indicating whether a save of the project is in progress
    /// </summary>
    public bool isSaving
    {
        get { return _isSaving; }
    }
    public bool isLoadingProject
    {
        get { return _isLoadingProject; }
    }
    public bool isProjectLoaded
    {
        get { return _isProjectLoaded; }
    }
    public ProjectPublishedStatus projectPublishStatus
    {
        get { return _projectPublishStatus; }
    }
    public Project projectDetails
    {
        get { return _projectDetails; }
    }
    public string projectID
    {
        // Null whenever no project data is set, for example right after UnloadProject. Otherwise
        // it is the guid in Guid.ToString's default hyphenated form.
        get { return _fullProjectData == null ? null : _fullProjectData.guid.ToString(); }
    }
    public FullProjectData fullProjectData
    {
        get { return _fullProjectData; }
    }
    public AssetManager.ProjectData projectData {
        get { return _projectData; }
        set {
            _projectData = value;
            // Items are changed in place on the assigned object before onProjectChanged fires.
            if (OMap.Get<CommunicationManager>().overrideLinksForChina) {
                Debug.Log("Overriding links for china");
                for (int i = 0; i < _projectData.items.Count; i++) {
                    _projectData.items[i].link = "http://203.0.113.10/home?key=YOUR_KEY&objUrl=" + _projectData.items[i].link;
                }

            }
            if (onProjectChanged != null) {
                onProjectChanged();
            }
        }
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Resolves the downloaded record into full project data and loads it. If ProjectData is an
    /// absolute http or https URL, that JSON is downloaded and substituted; otherwise ProjectData
    /// is treated as inline JSON or as empty. Empty data creates a fresh project. Every failure
    /// path ends without invoking callback.
    /// </summary>
    private IEnumerator _DownloadAndLoadProject(string id, WWW projectDownloader, bool firstTimeProjectIsOpened, Action callback) {
        Debug.Log("Initial project json = " + projectDownloader.text);
        // The record is parsed only when the request had no error and a non-empty body. Otherwise
        // _projectDetails becomes null and the coroutine stops after an alert.
        _projectDetails = (string.IsNullOrEmpty(projectDownloader.error) && !string.IsNullOrEmpty(projectDownloader.text)) ? JsonConvert.DeserializeObject<Project>(projectDownloader.text) : null;
        if (_projectDetails == null) {
            Debug.LogError("Error in project download: " + projectDownloader.error);
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(198, "Error Loading Project"), projectDownloader.error ?? string.Empty, OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
            yield break;
        }
        Uri uri;
        // Only absolute http or https URIs trigger a second download. A JSON object string fails
        // TryCreate and is taken as embedded project data.
        if (Uri.TryCreate(_projectDetails.ProjectData, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)) {
            Debug.Log("Project JSON url = " + _projectDetails.ProjectData);

            WWW jsonDownloader = new WWW(_projectDetails.ProjectData);
            yield return jsonDownloader;

            if (string.IsNullOrEmpty(jsonDownloader.error)) {
                Debug.Log("Project data json = " + jsonDownloader.text);
                // Overwriting the URL with the downloaded text lets the deserialization below
                // handle both cases the same way.
                _projectDetails.ProjectData = jsonDownloader.text;
            } else {
                Debug.Log("Project data json = " + jsonDownloader.text);
                Debug.Log("Error in json file download: " + jsonDownloader.error);
                PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(198, "Error Loading Project"), jsonDownloader.error, OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
                yield break;
            }
        } else {
            Debug.Log("Old school project data json INSIDE the project json detected! Alarm!");
        }

        try {
            FullProjectData tempFullProjectData = null;

            // No stored data means a new project, built by CreateFullProjectData from the record's
            // numeric Type cast to ProjectType.
            if (string.IsNullOrEmpty(_projectDetails.ProjectData)) {
                tempFullProjectData = CreateFullProjectData(id, (ProjectType)_projectDetails.Type);
            } else {
                Debug.Log("data = " + _projectDetails.ProjectData);
                try {
                    tempFullProjectData = JsonConvert.DeserializeObject<FullProjectData>(_projectDetails.ProjectData);
                } catch (Exception ex) {
                    Debug.LogError("Failed to deserialize JSON!");
                    Debug.LogException(ex);

                    // Rethrowing after logging sends control to the outer handler, which offers a
                    // backup restore.
                    throw;
                }
            }
            LoadProject(tempFullProjectData, firstTimeProjectIsOpened);

            // The publish status is derived only from the record's Published flag, so
            // RepublishRequired is never set here.
            _projectPublishStatus = (_projectDetails.Published) ? ProjectPublishedStatus.Published : ProjectPublishedStatus.Unpublished;
            if (onProjectPublishStatusChanged != null) { onProjectPublishStatusChanged(_projectPublishStatus); }
            if (callback != null) { callback(); }
        } catch (Exception ex) {
            Debug.LogError("Failed parsing full project data received from the server!");
            Debug.LogException(ex);

            // Opens the restore window, then an alert asking the user to choose a former backup.
            OMap.Get<PopupManager>().CreatePopup<RestoreProjectWindow>(true);
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(198, "Error Loading Project"), OMap.Get<LocalisationDatabase>().Get(199, "There was an error while trying to load the project. Please select a former backup."), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
        }
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// Fetches the full project data of the specified project from the server and automatically tries to open it.
    /// </summary>
    /// <param name="projectID">The id of the project that is about to be loaded.</param>
    public void DownloadAndLoadProject(string projectID, bool firstTimeProjectIsOpened, Action onProjectLoaded) {
        // Only the project record downloader is used from this callback. The coroutine runs on
        // this MonoBehaviour, so Unity stops it if this object is disabled or destroyed.
        var projectWebController = OMap.Get<ProjectWebController>();
        projectWebController.GetProjectWithJsonFile(projectID, (libDownloader, projectDataDownloader, projectDownloader, imageTargetsDownloader) => {
            StartCoroutine(_DownloadAndLoadProject(projectID, projectDownloader, firstTimeProjectIsOpened, onProjectLoaded));
        });
    }

    /// <summary>
    /// Invokes a callback event for when a project is loaded.
    /// Starts a project and loads the necessary project settings.
    /// </summary>
    public void LoadProject(FullProjectData fullProjectData, bool showTutorial) {
        // Loading over an open project first unloads it, which clears assets, modules and undo
        // history.
        if (_isProjectLoaded == true) { UnloadProject(); }
        _isLoadingProject = true;

        var sceneEditorModule = OMap.Get<SceneEditorModule>();
        var libraryModule = OMap.Get<LibraryModule>();
        var mainMenus = OMap.Get<MainMenus>();
        var mainManager = OMap.Get<MainManager>();

        // The upgrade runs before any field is read, so older serialized layouts are brought to
        // the current shape first.
        SerializationUpgrader.UpgradeFullProjectData(fullProjectData);

        _fullProjectData = fullProjectData;
        // A missing scene list also resets flows, because scenes and flows are paired by index
        // below.
        if (_fullProjectData.scenes == null) {
            _fullProjectData.scenes = new List<SceneData>();
            _fullProjectData.flows = new List<FlowData>();
        }

        if (_fullProjectData.projectSettings == null) {
            _fullProjectData.projectSettings = new SettingsData("0.7;0.7;0.7;1", false);
        }

        LogicModule.inst.nodeLibrary.LoadCustomNodes();

        LogicModule.inst.toolbox.CenterCamera();

        StageManager.instance.sceneSelector.Clear();
        if (_fullProjectData.scenes.Count > 0) {
            // Scenes and flows pair up by position. For example, with three scenes and two flows,
            // scene index 2 has no flow at that index and gets a new empty FlowData.
            for (int i = 0; i < _fullProjectData.scenes.Count; i++) {
                FlowData _flowData = new FlowData();
                if (i < _fullProjectData.flows.Count) {
                    _flowData = _fullProjectData.flows[i];
                }
                StageManager.instance.sceneSelector.AddScene(_fullProjectData.scenes[i], _flowData);
            }
            // The first scene is chosen after all scenes are registered. With no scenes, the stage
            // is unloaded instead.
            SceneData _sceneData = _fullProjectData.scenes[0];
            StageManager.instance.sceneSelector.ChooseScene(_sceneData);
        } else {
            StageManager.instance.UnloadScene();
        }

        // With no stored flows, the logic toolbox flow is cleared.
        if (_fullProjectData.flows.Count == 0) {
            LogicModule.inst.toolbox.ClearFlow();
        }

        // AR projects fetch this project's image targets and turn off the editor camera's bloom,
        // ambient occlusion, anti-aliasing and sun shafts. VR projects make sure a 3D camera
        // widget exists. Any other type gets no mode setup.
        switch (_fullProjectData.ProjectType) {
            case ProjectType.AugmentedReality: {
                    // projectID is non-null here because _fullProjectData was assigned above.
                    OMap.Get<ImageTargetLibrary>().GetImageTargets(projectID);
                    StageManager.instance.targetQuad.Initialzie();
                    SettingsWindow.instance.SetModeAccordingToProjectType(ProjectType.AugmentedReality);
                    StageManager.instance.widgetToolset.SetProjectTypeMode(ProjectType.AugmentedReality);
                    ((Toggle)StageManager.instance.show2DToggle).gameObject.SetActive(true);
                    OMap.Get<MainMenus>().ToggleImageTargetButton(true);
                    OMap.Get<StageManager>().cameraControlerManager.cam.GetComponent<Bloom>().enabled = false;
                    OMap.Get<StageManager>().cameraControlerManager.cam.GetComponent<AmbientOcclusion>().enabled = false;
                    OMap.Get<StageManager>().cameraControlerManager.cam.GetComponent<AntiAliasing>().enabled = false;
                    OMap.Get<StageManager>().cameraControlerManager.cam.GetComponent<SunShafts>().enabled = false;
                    break;
                }
            case ProjectType.VirtualReality: {
                    bool hasCamera = false;
                    foreach (WidgetBase widget in StageManager.instance.stageWidgets) {
                        // Only the exact Widget3DCamera type counts, because a subclass would fail
                        // this GetType comparison.
                        if (widget.GetType() == typeof(Widget3DCamera)) {
                            hasCamera = true;
                            break;
                        }
                    }

                    if (hasCamera == false) {
                        // A missing camera widget is added and placed at the origin.
                        var addedCamera = OMap.Get<StageManager>().AddWidget(OMap.Get<StageManager>().GetWidgetPrefab<Widget3DCamera>());
                        var widgetPosition = (WidgetProperty_Vector3)addedCamera.GetPropertyInCategory("position", "position");
                        widgetPosition.UpdateValue(Vector3.zero);
                    }

                    SettingsWindow.instance.SetModeAccordingToProjectType(ProjectType.VirtualReality);
                    StageManager.instance.widgetToolset.SetProjectTypeMode(ProjectType.VirtualReality);
                    ((Toggle)StageManager.instance.show2DToggle).gameObject.SetActive(false);
                    OMap.Get<MainMenus>().ToggleImageTargetButton(false);
                    break;
                }
        }

        if (showTutorial == true) {
            sceneEditorModule.stageManager.DisplayFirstTimeTutorial(fullProjectData.ProjectType);
        }

        libraryModule.RefreshLibrary();
        mainManager.SwitchState(sceneEditorModule);

        // The event fires before the flags change, so handlers still see isProjectLoaded false and
        // isLoadingProject true.
        if (onProjectLoaded != null) { onProjectLoaded(); }
        _isProjectLoaded = true;
        _isLoadingProject = false;
    }

    /// <summary>
    /// Unloads the currently loaded project:
    ///  - sets the loaded project ID to null
    ///  - resets both logic and scene editor modules to their default states
    ///  - retains the current preferences
    /// </summary>
    public void UnloadProject() {
        // Only _fullProjectData is dropped here. _projectDetails, projectData and the publish
        // status keep their previous values.
        _isProjectLoaded = false;
        _fullProjectData = null;

        DataManager.instance.ClearAssets();

        OMap.Get<LogicModule>().Unload();
        OMap.Get<SceneEditorModule>().Unload();
        OMap.Get<LibraryModule>().Unload();
        OMap.Get<ImageTargetLibrary>().Unload();

        // Unity frees assets no longer referenced once the modules above have unloaded. The call
        // returns before that work finishes.
        Resources.UnloadUnusedAssets();

        HistoryEngine.inst.Clear();
        OMap.Get<MainManager>().OnProjectUnload();

        if (onProjectUnloaded != null) { onProjectUnloaded(); }
    }

    /// <summary>
    /// Saves loaded project.
    /// Called by the Save Project Button.
    /// </summary>
    public void SaveProject() {
        Debug.Log("Saving project...");
        // The call returns quietly when no project is open or a save is already running, although
        // the log above still prints.
        if (isProjectLoaded == false || _isSaving == true) { return; }
        // Saving is refused with an alert while the toolbox is inside a custom node, that is,
        // while the dive stack depth is above zero.
        if (LogicModule.inst.toolbox.GetCustomNodeDiveStackCount() > 0) {
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(200, "Save canceled"), OMap.Get<LocalisationDatabase>().Get(201, "Can not save when editing a custom node"), OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
            return;
        }

        // Captures the current flow editor state into a new FlowData named after the current flow
        // and stamped with the node library version.
        HistoryEngine.inst.SaveState();
        FlowData FlowData = new FlowData();
        FlowData.fileName = OMap.Get<LogicModule>().toolbox.GetCurrentFlowName();
        FlowData.version = OMap.Get<LogicModule>().nodeLibrary.version;
        OMap.Get<LogicModule>().flowCreator.SaveFlowData(FlowData);
        OMap.Get<LogicModule>().history.SaveFlowState(FlowData);

        if ((LogicModule.inst.toolbox.GetCustomNodeDiveStackCount() == 0) && (OMap.Get<GUISceneSelector>().GetCurrentFlow() != null)) {
            // The current scene's flow entry takes the captured data, so _GetSerializedProject
            // picks it up.
            OMap.Get<GUISceneSelector>().GetCurrentFlow().SetDataShallowCopy(FlowData);
        }

        // The JSON is built and exported before _isSaving is raised, and Export's returned path is
        // sent along with it.
        string serializedProject = _GetSerializedProject();
        string serializedProjectPathForExport = LogicModule.inst.toolbox.Export(serializedProject);

        _isSaving = true;
        if (onProjectSaveStarted != null) { onProjectSaveStarted(); }

        // For analytics, HashSets collect the distinct node display names in the current flow and
        // the distinct assets across all stage widgets. For example, three nodes that share a name
        // count once.
        HashSet<string> uniqueUsedNodes = new HashSet<string>();
        Node[] nodes = OMap.Get<FlowCreator>().nodes.GetComponentsInChildren<Node>();
        foreach (Node node in nodes) {
            uniqueUsedNodes.Add(node.info.displayName);
        }

        OMap.Get<AnalyticsWebController>().SendUsedUniqueNodes(projectID, uniqueUsedNodes);

        WidgetBase[] widgets = OMap.Get<StageManager>().stageWidgets;
        HashSet<string> allUsedAssets = new HashSet<string>();
        foreach (WidgetBase w in widgets) {
            List<string> usedAssets = w.GetAssetsUsedByThisWidget();
            foreach (string usedAsset in usedAssets) {
                allUsedAssets.Add(usedAsset);
            }
        }

        OMap.Get<AnalyticsWebController>().SendUsedAssets(projectID, allUsedAssets);

        // The node count sent is the number of direct children under the flow creator's node
        // container. The callback fires exactly one of the result events and then clears _isSaving
        // on both paths.
        OMap.Get<ProjectWebController>().SaveProject(projectID, OMap.Get<LogicModule>().flowCreator.nodes.childCount, serializedProject, serializedProjectPathForExport, false, (www) => {
            if (string.IsNullOrEmpty(www.error) == true) {
                if (onProjectSaveCompletedSuccesfuly != null) { onProjectSaveCompletedSuccesfuly(); }
            } else if (onProjectCompletedError != null) { onProjectCompletedError(www.error); }

            _isSaving = false;
        });
    }

    /// <summary>
    /// Rebuilds the project's scene and flow lists from the scene selector, then serializes the
    /// whole project. fullProjectData must already be set. Each scene is added in selector order,
    /// followed by the flow whose key equals that scene's guid. A scene with no matching flow adds
    /// no flow entry, so flows then fall short of scenes.
    /// </summary>
    private string _GetSerializedProject() {
        fullProjectData.scenes.Clear();
        fullProjectData.flows.Clear();

        List<SceneData> sceneDatas = StageManager.instance.sceneSelector.getSceneDataList;
        StageManager.instance.sceneSelector.UpdateCurrentScene();
        for (int a = 0; a < sceneDatas.Count; a++) {
            fullProjectData.scenes.Add(sceneDatas[a]);
            foreach (KeyValuePair<Guid, FlowData> entry in StageManager.instance.sceneSelector.getFlowDataMap) {
                if (entry.Key == sceneDatas[a].guid) {
                    fullProjectData.flows.Add(entry.Value);
                    break;
                }
            }
        }

        // Futher updates to serialization should retain backwards and forwards compatibility!
        return JsonConvert.SerializeObject(fullProjectData);
    }

    public void OpenPublishProjectWindow() {
        OMap.Get<PopupManager>().ShowPopup(OMap.Get<PublishProjectWindow>());
    }

    /// <summary>
    /// Attempts to publish the currently selected project to the public domain.
    /// </summary>
    public void PublishCurrentProject(string password, bool isPublic, Action<WWW> onComplete = null) {
        var projectManager = OMap.Get<ProjectManager>();
        var projectWebController = OMap.Get<ProjectWebController>();
        var imageTargetLibrary = OMap.Get<ImageTargetLibrary>();

        // An AR project needs at least one assigned image target. Otherwise an alert offers to
        // open the image target library, and nothing is saved or published.
        if (projectManager.fullProjectData.ProjectType == ProjectType.AugmentedReality && imageTargetLibrary.assignedImageTargets.Count == 0) {
            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(191, "Publish Error"), OMap.Get<LocalisationDatabase>().Get(202, "This project has no image targets assigned. Please assign an image target in the image target library"), OMap.Get<LocalisationDatabase>().Get(63, "Ok"), (obj) => {
                PopupManager.instance.ShowPopup(imageTargetLibrary);
            });
            return;
        }

        LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(245, "Publishing Project...");
        PopupManager.instance.ShowPopup(LoadingPopup.instance);
        Action publish = null;
        Action<string> failed = null;
        publish = () => {
            // Removing both handlers stops them from firing again on later saves.
            onProjectSaveCompletedSuccesfuly -= publish;
            onProjectCompletedError -= failed;
            projectWebController.PublishProject(projectID, password, isPublic, (requestData) => {
                // The status changes only on success, but onComplete and onProjectPublished fire
                // either way with the request, so callers must check its error.
                if (string.IsNullOrEmpty(requestData.error)) {
                    _projectPublishStatus = ProjectPublishedStatus.Published;
                    if (onProjectPublishStatusChanged != null) { onProjectPublishStatusChanged(_projectPublishStatus); }
                }
                if (onComplete != null) { onComplete(requestData); }

                if (onProjectPublished != null) { onProjectPublished(); }
            });
        };
        // A save error is not reported here; publishing goes ahead anyway.
        failed = (error) => publish();
        onProjectSaveCompletedSuccesfuly += publish;
        onProjectCompletedError += failed;
        SaveProject();
        if (_isSaving == false) { publish(); }
    }

    public void UnpublishCurrentProject() {
        LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(255, "Unpublishing project...");
        PopupManager.instance.ShowPopup(LoadingPopup.instance);
        // On error, only the alert is shown and the loading popup is not hidden here. On success,
        // the status, the menu button and the cached projectDetails flag are updated and the popup
        // is hidden.
        OMap.Get<ProjectWebController>().UnpublsihProject(projectID, (requestData) => {
            if (string.IsNullOrEmpty(requestData.error) == false) {
                Debug.LogWarning("An error has occurred while publishing the project! " + requestData.error);
                PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(191, "Publish Error"), OMap.Get<LocalisationDatabase>().Get(192, "An error has occured while publishing the project:\n") + requestData.error, OMap.Get<LocalisationDatabase>().Get(63, "Ok"));
                return;
            }

            _projectPublishStatus = ProjectPublishedStatus.Unpublished;
            OMap.Get<MainMenus>().RefreshPublishButton();
            if (onProjectPublishStatusChanged != null) { onProjectPublishStatusChanged(_projectPublishStatus); }

            OMap.Get<ProjectManager>().projectDetails.Published = false;
            PopupManager.instance.Hide(LoadingPopup.instance);
            OMap.Get<MainMenus>().RefreshPublishButton();
        });
    }

    public void UpdateProjectPublishStatus() {
        OMap.Get<ProjectWebController>().GetProjectPublsihStatus(projectID, (requestData) => {
            if (string.IsNullOrEmpty(requestData.error) == false) {
                Debug.LogError("Error while fetching project published status: " + requestData.error);
                return;
            }

            int status;
            // The server replies with a bare integer; for example, "2" becomes RepublishRequired.
            // Non-numeric text is logged and the status is left unchanged.
            if (int.TryParse(requestData.text, out status) == false) {
                Debug.Log("Received erroneous publish status: " + requestData.text);
                return;
            }

            _projectPublishStatus = (ProjectPublishedStatus)status;
            OMap.Get<MainMenus>().RefreshPublishButton();
            if (onProjectPublishStatusChanged != null) { onProjectPublishStatusChanged(_projectPublishStatus); }
        });
    }

    /// <summary>
    /// Builds an empty project of the given type. Any open project is unloaded first, and the new
    /// object is installed as _fullProjectData before CreateNewScene runs. The scene list is then
    /// read back from fullProjectData, and the selector is cleared so LoadProject can re-add scenes
    /// from the data. projectID must be a valid Guid string, or the Guid constructor throws.
    /// </summary>
    public FullProjectData CreateFullProjectData(string projectID, ProjectType projectType) {
        UnloadProject();

        FullProjectData newFullProjectData = new FullProjectData(string.Empty, new Guid(projectID), CommunicationManager.creatorVersion);
        _fullProjectData = newFullProjectData;
        newFullProjectData.guid = new System.Guid(projectID);
        _fullProjectData.ProjectType = projectType;
        StageManager.instance.sceneSelector.CreateNewScene(OMap.Get<LocalisationDatabase>().Get(324, "My First Scene"));

        // Save project first json dummy
        List<SceneData> sceneDataList = OMap.Get<ProjectManager>().fullProjectData.scenes;

        OMap.Get<GUISceneSelector>().UpdateCurrentScene();

        newFullProjectData.scenes = sceneDataList;
        StageManager.instance.sceneSelector.Clear();

        return newFullProjectData;
    }
    #endregion
}
