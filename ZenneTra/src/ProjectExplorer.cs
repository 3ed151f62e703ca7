/*
 * Popup that lists the signed-in user's projects fetched from the server and lets the user open,
 * edit, delete or create them. OpenProjectExplorer restores the saved AR/VR/both filter, shows the
 * popup and requests the project list. The reply goes to InsertProjectList, whose coroutine builds
 * one row per project a few at a time, then applies the filter and raises onProjectsInserted. Rows
 * are BasicProjectDataHolder prefabs under container with their owner set to this explorer; the
 * filter toggles, their PlayerPrefs key and _FilterItems all work on those rows. Opening or
 * deleting a project goes through ProjectManager, with the loading popup shown until its callback
 * runs.
 */
using Creator.Localisation;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenneTra;
using ZenneTra.Serialization;

public class ProjectExplorer : PopupBase
{
    /// <summary>
    /// The number of projects that will be inserted per frame.
    /// </summary>
    public int projectsPerFrame = 3;

    [Header("UI components")]
    public GameObject projectPrefab;
    public RectTransform container;
    public Scrollbar scrollBar;
    public Toggle showArProjectsToggle;
    public Toggle showVrProjectsToggle;
    public Toggle showBothProjectsToggle;
    public CreateProjectWindow createProjectWindow;
    public GameObject editProjectPanel;
    public GameObject confirmDeleteProjectPanel;
    public GameObject projectButtonsPanel;
    public GameObject createProjectInputPanel;
    public RectTransform exitButton;

    [SerializeField]
    private InputField _createProjectName;
    [SerializeField]
    private InputField _projectName;
    [SerializeField]
    private InputField _projectDescription;
    [SerializeField]
    private InputField _projectGuid;
    /// <summary>
    /// Set by OpenProject and EditProject to the project last acted on.
    /// </summary>
    private BasicProjectData _currentProjectData;
    /// <summary>
    /// Project type chosen for the create form by SetProjectTypeAsAR or SetProjectTypeAsVR; until
    /// one of them runs it holds the enum's default value.
    /// </summary>
    private ProjectType _createFormProjectType;


    public event Action onProjectsInserted;

    /// <summary>
    /// PlayerPrefs key holding the filter as "ar", "vr" or "both"; an absent or empty value is read
    /// as both.
    /// </summary>
    private const string FILTER_PLAYERPREFS_STRING = "ProjectExplorer_Filter";

    protected override void Update()
    {
        // The base update runs first. The scrollbar count includes rows hidden by the filter,
        // since childCount also counts inactive children.
        base.Update();

        //Disable the scrollbar if we actually don't need it

        scrollBar.gameObject.SetActive(container.childCount > 5); //5 is the normal amount of projects that can be displayed without it expanding
    }

