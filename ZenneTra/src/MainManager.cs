/*
 * Application controller singleton. Awake records a crash flag, optionally wipes PlayerPrefs,
 * initialises history, popups and every module while hiding each module's UI, then picks a region
 * either from prefs or through a selection popup. The region sets the server and website domains,
 * optionally refined by API calls, before communication starts. SwitchState moves between modules
 * and keeps the tab toggles in sync. Quitting goes through a save dialog while a project is open,
 * and publish status is polled every five seconds after a project loads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ZenneTra.Library;
using static ZenneTra.Creator.RegionDefinitions;
using Creator.Localisation;
using ZenneTra;
using ZenneTra.Creator;

public class MainManager : MonoBehaviour
{
    private const float IMAGETARGETS_CYCLE_SECONDS = 5f;

    private const float PUBLISHED_CYCLE_SECONDS = 5;

    /// <summary>
    /// Assigned in Awake; other modules use it to run coroutines and to reach the shared canvas and
    /// search bar.
    /// </summary>
    public static MainManager instance;

    private StateModule _currentState;

    private Guid _sceneGuid;

    [Header("Global managers")]
    public CommunicationManager communicationManager;

    public HistoryManager historyManager;

    public PopupManager popupManager;

    public Canvas guiCanvas;

    public Canvas backgroundCanvas;

    /// <summary>
    /// Filled in the inspector; array order sets the order of initialisation in Awake.
    /// </summary>
    public StateModule[] modules = new StateModule[0];

    [Header("Modules")]
    private SceneEditorModule _sceneEditorModule;

    private LibraryModule _libraryModule;

    private LogicModule _logicModule;

    [Header("Module tabs")]
    public Toggle libraryTab;

    public Toggle sceneEditorTab;

    public Toggle logicTab;

    public Toggle settingsTab;

    public RectTransform topPanelTabs;

    public bool disableSwitchState;

    [Header("General")]
    public SearchBar topSearchBar;

    public Text welcomeUserText;

    public string welcomeUserDefault = "welcome";

    public Text versionText;

    public Text projectText;

    public Image logoImage;

    public RectTransform inputBlocker;

    public bool DeletePrefsOnFirstRun;

    public bool DeletePrefsAnyway;

    public Text regionText;

    [Header("URLs")]
    public string DeletePrefsKey = "DELETE_PREFS";

    public bool useApi = false;
    public string getApiUrl = "http://creatorapi.example/api/systemmessages/getserver?country={0}";
    public string getMvcUrl = "http://creatorapi.example/api/systemmessages/getregistryserverpath?country={0}";

    [HideInInspector]
    public bool canExitApplication;

    [HideInInspector]
    public bool didEditorCrash;

    public event Action onProjectLoaded;

    public event Action<StateModule, StateModule> onStateModuleChange;

    public SceneEditorModule sceneEditorModule
    {
        // Finds the first module of this type and caches it; if none exists it stays null and the
        // search repeats on every access.
        get { return _sceneEditorModule ?? (_sceneEditorModule = GetModule<SceneEditorModule>()); }
    }

    public LibraryModule libraryModule
    {
        get { return _libraryModule ?? (_libraryModule = GetModule<LibraryModule>()); }
    }

    public LogicModule logicModule
    {
        get { return _logicModule ?? (_logicModule = GetModule<LogicModule>()); }
    }

    /// <summary>
    /// Returns the first match in array order, or null.
    /// </summary>
    T GetModule<T>() where T : StateModule
    {
        for (int i = 0; i < modules.Length; i++)
        {
            if (modules[i] is T)
            {
                return (T)modules[i];
            }
        }
        return default(T);
    }

    void Awake()
    {
        // Written as 1 at startup and reset to 0 only in OnApplicationQuit, so a 1 left from the
        // last run means it never reached quit.
        didEditorCrash = PlayerPrefs.GetInt("didEditorCrash") > 0;
        PlayerPrefs.SetInt("didEditorCrash", 1);

        HistoryEngine.Init();

        // Prefs are wiped when forced, or once per new creatorVersion; storing the version
        // afterwards keeps them on later launches of the same version.
        if (DeletePrefsAnyway || (DeletePrefsOnFirstRun && PlayerPrefs.GetString(DeletePrefsKey) != CommunicationManager.creatorVersion))
        {
            Debug.Log("Deleting player prefs");
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetString(DeletePrefsKey, CommunicationManager.creatorVersion);
        }

        // Assigned before the modules initialise, because their Initialize methods use
        // MainManager.instance.
        instance = this;

        SearchEngine.startCoroutine = this;

        historyManager.Initialize();

        popupManager.Initialize();

        for (int i = 0; i < modules.Length; i++)
        {
            modules[i].Initialize();
            // Each module initialises while its UI is still active and is hidden right after.
            modules[i].GetUIObject().gameObject.SetActive(false);
        }

        versionText.text = CommunicationManager.creatorVersion;

        OMap.Get<ProjectManager>().onProjectSaveCompletedSuccesfuly += () =>
        {
            if (ViewingYourEntitiWindow.shouldShowPopup && !OMap.Get<ProjectManager>().isLoadingProject)
            {
                OMap.Get<PopupManager>().CreatePopup<ViewingYourEntitiWindow>(true);
            }
        };

        // Every project load starts one more poll; OnProjectUnload's StopAllCoroutines ends them.
        OMap.Get<ProjectManager>().onProjectLoaded += () => StartCoroutine(RefreshPublishStatus());

        if (PlayerPrefs.HasKey("region"))
        {
            // The saved int is used directly as an index into regionList.
            RegionDefinition selectedRegion = OMap.Get<EditorSettings>().regionList[PlayerPrefs.GetInt("region")];
            SetupByRegion(selectedRegion);
        }
        else
        {
            // With no saved region, setup waits for the selection popup; SetupByRegion
            // unsubscribes itself, so it runs once per subscription.
            OMap.Get<EditorSettings>().onRegionSelected += SetupByRegion;
            OMap.Get<PopupManager>().CreatePopup<RegionSelectionWindow>(true);
        }
    }

    private void SetupByRegion(RegionDefinition region)
    {
        OMap.Get<EditorSettings>().onRegionSelected -= SetupByRegion;

        regionText.text = region.name;
        // Region defaults; with useApi on, GetDomains may replace both.
        communicationManager.domainName = region.serverDomain;
        LoginWindow.instance.baseWebsiteDomain = region.websiteDomain;
        if(useApi)
        {
            StartCoroutine(GetDomains(region.regionCode));
        }
        else
        {
            StartWorking();
        }

    }

    IEnumerator GetDomains(string regionCode)
    {
        // The region code fills {0}. On any error the region defaults stay in place and work
        // starts anyway.
        WWW req = new WWW(string.Format(getApiUrl, regionCode));
        yield return req;
            
        if(!string.IsNullOrEmpty(req.error))
        {
            Debug.LogError("Error getting API url:\n" + req.error);
            StartWorking();
            yield break;
        }

        // The response body is used as the domain exactly as received.
        communicationManager.domainName = req.text;

        Debug.Log("[Main Manager] api url = " + req.text);

        req = new WWW(string.Format(getMvcUrl, regionCode));
        yield return req;

        if (!string.IsNullOrEmpty(req.error))
        {
            Debug.LogError("Error getting MVC url:\n" + req.error);
            StartWorking();
            yield break;
        }

        LoginWindow.instance.baseWebsiteDomain = req.text;

        Debug.Log("[Main Manager] mvc url = " + req.text);
		StartWorking();
    }

    private void StartWorking()
    {
        communicationManager.Initialize();
        // Domains must be final before Initialize and the metadata request.
        OMap.Get<CommunicationManager>().GetMetaData();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Exit();
        }
    }

    public void Exit()
    {
        // A project counts as open when fullProjectData exists with a non-empty guid; then the
        // save dialog opens instead of quitting.
        if (!(OMap.Get<ProjectManager>().fullProjectData == null || OMap.Get<ProjectManager>().fullProjectData.guid == Guid.Empty))
        {
            OnExitSaveDialog.Open();
        }
        else
        {
            CloseApplication();
        }
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("didEditorCrash", 0);

        // canExitApplication lets a quit requested by CloseApplication through; otherwise the quit
        // is cancelled. The crash flag is cleared even when the quit is cancelled.
        if (canExitApplication || (OMap.Get<ProjectManager>().fullProjectData == null || OMap.Get<ProjectManager>().fullProjectData.guid == Guid.Empty))
        {
            CloseApplication();
        }
        else
        {
            Application.CancelQuit();

            OnExitSaveDialog.Open();
        }
    }

    public void CloseApplication()
    {
        // Set before Application.Quit so OnApplicationQuit does not cancel this quit.
        canExitApplication = true;

        SettingsWindow.instance.editorSettings.SaveEditorSettings();

        Application.Quit();
    }

    public void SwitchState(StateModule newState)
    {
        // Also true while the tabs are being synced below, so any SwitchState call made then
        // returns early.
        if (disableSwitchState) return;

        if (_currentState != null && _currentState == newState) return;

        if (_currentState != null && _currentState != newState)
        {
            _currentState.OnStateModuleExit();
            _currentState.gameObject.SetActive(false);
        }

        StateModule oldState = _currentState;

        _currentState = newState;
        // newState must not be null.
        _currentState.gameObject.SetActive(true);
        _currentState.OnStateModuleEnter();

        topSearchBar.myText.text = string.Empty;
        topSearchBar.Search();

        disableSwitchState = true;
        sceneEditorTab.isOn = _currentState == sceneEditorModule;
        logicTab.isOn = _currentState == logicModule;
        libraryTab.isOn = _currentState == libraryModule;
        disableSwitchState = false;

        // Listeners get the previous module, which is null on the first switch, and the new one.
        if (onStateModuleChange != null) onStateModuleChange(oldState, newState);
    }

    public void HideModules()
    {
        // Exits and hides every module regardless of which is current; _currentState is left
        // unchanged.
        for (int i = 0; i < modules.Length; i++)
        {
            modules[i].OnStateModuleExit();
            modules[i].gameObject.SetActive(false);
        }
    }

    public StateModule currentActiveState()
    {
        return _currentState;
    }

    public void RemoveScene(Guid sceneGUID)
    {
        for (int i = 0; i < OMap.Get<ProjectManager>().fullProjectData.scenes.Count; i++)
        {
            if (OMap.Get<ProjectManager>().fullProjectData.scenes[i].guid == sceneGUID)
            {
                OMap.Get<ProjectManager>().fullProjectData.scenes.RemoveAt(i);
            }
        }
    }

    public void OnProjectUnload()
    {
        projectText.text = string.Empty;
        _currentState = null;
        // Stops every coroutine run on this object, including the publish poll and the loops other
        // modules started here.
        StopAllCoroutines();
    }

    IEnumerator RefreshPublishStatus()
    {
        while (true)
        {
            // Waits first, so the first status update comes five seconds after load.
            yield return new WaitForSeconds(PUBLISHED_CYCLE_SECONDS);

            OMap.Get<ProjectManager>().UpdateProjectPublishStatus();
        }
    }

    void CreateFlowLinks(ZenneTra.Logic.FlowData flow)
    {
    }
}
