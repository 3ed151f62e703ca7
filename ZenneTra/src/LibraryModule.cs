/*
 * Library view module. Initialize sets up the library manager, file settings, preview and explorer
 * in that order, then starts a polling loop. Entering shows the UI, switches the top search bar to
 * library mode and forces white ambient light; exiting restores the saved light. Every five
 * seconds the loop downloads the library again while any explorer item is still being processed
 * and a project ID is set.
 */
using UnityEngine;
using System.Collections;
using ZenneTra.Library;

public class LibraryModule : StateModule
{
    private const float REFRESH_INTERVAL = 5;

    public LibraryManager libraryManager;
    public Preview previewManager;
    public Explorer fileExplorer;
    public FileSettings fileSettings;

    Color _lastAmbient;

    private IEnumerator _refreshLibraryCoroutine;

    /// <summary>
    /// True as soon as one on-stage button's asset is beingProcessed. False when the explorer or
    /// its button collection is missing or empty.
    /// </summary>
    public bool IsRefreshRequired
    {
        get
        {
            if (fileExplorer == null || fileExplorer.explorerButtonsOnStage == null)
            {
                return false;
            }

            foreach (var button in fileExplorer.explorerButtonsOnStage)
            {
                if (button.Key.status == DataAsset.StatusType.beingProcessed)
                {
                    Debug.Log("processing: " + button.Key.name);
                    return true;
                }
            }

            return false;
        }
    }

    public override void Initialize()
    {
        libraryManager.Initialize();
        fileSettings.Initialize();
        previewManager.Initialize();
        fileExplorer.Initialize();
        RefreshLibrary();
    }

    public override void OnStateModuleEnter()
    {
        _uiObject.gameObject.SetActive(true);
        MainManager.instance.topSearchBar.searchMode = SearchBar.SearchMode.library;
        ZenneTra.Library.Preview.instance.OnModuleEnter();
        // Saved before overriding so OnStateModuleExit can restore it; an exit without a prior
        // enter restores the default Color instead.
        _lastAmbient = RenderSettings.ambientLight;
        RenderSettings.ambientLight = Color.white;
        fileExplorer.scrollBar.value = 1f;
    }

    public override void OnStateModuleExit()
    {
        ZenneTra.Library.Preview.instance.OnModuleExit();

        _uiObject.gameObject.SetActive(false);
        RenderSettings.ambientLight = _lastAmbient;
    }

    public override void Unload()
    {
        ZenneTra.Library.Preview.instance.ClearPreview();

        fileSettings.Clear();

        fileExplorer.ClearExplorer();

        fileExplorer.Deselect();

        fileExplorer.Unload();
    }

    public void RefreshLibrary()
    {
        // Stops the previous loop so repeated calls never run two polls at once.
        if (_refreshLibraryCoroutine != null)
        {
            MainManager.instance.StopCoroutine(_refreshLibraryCoroutine);
        }

        _refreshLibraryCoroutine = _RefreshLibraryInterval();
        // Runs on MainManager, so it keeps going while this module's GameObject is deactivated;
        // MainManager.OnProjectUnload's StopAllCoroutines does end it.
        MainManager.instance.StartCoroutine(_refreshLibraryCoroutine);
    }

    private IEnumerator _RefreshLibraryInterval()
    {
        // The first check happens immediately and the wait comes after it; the loop only ends when
        // stopped from outside.
        while (true)
        {
            if (IsRefreshRequired)
            {
                Debug.Log("Refreshin library...");

                if (!string.IsNullOrEmpty(OMap.Get<ProjectManager>().projectID))
                {
                    libraryManager.DownloadLibrary();
                }
            }

            yield return new WaitForSeconds(REFRESH_INTERVAL);
        }
    }
}