    /// <summary>
    /// Opens the project explorer and optionally clears the current project list
    /// </summary>
    /// <param name="clear">should clear?</param>
    public void OpenProjectExplorer(bool clear, bool allowExit)
    {
        // One toggle is switched on from the saved value, with empty or absent meaning both; any
        // other unrecognised value leaves all three off.
        string filter = PlayerPrefs.GetString(FILTER_PLAYERPREFS_STRING);
        showArProjectsToggle.isOn = filter == "ar";
        showVrProjectsToggle.isOn = filter == "vr";
        showBothProjectsToggle.isOn = filter == "both" || string.IsNullOrEmpty(filter);

        //Hide exit button if we don't have a project open
        exitButton.gameObject.SetActive(allowExit);

        //Hide login background
        PopupManager.instance.Hide(this);
        PopupManager.instance.Hide(LoginWindow.instance);
        PopupManager.instance.ShowPopup(this);

        //Clear our project view if we need to
        if (clear)
        {
            // Without clearing, the fetched projects are appended after the rows already in the
            // container.
            Clear();
        }

        //Request our projects from the server
        OMap.Get<ProjectWebController>().GetProjectList(OMap.Get<CommunicationManager>().userName, (www) =>
            {
                // A null or empty error means success, and the response body in data is parsed as
                // a BasicProjectDataList.
                if (string.IsNullOrEmpty(www.error))
                {
                    BasicProjectDataList projList = JsonConvert.DeserializeObject<BasicProjectDataList>(www.data);

                    // With no items nothing is inserted and onProjectsInserted is not raised, so
                    // any rows kept from before stay as they are.
                    if (projList.items == null)
                    {
                        Debug.Log("no projects");
                        return;
                    }

                    InsertProjectList(projList);
                }
                else
                {
                    // On failure, a localised alert shows the load-error text followed by the raw
                    // error string.
                    OMap.Get<PopupManager>().ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(Localisation.ERROR), OMap.Get<LocalisationDatabase>().Get(Localisation.PROJECT_LOAD_ERROR) + www.error, OMap.Get<LocalisationDatabase>().Get(Localisation.OK), null, null, TextAnchor.UpperCenter);
                    Debug.LogError(www.error);
                }
            });
    }

    /// <summary>
    /// Delete all created projects in the UI
    /// </summary>
    private void Clear()
    {
        // Children are copied to a list first so that the transform enumeration is not walked
        // while objects are being destroyed. Destroy takes effect at the end of the frame, so
        // childCount still counts them until then.
        List<GameObject> projects = new List<GameObject>();

        foreach (Transform project in container)
        {
            projects.Add(project.gameObject);
        }

        foreach (var project in projects)
        {
            Destroy(project);
        }
    }

    public void OnFilterToggleChange()
    {
        // Each checked toggle overwrites the saved value in turn, so if several are on the last
        // one wins and both takes precedence. If none is on, the previous value is kept.
        if (showArProjectsToggle.isOn)
        {
            PlayerPrefs.SetString(FILTER_PLAYERPREFS_STRING, "ar");
        }

        if (showVrProjectsToggle.isOn)
        {
            PlayerPrefs.SetString(FILTER_PLAYERPREFS_STRING, "vr");
        }

        if (showBothProjectsToggle.isOn)
        {
            PlayerPrefs.SetString(FILTER_PLAYERPREFS_STRING, "both");
        }

        _FilterItems();
    }

    /// <summary>
    /// AR rows are shown when the AR or both toggle is on, and VR rows when the VR or both toggle
    /// is on. Rows of any other project type are left as they are. Every child of container must
    /// carry a BasicProjectDataHolder.
    /// </summary>
    private void _FilterItems()
    {
        foreach (Transform project in container)
        {
            var box = project.GetComponent<BasicProjectDataHolder>();
            if (box.data.projectType == ProjectType.AugmentedReality)
            {
                box.gameObject.SetActive(showArProjectsToggle.isOn || showBothProjectsToggle.isOn);
            }

            if (box.data.projectType == ProjectType.VirtualReality)
            {
                box.gameObject.SetActive(showVrProjectsToggle.isOn || showBothProjectsToggle.isOn);
            }
        }
    }

    /// <summary>
    /// Create a new project
    /// </summary>
    public void OpenCreateProjectWindow()
    {
        OMap.Get<PopupManager>().ShowPopup(createProjectWindow);
    }

    /// <summary>
    /// Inserts a BasicProjectDataList to our projectList
    /// </summary>
    public void InsertProjectList(BasicProjectDataList projList)
    {
       // Returns as soon as the coroutine starts; the rows appear over the following frames.
       StartCoroutine(_InsertProjectList(projList));
    }

    IEnumerator _InsertProjectList(BasicProjectDataList projList)
    {
        // With projectsPerFrame at 3 and 7 projects, the loop yields after the 3rd and the 6th
        // rows, so rows arrive over three frames as 3, 3 and 1.
        int counter = projectsPerFrame;
        // The sort reorders projList.items in place, so the caller's list is reordered too.
        projList.items.Sort(new BasicProjectDataSorter());

        foreach (BasicProjectData projData in projList.items)
        {
            var dataHolder = CreateProjectUI();
            // The holder's data is initialised from the server record and the text fields are
            // filled from it; any type other than VirtualReality is labelled AR.
            dataHolder.data.Initialize(projData);
            dataHolder.typeText.text = projData.projectType == ProjectType.VirtualReality ? "VR" : "AR";
            dataHolder.nameText.text = projData.name;
            dataHolder.descriptionText.text = projData.description;
            dataHolder.categoryText.text = projData.category;
            dataHolder.keywordsText.text = projData.keywords;
            dataHolder.tokenText.text = projData.token;
            dataHolder.viewsText.text = projData.views.ToString();

            counter--;

            if (counter <= 0)
            {
                counter = projectsPerFrame;
                yield return null;
            }
        }

        // The filter is applied only once every row exists, so rows inserted in earlier frames are
        // visible regardless of the filter until this point.
        _FilterItems();

        // Resets the scrollbar to value 1 once all rows are in place.
        scrollBar.value = 1f;

        //Tell everything we've inserted our projects
        if (onProjectsInserted != null)
        {
            onProjectsInserted();
        }
    }

    /// <summary>
    /// Shows the explorer again with a download-error alert on top.
    /// </summary>
    private void _OnOpenProjectFail()
    {
        PopupManager.instance.ShowPopup(this);
        PopupManager.instance.ShowAlertDialog(
            OMap.Get<LocalisationDatabase>().Get(Localisation.ERRROR_OPENING_PROJECT),
            OMap.Get<LocalisationDatabase>().Get(Localisation.DOWNLOAD_ERROR),
            OMap.Get<LocalisationDatabase>().Get(Localisation.OK), null, null, TextAnchor.UpperCenter);
    }

    /// <summary>
    /// Create UI for a project
    /// </summary>
    public BasicProjectDataHolder CreateProjectUI()
    {
        // The prefab is parented with worldPositionStays false so that it takes its layout from
        // the container. It must carry a BasicProjectDataHolder, whose owner is set to this
        // explorer.
        GameObject go = (GameObject)Instantiate(projectPrefab);
        go.transform.SetParent(container.transform, false);

        var dataHolder = go.GetComponent<BasicProjectDataHolder>();
        dataHolder.owner = this;
        return dataHolder;
    }

    /// <summary>
    /// Opens a project, displaying it's contents 
    /// </summary>
    /// <param name="projData">The ProjectData containing all info for the project</param>
    public void OpenProject(BasicProjectData projData, bool firstTimeProjectIsOpened = false)
    {
        // Any loaded project is unloaded and the loading popup is shown before the download
        // starts. The how-do-I UI is toggled and the explorer hidden right away, without waiting
        // for the download callback.
        ProjectManager projectManager = OMap.Get<ProjectManager>();

        projectManager.UnloadProject();
        LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(Localisation.PROJECT_DOWNLOADING);
        PopupManager.instance.ShowPopup(LoadingPopup.instance);
        Debug.Log("OpenProject " + projData.name + " with ID: " + projData.id);
        _currentProjectData = projData;

        LogicModule.inst.Load();

        // When the download finishes, the callback hides the loading popup and switches the main
        // manager to the scene editor state. It copies the developer token from the loaded project
        // details into projData before the project settings are initialised from it, then puts the
        // project name in the title text.
        projectManager.DownloadAndLoadProject(projData.id, firstTimeProjectIsOpened,
            () =>
            {
                OMap.Get<PopupManager>().Hide(LoadingPopup.instance);
                OMap.Get<MainManager>().SwitchState(OMap.Get<MainManager>().sceneEditorModule);
                projData.token = projectManager.projectDetails.DeveloperToken;
                OMap.Get<SettingsWindow>().projectSettings.Initialize(projData);
                MainManager.instance.projectText.text = projData.name;
            }
        );

        OMap.Get<HowDoIUI>().ToggleUI(true);

        OMap.Get<PopupManager>().Hide(this);
    }

    /// <summary>
    /// Opens our Edit project panel and fills data according to project
    /// </summary>
    /// <param name="projData">ProjectData we wanna change</param>
    public void EditProject(BasicProjectData projData)
    {
        Debug.Log("EditProject" + projData.name + " with ID: " + projData.id);
        _currentProjectData = projData;

        _projectName.text = projData.name;
        _projectDescription.text = projData.description;
        _projectGuid.text = projData.id;

        // The explorer deactivates its own game object while the edit panel is open;
        // CancelEditProject reverses both steps.
        editProjectPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the project's type to augmented reality. Used to subscribe the create button of our create AR project button.
    /// </summary>
    public void SetProjectTypeAsAR()
    {
        _createFormProjectType = ProjectType.AugmentedReality;
    }

    /// <summary>
    /// Sets the project's type to virtual reality. Used to subscribe the create button of our create VR project button.
    /// </summary>
    public void SetProjectTypeAsVR()
    {
        _createFormProjectType = ProjectType.VirtualReality;
    }

    /// <summary>
    /// Closes our editing project panel
    /// </summary>
    public void CancelEditProject()
    {
        Debug.Log("CancelEditProject");

        gameObject.SetActive(true);
        editProjectPanel.SetActive(false);
    }

    /// <summary>
    /// Deletes a project 
    /// </summary>
    public void DeleteProject(BasicProjectData projectData)
    {
        // Cancel has no callback. ConfirmDeleteProject is passed as the callback paired with
        // Confirm and casts its object argument back to BasicProjectData, so projectData is handed
        // over as the dialog parameter.
        PopupManager.instance.ShowBinaryChooseDialog(OMap.Get<LocalisationDatabase>().Get(Localisation.PROJECT_DELETE), OMap.Get<LocalisationDatabase>().Get(Localisation.PROJECT_DELETE_CONFIRM), OMap.Get<LocalisationDatabase>().Get(Localisation.CONFIRM), OMap.Get<LocalisationDatabase>().Get(Localisation.CANCEL), ConfirmDeleteProject, null, projectData);
    }

    public void ConfirmDeleteProject(object parameter)
    {
        BasicProjectData project = (BasicProjectData)parameter;

        LoadingPopup.instance.Label.text = OMap.Get<LocalisationDatabase>().Get(Localisation.PROJECT_DELETING);
        PopupManager.instance.ShowPopup(LoadingPopup.instance);

        // After the server deletes the project, the loaded project is unloaded only if its ID
        // matches the deleted one. The explorer is then reopened with a cleared list and the exit
        // button hidden.
        OMap.Get<ProjectWebController>().DeleteProject(project.id, () =>
        {
            PopupManager.instance.Hide(LoadingPopup.instance);
            if (OMap.Get<ProjectManager>().projectID == project.id)
            {
                OMap.Get<ProjectManager>().UnloadProject();
            }
            OpenProjectExplorer(true, false);
        });
    }

    /// <summary>
    /// stupid simple loggof method
    /// </summary>
    public void Logoff()
    {
        // Unloads the project and swaps this explorer for the login window.
        OMap.Get<ProjectManager>().UnloadProject();
        gameObject.SetActive(false);
        PopupManager.instance.ShowPopup(LoginWindow.instance);
    }

    public void ChangeProject()
    {
        // Rebuilds the list from the server with the exit button shown.
        OpenProjectExplorer(true, true);
    }

    public override void Close()
    {
        // Closing is refused while the loaded project's guid is empty, so with no project open the
        // explorer stays up until one is opened.
        if (OMap.Get<ProjectManager>().fullProjectData.guid == Guid.Empty) return;

        owner.Hide(this);
    }
}
