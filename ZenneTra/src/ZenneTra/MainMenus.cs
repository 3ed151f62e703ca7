/*
 * Drives the editor's top menu bar: it keeps the save, publish, unpublish and edit-menu buttons in
 * step with project and module events, and sends copy, paste and delete clicks to whichever
 * editing module is active. Awake subscribes to save, load and module-change events on the
 * ProjectManager and MainManager found through OMap. A save moves the buttons from disabled with a
 * "Saving..." label back to enabled, or leaves save disabled behind an error dialog until it is
 * dismissed. The remaining public methods open popups, external help pages or export windows.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Library;
using ZenneTra.Serialization;
using ZenneTra.ImageTargetLibrary;
using Creator.Localisation;

namespace ZenneTra
{
    [RequireComponent(typeof (RectTransform))]
    public class MainMenus : MonoBehaviour
    {
        /// <summary>
        /// Object shown or hidden by ToggleImageTargetButton.
        /// </summary>
        [SerializeField]
        private GameObject _imageTargetButton;

	    [Header("Buttons")]
	    public Button 	publishButton;
	    public Button 	unpublishButton;
	    public Button 	saveButton;
        public Button   editMenuButton;

        [Header("Export")]
        [SerializeField]
        private GameObject  _exportMenu;

        #region Links
        /// <summary>
        /// Public static and non-readonly, so any code can change which page OpenDocumentation
        /// opens.
        /// </summary>
        public static string DOCUMENTATION_LINK= "http://docs.example/creator/Creator%20User-Guide.pdf";
        public static string TEMPLATES_HELP_LINK = "http://docs.example/creator/Templates%20User-Guide.pdf";
        #endregion
	
	    void Awake () {
            // These handlers stay attached for the lifetime of the event sources, because nothing
            // in this class unsubscribes them.
            OMap.Get<ProjectManager>().onProjectSaveStarted += _OnSave;
            OMap.Get<ProjectManager>().onProjectSaveCompletedSuccesfuly += _OnSaveDone;
            OMap.Get<ProjectManager>().onProjectCompletedError += _OnSaveError;

            OMap.Get<MainManager>().onStateModuleChange += _OnModuleChange;

            OMap.Get<ProjectManager>().onProjectLoaded += OnProjectLoaded;
	    }

        /// <summary>
        /// Disables all three buttons while a save is running. Every label update in this class
        /// writes to the first Text found under the button, inactive ones included, so each button
        /// needs at least one Text descendant or the [0] index throws.
        /// </summary>
        private void _OnSave()
        {
		    unpublishButton.interactable = false;
		    publishButton.interactable = false;
		    saveButton.interactable = false;

		    saveButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(256, "Saving...");
        }

        /// <summary>
        /// Publish and unpublish become usable again only if the project is not Locked. When
        /// projectDetails is null there is nothing to check, so both are simply enabled.
        /// </summary>
        private void _OnSaveDone()
        {
            if(OMap.Get<ProjectManager>().projectDetails != null)
            {
		        unpublishButton.interactable = !OMap.Get<ProjectManager>().projectDetails.Locked;
		        publishButton.interactable = !OMap.Get<ProjectManager>().projectDetails.Locked;
            }
            else
            {
		        unpublishButton.interactable = true;
		        publishButton.interactable = true;
            }

		    saveButton.interactable = true;

		    saveButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(5, "Save");
        }

        /// <summary>
        /// Save stays disabled and shows "Error" until the alert is dismissed, when
        /// _ResetSaveButtons runs. Publish and unpublish keep the disabled state that _OnSave gave
        /// them.
        /// </summary>
        private void _OnSaveError(string error)
        {
		    saveButton.interactable = false;
		    saveButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(150, "Error");

            PopupManager.instance.ShowAlertDialog(OMap.Get<LocalisationDatabase>().Get(185, "Save Error"), OMap.Get<LocalisationDatabase>().Get(186, "An error has occured while saving the project:\n") + error, OMap.Get<LocalisationDatabase>().Get(63, "Ok"), _ResetSaveButtons, null, TextAnchor.UpperCenter);
        }

        private void _OnModuleChange(StateModule oldModule, StateModule newModule)
        {
            // The edit menu is hidden only while the library module is active. It reappears on any
            // other module.
            editMenuButton.gameObject.SetActive(newModule != OMap.Get<MainManager>().libraryModule);
        }

	    private void _ResetSaveButtons(object payload) {
		    saveButton.interactable = true;
		    saveButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(5, "Save");
	    }

        public void OnProjectLoaded()
        {
            RefreshPublishButton();

            // The export menu is shown only for VirtualReality projects and hidden for every other
            // project type.
            _exportMenu.SetActive(OMap.Get<ProjectManager>().fullProjectData.ProjectType == ProjectType.VirtualReality);
        }

        /// <summary>
        /// Unpublished shows only publish, Published shows only unpublish, and RepublishRequired
        /// shows both, with publish relabelled "Republish". The Unpublished and RepublishRequired
        /// cases read projectDetails.Locked, so projectDetails must be set before either runs. Any
        /// other status leaves the buttons as they are.
        /// </summary>
        public void RefreshPublishButton()
        {
            switch (OMap.Get<ProjectManager>().projectPublishStatus)
		    {
                case ProjectManager.ProjectPublishedStatus.Unpublished:
                    unpublishButton.gameObject.SetActive(false);
                    publishButton.gameObject.SetActive(true);
			        publishButton.interactable = !OMap.Get<ProjectManager>().projectDetails.Locked;
			
				    publishButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(103, "Publish");
                    break;
                case ProjectManager.ProjectPublishedStatus.Published:
                    unpublishButton.gameObject.SetActive(true);
				    publishButton.gameObject.SetActive(false);

				    // Publish is hidden in this state, but its label is still reset so it reads
				    // "Publish" rather than "Republish" if it is shown again later.
				    publishButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(103, "Publish");
                    break;
                case ProjectManager.ProjectPublishedStatus.RepublishRequired:
                    unpublishButton.gameObject.SetActive(true);
				    publishButton.gameObject.SetActive(true);
			        publishButton.interactable = !OMap.Get<ProjectManager>().projectDetails.Locked;
				    
				    publishButton.GetComponentsInChildren<Text>(true) [0].text = OMap.Get<LocalisationDatabase>().Get(6, "Republish");
                    break;
                default:
                    break;
            }
        }

	    /// <summary>
	    /// Each module is checked in turn, and only the action matching the current state runs. In
	    /// the scene editor a copy with no selected widget does nothing.
	    /// </summary>
	    public void OnCopyButtonClicked() {
		    if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().sceneEditorModule) {
			    StageManager stageManager = OMap.Get<StageManager>();
			    if (stageManager.selectedWidget != null) {
				    stageManager.CopyWidget(stageManager.selectedWidget);
			    }
		    }

		    if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().logicModule) {
			    OMap.Get<Toolbox>().CopyFlowSelection();
		    }

            if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().libraryModule) {
            }
	    }
	
	    public void OnPasteButtonClicked() {
		    if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().sceneEditorModule) {
			    StageManager stageManager = OMap.Get<StageManager>();
			    stageManager.PasteWidget(stageManager.clipboardWidget);
		    }
		
		    if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().logicModule) {
			    OMap.Get<Toolbox>().PasteFlow();
		    }

            if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().libraryModule) {
                // Moves the folder held in the library's move clipboard into the folder the
                // explorer currently shows.
                string folderID = OMap.Get<LibraryManager>().moveFolderClipboard.id;
                string newParent = OMap.Get<LibraryManager>().fileExplorer.currentFolder.id;

                OMap.Get<DirectoryWebController>().MoveDirectory(folderID, newParent, (WWW www) => {
                    OMap.Get<DirectoryWebController>().MoveDirectory(folderID, newParent, (WWW requestData) =>
                    {
                        Debug.Log("Folder moved " + requestData.error);
                        // After the move request returns, the request's error text is logged, and
                        // the library is downloaded again for the current project ID.
                        OMap.Get<LibraryManager>().DownloadLibrary(OMap.Get<ProjectManager>().projectID);
                    });
                });
            }
	    }
	
	    public void OnDeleteButtonClicked() {
		    // A widget is removed only when no input field has focus, a widget is selected and
		    // that widget allows deletion.
		    if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().sceneEditorModule && !Utilities.AnyInputFocused() && StageManager.instance.selectedWidget != null && StageManager.instance.selectedWidget.canBeDeleted) {
			    StageManager.instance.RemoveWidget(StageManager.instance.selectedWidget, true);
		    }

		    // In the logic module, selected nodes are deleted without checking input focus.
		    if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().logicModule) {
			    OMap.Get<LogicCamera>().DeleteSelectedNodes();
		    }

            // In the library, the delete is handed to LibraryManager only when no input field has
            // focus.
            if (OMap.Get<MainManager>().currentActiveState() == OMap.Get<MainManager>().libraryModule && !Utilities.AnyInputFocused()) {
                OMap.Get<LibraryManager>().DeleteButtonCallback();
            }
	    }

	    public void OpenChangePasswordWindow() {
            OMap.Get<PopupManager>().ShowPopup(OMap.Get<ChangePasswordWindow>());
	    }

        public void OnLogoutClick() {
            OMap.Get<CommunicationManager>().Logoff();
        }

        public void OpenImageTarget()
        {
            OMap.Get<PopupManager>().ShowPopup(OMap.Get<ImageTargetLibrary.ImageTargetLibrary>());
        }

        public void ToggleImageTargetButton(bool show)
        {
            _imageTargetButton.SetActive(show);
        }

        public void OpenAbout()
        {
            OMap.Get<PopupManager>().ShowPopup(OMap.Get<AboutWindow>());
        }

        public void OpenDocumentation()
        {
            Application.OpenURL(DOCUMENTATION_LINK);
        }
        
        public void OpenTemplatesHelp()
        {
            Application.OpenURL(TEMPLATES_HELP_LINK);
        }

        public void OpenCopyProjectWindow()
        {
            OMap.Get<PopupManager>().ShowPopup(OMap.Get<CopyProjectWindow>());
        }

        /// <summary>
        /// Creates a fresh export popup and sets its headset type. OpenOculusExport does the same
        /// with the other headset type.
        /// </summary>
        public void OpenHTCExport()
        {
            ExportProjectWindow window = OMap.Get<PopupManager>().CreatePopup<ExportProjectWindow>();
            window.SetTargetHeadset(ProjectExporter.HeadsetType.HTCVive);
        }

        public void OpenOculusExport()
        {
            ExportProjectWindow window = OMap.Get<PopupManager>().CreatePopup<ExportProjectWindow>();
            window.SetTargetHeadset(ProjectExporter.HeadsetType.OculusRift);
        }
    }
}
