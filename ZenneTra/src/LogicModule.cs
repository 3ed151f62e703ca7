/*
 * Logic (flow) editor module. Initialize stores itself in the static inst, hides its canvases,
 * subscribes to both resolution-change events to refit the logic camera to the workspace, and
 * starts loading the node library on MainManager. Once loading finishes, a first history snapshot
 * is saved and node search is set up. Entering and exiting show and hide the canvas, background
 * and flow curves.
 */
using UnityEngine;
using System.Collections;
using ZenneTra.Creator;
using ZenneTra.Logic;
using System.Collections.Generic;
using Creator.Localisation;

public class LogicModule : StateModule
{
    /// <summary>
    /// Set in Initialize; SaveHistory reaches toolbox and nodeLibrary through it, so it must not
    /// run before Initialize.
    /// </summary>
    public static LogicModule inst;

    public RectTransform logicCanvas;
    public RectTransform workspace;
    public GameObject workspaceBackground;
    public LogicCamera logicCamera;
    public FlowCreator flowCreator;
    public FlowHistory history;
    public FlowRunner flowRunner;
    public Toolbox toolbox;
    public SelectionBox selectionBox;
    public LogicNodeSearchWindow nodeSearch;
    public NodeLibrary nodeLibrary;
    public LogicInputUI inputUI;
    public Transform loadingLabel;
    public bool insidePasteFlow;

    public ToolTip toolTipSinglton; 

    public override void Initialize()
    {
        inst = this;
        MainManager.instance.topSearchBar.SetLogicText();
        logicCanvas.gameObject.SetActive(false);
        inputUI.gameObject.SetActive(false);
        toolTipSinglton.gameObject.SetActive(true);
        OMap.Get<ResolutionEnforcer>().OnChanged4K += UpdateCameraBounds;
        OMap.Get<ResolutionEnforcer>().OnChanged += UpdateCameraBounds;
        Load();
    }

    void OnDestroy()
    {
        // Removes the same two handlers added in Initialize, so ResolutionEnforcer stops calling
        // into a destroyed module.
        OMap.Get<ResolutionEnforcer>().OnChanged4K -= UpdateCameraBounds;
        OMap.Get<ResolutionEnforcer>().OnChanged -= UpdateCameraBounds;
    }

    IEnumerator InitializeFlow()
    {
        GetComponent<NodeLibrary>().nodeSearch = nodeSearch;
        // Waits until the node library has loaded, so the first saved snapshot carries the loaded
        // library version.
        yield return MainManager.instance.StartCoroutine(GetComponent<NodeLibrary>().LoadNodeLibrary());

        SaveHistory();

        nodeSearch.Initialize(false);
        // The search index is only built here if a project is already loaded when loading
        // finishes.
        if (OMap.Get<ProjectManager>().isProjectLoaded)
        {
            nodeSearch.InitializeSearch();
        }
    }

    public void Load()
    {
        MainManager.instance.StartCoroutine(InitializeFlow());
    }

    void UpdateCameraBounds()
    {
        // Called on enter and on each resolution change, so the camera viewport follows the
        // workspace rect.
        Utilities.ChangeCameraViewportToRectTransform(logicCamera.GetComponent<Camera>(), workspace);
    }

    public override void OnStateModuleEnter()
    {
        logicCanvas.gameObject.SetActive(true);
        workspaceBackground.SetActive(true);

        selectionBox.ResetSelectionBox();

        UpdateCameraBounds();

        MainManager.instance.topSearchBar.searchMode = SearchBar.SearchMode.logic;
        nodeSearch.Search();
        flowCreator.ShowCurves(true);
    }

    public override void OnStateModuleExit()
    {
        logicCanvas.gameObject.SetActive(false);
        workspaceBackground.SetActive(false);
        flowCreator.ShowCurves(false);
    }

    public void SaveHistory()
    {
        // The global state is saved first, then a flow snapshot named after the current flow and
        // stamped with the node library version.
        HistoryEngine.inst.SaveState();
        var flowData = new FlowData();
        flowData.fileName = inst.toolbox.GetCurrentFlowName();
        flowData.version = inst.nodeLibrary.version;
        flowCreator.SaveFlowData(flowData);
        history.SaveFlowState(flowData);
    }

    public override void Unload()
    {
        flowCreator.ClearNodes();
        // Clearing nodes comes before the exit steps, which then hide the canvas, background and
        // curves.
        OnStateModuleExit();
    }

    public void ShowLoading(bool show)
    {
        loadingLabel.gameObject.SetActive(show);
    }

    public bool IsLoading
    {
        // activeInHierarchy means an inactive parent also makes this read false.
        get { return loadingLabel != null && loadingLabel.gameObject.activeInHierarchy; }
    }
}
