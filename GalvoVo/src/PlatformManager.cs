/*
 * Runs the engine's project lifecycle in a Unity scene: it opens a project, loads a scene and its
 * logic, starts play, pauses for breakpoints, and tears scenes and projects down again.
 * OpenProject waits for the node library, then DoOpenProject deserializes the JSON and loads the
 * scene at currentSceneIndex. CheckIfDataFullyLoaded then waits until every scene object reports
 * it has finished loading before setting the status to Running. Much of the state is static,
 * including status, breakpoint, node and socket maps and project data, so other code can read it
 * without a reference. Static helpers reach the live instance through OMap, which Awake fills in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvoVo.Serialization;

namespace GalvoVo
{
    public class PlatformManager : MonoBehaviour
    {
        #region Members       
        public ProjectType projectType = ProjectType.Native;
        public List<NodeData> variables;
        /// <summary>
        /// Shared engine state that the lifecycle methods move through: Initializing in Awake, Idle
        /// after Start, Loading while opening, Running after load, BreakPoint when paused, and
        /// Clearing during teardown.
        /// </summary>
        public static EngineActivityStatus activityStatus = EngineActivityStatus.Initializing;
        /// <summary>
        /// Update only polls conditions while this is true. It is switched on once loading
        /// finishes, and off by clearing, by scene loading and by ForceObjectsActivation(false).
        /// </summary>
        public static bool monitorConditions = false;
        public static IWAVideoHandler videoHandler;
        public static IWA3DTextHandler I3DTextHandler;
        public static IWAVRHandler VRHandler;
        public static IWAJsonHandler JsonHandler;
        public static IWANativeHandler NativeHandler;
        public static IWAPostProcessEffectsHandler postProcessHandler;
        public static IWABarcodeScannerHandler barcodeScannerHandler;
        private GameObject _uiCanvas;
        private GameObject _prototypeContainer;
        private Coroutine _openProjectRoutine;
        public LogLevel debugMode;
        /// <summary>
        /// Holds the node guid, as a string, of the node where execution is paused. An empty string
        /// means no breakpoint is active, and Update then stops ticking sceneRunTime and
        /// conditions.
        /// </summary>
        public static string breakPoint = string.Empty;
        public ProjectInfo targetProject;
        public float ENTiTiVersion;
        public Dictionary<string, GameObject> prototypeObjects;
        public Dictionary<string, Dictionary<int, BasicObject>> basicObjects;
        public List<BasicCondition> conditions;
        public List<BasicAction> actions;
        /// <summary>
        /// Counts seconds of unpaused play only. Update adds Time.deltaTime only while conditions
        /// are being monitored and no breakpoint is set, and ClearPlatformScene resets it to zero.
        /// </summary>
        public static float sceneRunTime = 0.0f;
        public static Dictionary<string, NodeData> nodes = new Dictionary<string, NodeData>();
        public static Dictionary<string, SocketData> sockets = new Dictionary<string, SocketData>();
        public static FullProjectData fullProjectData;
        /// <summary>
        /// Indexes both fullProjectData.flows and fullProjectData.scenes, so the flow and the scene
        /// at the same position are loaded together.
        /// </summary>
        public static int currentSceneIndex = 0;
        public static ProjectData projectData;

        /// <summary>
        /// Reads and writes go through the OMap registry rather than a backing field, so the value
        /// is whatever Awake registered there.
        /// </summary>
        public static PlatformManager instance
        {
            get { return OMap.Get<PlatformManager>(); }
            set { OMap.Set(typeof(PlatformManager), value); }
        }
        public GameObject uiCanvas
        {
            get { return _uiCanvas; }
        }
        public GameObject prototypeContainer
        {
            get { return _prototypeContainer; }
        }
        #endregion

        #region Events
        public event Action OnEntitiFinishedLoading;
        public event Action OnEntitiStartedLoading;
        public event Action OnEntitiStartedPlaying;
        public event Action OnEntitiDeserializationSucceeded;
        public event Action OnEntitiCleared;
        public event Action OnSceneCleared;
        public event Action<string> OnBreakpointReached;
        public event Action<string> OnEntitiDeserializationFailed;
        public event Action<string> OnEntitiLoadingProgress;
        #endregion

        #region CleanScene
        /// <summary>
        /// Tears down the current scene without unloading the project. It stops condition polling,
        /// destroys scene objects and prototypes, kills pending action delays, and empties the
        /// logic collections. It then starts a coroutine that raises OnSceneCleared once everything
        /// is really gone.
        /// </summary>
        public void ClearPlatformScene()
        {
            activityStatus = EngineActivityStatus.Clearing;
            monitorConditions = false;

            CameraUtilities.ResetCameras();
            CameraUtilities.ClearCamera();

            GameObject[] sceneObjects = SceneUtilities.GetAllObjects();
            foreach (GameObject obj in sceneObjects)
            {
                // Unity's Destroy takes effect later in the frame, so the objects still count as
                // children here. DoRaiseSceneCleared polls until the child counts actually fall to
                // zero.
                Destroy(obj);
            }

            // Pending delay objects are killed explicitly. The cleared coroutine also waits until
            // none of them can still be found.
            ActionDelayObject[] delays = FindObjectsOfType<ActionDelayObject>();
            foreach (ActionDelayObject d in delays)
                d.KillDelay();

            foreach (GameObject obj in prototypeObjects.Values)
                Destroy(obj);

            conditions.Clear();
            actions.Clear();
            nodes.Clear();
            sockets.Clear();

            Resources.UnloadUnusedAssets();
            sceneRunTime = 0.0f;
            AssetLoader.isLoading = false;
            // The cleared event is not raised inline, because destroyed objects linger until the
            // end of the frame. The coroutine raises it once the checks pass.
            StartCoroutine(DoRaiseSceneCleared());
        }

        /// <summary>
        /// Unloads the whole project on top of clearing the scene. With traced set to false the
        /// OnEntitiCleared notification is skipped, and the status stays at Clearing until a caller
        /// changes it, as OpenProject does.
        /// </summary>
        public void ClearPlatformProject(bool traced = true)
        {
            // OnFinished conditions run first, while the scene and logic still exist.
            LogicUtilities.RunConditionsOfType<Conditions.OnFinished>(null);
            // Stops a project open that is still in progress, so it cannot keep loading into the
            // scene being cleared.
            if (_openProjectRoutine != null)
                StopCoroutine(_openProjectRoutine);
            ClearPlatformScene();
            projectType = ProjectType.Native;
            targetProject = null;
            projectData = null;
            currentSceneIndex = 0;
            OMap.Get<NodeLibrary>().ClearFiles();          
            if (traced)
                StartCoroutine(DoRaiseEntitiCleared());
        }

        private IEnumerator DoRaiseEntitiCleared()
        {
            // Polls once per frame until the manager, the prototype container and the canvas have
            // no children and every logic collection and delay object is gone. Only then does it
            // log, go Idle and raise OnEntitiCleared.
            while (transform.childCount > 0 ||
                   _prototypeContainer.transform.childCount > 0 ||
                   _uiCanvas.transform.childCount > 0 ||
                   conditions.Count > 0 ||
                   actions.Count > 0 ||
                   nodes.Count > 0 ||
                   sockets.Count > 0 ||
                   FindObjectsOfType<ActionDelayObject>().Length > 0)
            {
                yield return 0;
            }
            Console.Log("Entiti cleared successfully", this, LogLevel.Engine);
            activityStatus = EngineActivityStatus.Idle;
            if (OnEntitiCleared != null)
                OnEntitiCleared();
        }
        private IEnumerator DoRaiseSceneCleared()
        {
            // Applies the same emptiness test as DoRaiseEntitiCleared, but it leaves the status
            // unchanged and raises OnSceneCleared, which LoadScene relies on to continue.
            while (transform.childCount > 0 ||
                   _prototypeContainer.transform.childCount > 0 ||
                   _uiCanvas.transform.childCount > 0 ||
                   conditions.Count > 0 ||
                   actions.Count > 0 ||
                   nodes.Count > 0 ||
                   sockets.Count > 0 ||
                   FindObjectsOfType<ActionDelayObject>().Length > 0)
            {
                yield return 0;
            }
            Console.Log("Scene cleared successfully", this, LogLevel.Engine);
            if (OnSceneCleared != null)
                OnSceneCleared();
        }

        /// <summary>
        /// Switches scenes within the already deserialized project. A one-shot handler is
        /// subscribed before clearing, so the new scene's logic and objects load only after the old
        /// ones have been removed.
        /// </summary>
        public void LoadScene(int index)
        {
            OMap.Get<PlatformManager>().OnSceneCleared += HandleOnSceneClearedLoadScene;
            ClearPlatformScene();
            currentSceneIndex = index;
        }
        private void HandleOnSceneClearedLoadScene()
        {
            // The handler unsubscribes itself first. Without this, every later scene clear would
            // trigger another load.
            OMap.Get<PlatformManager>().OnSceneCleared -= HandleOnSceneClearedLoadScene;
            activityStatus = EngineActivityStatus.Loading;
            // Loads the flow and the scene for the index stored by LoadScene, then reuses the same
            // completion check as opening a project, which eventually sets the status to Running.
            LogicUtilities.LoadLogic(fullProjectData.flows[currentSceneIndex].nodeList);
            SceneUtilities.LoadScene(fullProjectData.scenes[currentSceneIndex]);
            monitorConditions = false;
            OMap.Get<PlatformManager>().StartCoroutine(CheckIfDataFullyLoaded());
        }
        #endregion

        #region OpenProject
        public void OpenProject(ProjectInfo project, string json, ProjectData data)
        {
            Console.Log("Project version is " + project.creatorVersion, this, LogLevel.Engine);

            // in a case of Opening multiple projects 

            if (projectData != null)
                return;
            // This point is reached only when no project data is held. A second open while a
            // project is loaded returns at the guard above without changing anything.
            basicObjects.Clear();
            prototypeObjects.Clear();
            Console.Log("Preparing project data...", this, LogLevel.Engine);
            ClearPlatformProject(false);

            targetProject = project;
            projectData = data;
            // projectType in ProjectInfo is a numeric string that is parsed and converted to the
            // enum. For example, "0" becomes the enum member whose value is 0. A non-numeric
            // string makes int.Parse throw.
            projectType = (ProjectType)Enum.ToObject(typeof(ProjectType), int.Parse(targetProject.projectType));

            // if we have no node library 
            if (!OMap.Get<NodeLibrary>().isNodeLibraryLoaded())
            {
                // Triggers the library load for the project's version. Its boolean result is
                // ignored here, and DoOpenProject simply waits until the library reports that it
                // is loaded.
                CheckVersion(project);
                // wait for load
            }

            activityStatus = EngineActivityStatus.Loading;
            // The handle is kept so that ClearPlatformProject can stop this routine partway
            // through.
            _openProjectRoutine = StartCoroutine(DoOpenProject(json));
        }
        private IEnumerator DoOpenProject(string json)
        {
            // Checks once per frame until the node library is ready, since deserializing and
            // loading logic come after it.
            while (!OMap.Get<NodeLibrary>().isNodeLibraryLoaded())
            {
                Console.Log("Waiting for node library to load", this, LogLevel.Engine);
                yield return new WaitForEndOfFrame();
            }
            Console.Log("Opening Project: " + targetProject.projectId, this, LogLevel.Engine);
            Console.Log("Deserializing json...", this, LogLevel.Engine);

            // just stick with the new format for now

            if (JsonHandler != null)
                fullProjectData = JsonHandler.DeserializeFullProjectData(json);

            // The loop continues only while the handler has produced no data. If a handler is set
            // and returns a result, the loop exits at once.
            while (fullProjectData == null)
                yield return 0;

            if (OnEntitiStartedLoading != null)
                OnEntitiStartedLoading();

            if (fullProjectData.scenes != null && fullProjectData.scenes.Count > 0)
            {
                // currentSceneIndex was reset to 0 by ClearPlatformProject in OpenProject, so a
                // newly opened project always starts with its first flow and scene.
                LogicUtilities.LoadLogic(fullProjectData.flows[currentSceneIndex].nodeList);
                SceneUtilities.LoadScene(fullProjectData.scenes[currentSceneIndex]);
                // Starts the load-completion check by method name. This is a separate coroutine
                // from the one held in _openProjectRoutine.
                OMap.Get<PlatformManager>().StartCoroutine("CheckIfDataFullyLoaded");          
            }
            else
            {
                Console.LogError("This project has no scenes.", this);
                // With no scenes to load, the engine goes back to Idle and never reaches Running.
                activityStatus = EngineActivityStatus.Idle;
            }
        }
        #endregion

        #region Surefire
        /// <summary>
        /// Essential on the spot management
        /// </summary>
        void Awake()
        {
            activityStatus = EngineActivityStatus.Initializing;
            // Switching the thread to the invariant culture makes number parsing and formatting
            // independent of the device locale. CheckVersion's float.TryParse, for example, then
            // reads "1.5" with a dot on every device.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // Registering here, before anything else runs, lets the static helpers and the
            // instance property resolve this object.
            OMap.Set(typeof(PlatformManager), this);
            Expressions.InitClassStrings();
            basicObjects = new Dictionary<string, Dictionary<int, BasicObject>>();
            prototypeObjects = new Dictionary<string, GameObject>();
            conditions = new List<BasicCondition>();
            actions = new List<BasicAction>();
            // The static node and socket maps are re-created on each Awake, so an older manager's
            // contents do not carry over.
            nodes = new Dictionary<string, NodeData>();
            sockets = new Dictionary<string, SocketData>();
            targetProject = null;
            Application.targetFrameRate = 60;
            PrepareScene();
        }
        /// <summary>
        /// Resets the manager's own transform to the origin with identity rotation and unit scale,
        /// warns about any handler interfaces left unset, and then marks the engine Idle and ready
        /// to open a project.
        /// </summary>
        void Start()
        {
            // list holding our variables so we can 
            // cleanly loop over that list instead of going over our whole scene hierarchy
            variables = new List<NodeData>();

            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            SystemCheck();

            activityStatus = EngineActivityStatus.Idle;          
        }
        void Update()
        {
            if (monitorConditions)
            {
                // Conditions are evaluated only while no breakpoint is set, so hitting a
                // breakpoint freezes both the logic and sceneRunTime.
                if (String.IsNullOrEmpty(breakPoint))
                {
                    sceneRunTime += Time.deltaTime;
                    for (int i = 0; i < conditions.Count; i++)
                    {
                        conditions[i].MonitorCondition();
                    }
                }
            }

            // The Space key resumes from a breakpoint. This check sits outside the monitoring
            // block so that it still works while polling is paused.
            if (!String.IsNullOrEmpty(breakPoint) && Input.GetKeyDown(KeyCode.Space))
            {
                ContinueAfterBreakpoint();
            }
        }
        #endregion

        #region Run-Pause
        /// <summary>
        /// Does nothing unless the status is Running. When effectLogic is true, it also pauses or
        /// resumes iTween animations and condition polling before toggling every basic object in
        /// each inner dictionary.
        /// </summary>
        public void ForceObjectsActivation(bool state, bool effectLogic = true)
        {
            Console.Log("Forcing objects activation to " + state + " current engine status is " + activityStatus.ToString(), this, LogLevel.Engine);

            if (activityStatus == EngineActivityStatus.Running)
            {
                if (effectLogic)
                {
                    if (state)
                    {
                        iTween.Resume();
                        monitorConditions = true;
                    }
                    else
                    {
                        iTween.Pause();
                        monitorConditions = false;
                    }
                }

                foreach (Dictionary<int, BasicObject> value in OMap.Get<PlatformManager>().basicObjects.Values)
                {
                    foreach (BasicObject obj in value.Values)
                    {
                        obj.Activate(state);
                    }
                }
            }
        }
        /// <summary>
        /// Only records the pause and notifies listeners. The guid in breakPoint is expected to
        /// have been set by whoever hit the breakpoint.
        /// </summary>
        public void BreakpointReached()
        {
            activityStatus = EngineActivityStatus.BreakPoint;
            if (OnBreakpointReached != null)
                OnBreakpointReached(breakPoint);
        }
        /// <summary>
        /// Finds the node whose guid string equals breakPoint. Conditions are searched before
        /// actions, and only the first match is handled.
        /// </summary>
        public static void ContinueAfterBreakpoint()
        {
            if (!String.IsNullOrEmpty(breakPoint))
            {
                foreach (BasicCondition condition in OMap.Get<PlatformManager>().conditions)
                {
                    if (condition.parameters.nodeGuid.ToString() == breakPoint)
                    {
                        activityStatus = EngineActivityStatus.Running;
                        // When a condition with no attached action matches, the status still
                        // returns to Running, but breakPoint stays set. Update therefore keeps
                        // polling paused.
                        if (condition._action != null)
                        {
                            breakPoint = String.Empty;
                            condition._action.DoAction(condition);
                        }
                        return;
                    }
                }
                // For an action, the breakpoint is cleared before continuing, and
                // DoNextNoBreakpoint is used so that execution moves past the node that paused it.
                foreach (BasicAction action in OMap.Get<PlatformManager>().actions)
                {
                    if (action.parameters.nodeGuid.ToString() == breakPoint)
                    {
                        activityStatus = EngineActivityStatus.Running;
                        breakPoint = String.Empty;
                        action.DoNextNoBreakpoint(action.mainEvent);
                        return;
                    }
                }
            }
        }
        public void SetDebug(LogLevel level)
        {
            debugMode = level;
        }
        #endregion

        #region Loading
        private IEnumerator CheckIfDataFullyLoaded()
        {
            // Waits one frame before collecting objects, so the objects are taken as they stand
            // after that frame.
            yield return 0;
            GameObject[] sceneObjects = SceneUtilities.GetAllObjects();
            // The progress reporter runs alongside this check and is stopped once every object is
            // done.
            Coroutine progressRoutine = StartCoroutine(CheckLoadingProgress());
            for (int i = 0; i < sceneObjects.Length; ++i)
            {
                if (sceneObjects[i].GetComponent<BasicObject>() == null)
                {
                    Console.LogWarning("Basic object not found " + sceneObjects[i].gameObject.name + " index " + i, this);
                    continue;
                }

                // Objects are awaited in order. A slow object therefore holds back the checks on
                // later ones, but all of them must be done before play starts.
                while (sceneObjects[i].GetComponent<BasicObject>().isDoneLoading == false)
                {
                    yield return 0;
                }
            }

            if (OnEntitiFinishedLoading != null)
                OnEntitiFinishedLoading();

            // BeforeStart conditions and camera setup happen after loading and before the status
            // becomes Running.
            StopCoroutine(progressRoutine);
            LogicUtilities.RunConditionsOfType<Conditions.BeforeStart>(null);
            CameraUtilities.SetCamera(projectType);
            Console.Log("Finished Loading", this, LogLevel.Engine);
            yield return 0;
            // The status must be Running before ForceObjectsActivation, since that method ignores
            // calls in any other state.
            activityStatus = EngineActivityStatus.Running;
            ForceObjectsActivation(true);
            monitorConditions = true;

            if (OnEntitiStartedPlaying != null)
                OnEntitiStartedPlaying();
        }
        /// <summary>
        /// Each frame it counts the objects that have a finished BasicObject and reports a ratio
        /// formatted with four decimals. It stops once the count reaches the total number of
        /// objects or when CheckIfDataFullyLoaded stops it.
        /// </summary>
        private IEnumerator CheckLoadingProgress()
        {
            GameObject[] sceneObjects = SceneUtilities.GetAllObjects();
            int loadProgress = 0;
            float taskLoading;
            float allTasks;
            while (loadProgress < sceneObjects.Length)
            {
                loadProgress = 0;
                for (int i = 0; i < sceneObjects.Length; ++i)
                {
                    if (sceneObjects[i].GetComponent<BasicObject>() != null && sceneObjects[i].GetComponent<BasicObject>().isDoneLoading)
                        loadProgress++;
                }
                // The divisor is one less than the object count. For example, with 11 objects of
                // which 5 are done, 5 divided by 10 gives 0.5, which is reported as "0.5000". The
                // clamp below caps the value at 1.
                taskLoading = Convert.ToSingle(sceneObjects.Length - 1);
                allTasks = Convert.ToSingle(loadProgress) / taskLoading;
                if (allTasks > 1.0f)
                    allTasks = 1.0f;

                FireOnEntitiLoadingProgress(allTasks.ToString("F4"));

                yield return 0;
            }
        }
        #endregion

        #region Gizmos
        void OnDestroy()
        {
            Console.Log("Destroyed.", this, LogLevel.Engine);
        }
        #endregion

        #region Version
        public static void UpdatePlayer(bool state)
        {
            if (state)
            {
                Application.OpenURL("http://player.example/Download/CheckDevice");
            }
        }
        /// <summary>
        /// Loads node library files that match the project's creator version. It returns false, and
        /// loads nothing, when the version does not parse or is newer than the library's version.
        /// </summary>
        public static bool CheckVersion(ProjectInfo project)
        {
            float projectVersion;
            if (float.TryParse(project.creatorVersion, out projectVersion))
            {
                // An equal version loads the library's default files. A lower version loads the
                // files for that specific version, so older projects run against matching node
                // definitions.
                if (projectVersion == OMap.Get<NodeLibrary>().version)
                {
                    OMap.Get<NodeLibrary>().LoadFiles();
                    return true;
                }
                else if (projectVersion < OMap.Get<NodeLibrary>().version)
                {
                    OMap.Get<NodeLibrary>().LoadFiles(projectVersion);

                    return true;
                }
            }
            return false;
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// These static wrappers let code without a manager reference raise instance events. Each
        /// one looks up the registered manager and invokes the event only when it has subscribers.
        /// </summary>
        public static void FireOnEntitiDeserializationFailed(string message)
        {
            if (OMap.Get<PlatformManager>().OnEntitiDeserializationFailed != null)
                OMap.Get<PlatformManager>().OnEntitiDeserializationFailed(message);
        }
        public static void FireOnEntitiDeserializationSucceeded()
        {
            if (OMap.Get<PlatformManager>().OnEntitiDeserializationSucceeded != null)
                OMap.Get<PlatformManager>().OnEntitiDeserializationSucceeded();
        }
        public static void FireOnEntitiLoadingProgress(string progress)
        {
            if (OMap.Get<PlatformManager>().OnEntitiLoadingProgress != null)
                OMap.Get<PlatformManager>().OnEntitiLoadingProgress(progress);
        }

        #endregion

        #region PrepareScene
        private void PrepareScene()
        {
            ResourcesUtilities.LoadResources();
            CreatePrototypeContainer();
            CreateGuiContainer();
        }
        /// <summary>
        /// Creates the container once and makes it a sibling of the manager under the same parent,
        /// raised above the origin. Repeated calls keep the existing object.
        /// </summary>
        private void CreatePrototypeContainer()
        {
            if (_prototypeContainer == null)
            {
                _prototypeContainer = new GameObject("PrototypeObjects");
                _prototypeContainer.transform.SetParent(this.transform.parent);
                _prototypeContainer.transform.position = new Vector3(0, 500, 0); // don't conflict with the other cameras
            }
        }

        /// <summary>
        /// Builds the scene GUI canvas once, as a sibling of the manager, on the UI layer. It
        /// renders in camera space 2.5 units in front of the camera and has a raycaster so UI input
        /// works.
        /// </summary>
        private void CreateGuiContainer()
        {
            if (_uiCanvas == null)
            {
                _uiCanvas = new GameObject("SceneGUI");
                _uiCanvas.transform.SetParent(this.transform.parent);
                _uiCanvas.layer = LayerMask.NameToLayer("UI");

                _uiCanvas.AddComponent<RectTransform>();
                _uiCanvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
                _uiCanvas.GetComponent<Canvas>().planeDistance = 2.5f;
                _uiCanvas.GetComponent<Canvas>().pixelPerfect = true;
                // The canvas scales against a 1334 by 750 reference resolution.
                _uiCanvas.AddComponent<UnityEngine.UI.CanvasScaler>().uiScaleMode = UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize;
                _uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                _uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(1334, 750);
                // A match value of 0 makes the scaling follow screen width alone. For example, a
                // screen 2668 pixels wide gives a scale factor of 2, whatever the height.
                _uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;
               _uiCanvas.GetComponent<UnityEngine.UI.CanvasScaler>().referencePixelsPerUnit = 100;
               _uiCanvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();
                
            }
        }

        /// <summary>
        /// Only logs warnings. Loading goes ahead without the missing handlers, although without
        /// JsonHandler no project data gets deserialized.
        /// </summary>
        private void SystemCheck()
        {
            if (videoHandler == null)
                Console.LogWarning("Video handling interface is not implemented", this);
            if (I3DTextHandler == null)
                Console.LogWarning("3D text handling interface is not implemented", this);
            if (VRHandler == null)
                Console.LogWarning("VR handling interface is not implemented", this);
            if (JsonHandler == null)
                Console.LogWarning("Json handling interface is not implemented", this);
            if (NativeHandler == null)
                Console.LogWarning("Native handling interface is not implemented", this);
            if (postProcessHandler == null)
                Console.LogWarning("Post Process Effects handling interface is not implemented", this);
            if (barcodeScannerHandler == null)
                Console.LogWarning("Barcode Scanner handling interface is not implemented", this);
        }
        #endregion

    }


    /// <summary>
    /// Performs a single web request to url and hands the result to subscribers, or logs it when
    /// nobody subscribes. The helper's GameObject is destroyed once a response arrives.
    /// </summary>
    public class AnalyticsDelayHelper : MonoBehaviour
    {
        public delegate void ResponseReceived(string text);
        public event ResponseReceived OnResponse;
        public event ResponseReceived OnError;
        public string url;

        public void Delay()
        {
            // The request starts only when url differs from the empty string.
            if (url != String.Empty)
                StartCoroutine(DoWait());
        }
        private IEnumerator DoWait()
        {
            var wwwDoc = new WWW(url);
            // Polls the request once per frame until it completes.
            while (!wwwDoc.isDone)
                yield return 0;

            // An error takes precedence over the body. A response with no error and an empty body
            // raises neither event.
            if (!String.IsNullOrEmpty(wwwDoc.error))
            {
                if (OnError != null)
                    OnError(wwwDoc.error);
                else
                    Console.Log("Error " + wwwDoc.error, "[AnalyticsDelay]", LogLevel.Engine);
            }
            else if (!String.IsNullOrEmpty(wwwDoc.text))
            {
                if (OnResponse != null)
                    OnResponse(wwwDoc.text);
                else
                    Console.Log("Response " + wwwDoc.text, "[AnalyticsDelay]", LogLevel.Engine);
            }
            // The helper removes its own GameObject whatever the result, so each instance serves
            // one request.
            Destroy(gameObject);
        }
    }
}
