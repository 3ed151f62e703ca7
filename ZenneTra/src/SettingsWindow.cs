/*
 * A tabbed popup holding the scene, project and editor settings panels. It registers three tabs.
 * Initialize records this window as the static instance and sets up the editor and scene panels.
 * Each Open method shows the popup and then selects its tab. Show and Hide also switch a separate
 * settings canvas on and off.
 */
using UnityEngine;
using UnityEngine.UI;

using ZenneTra;
using ZenneTra.GUI;
using ZenneTra.Serialization;

/// <summary>
/// Handle show and hiding of the settings popup
/// </summary>
public class SettingsWindow : TabsWindow
{
    // static discrition
    //////////////////////////////////////////

    public static SettingsWindow instance { get; set; }

    // fields
    //////////////////////////////////////////

    [Header("Settings window")]
    public SceneSettings sceneSettings;
    public ProjectSettings projectSettings;
    public EditorSettings editorSettings;

    public RectTransform settingsCanvas;

    public Toggle preloadAssetsToggle;

    public Button ImageTargetButton;

    public Text NodeLibraryVersionText;

    public GameObject sceneSettingsCategory;

    public bool preloadSceneAssets = false;

    //////////////////////////////////////
    // PopupWindow
    //////////////////////////////////////

    protected override void _RegisterTabs()
    {
        // The tab names here are the strings the Open methods pass to SelectTab, so renaming one
        // means renaming the other.
        RegisterTab("Scene", sceneSettings.GetComponent<RectTransform>(), 0);
        RegisterTab("Project", projectSettings.GetComponent<RectTransform>(), 3);
        RegisterTab("Editor", editorSettings.GetComponent<RectTransform>(), 19);
    }

    public override void Initialize(PopupManager owner, bool ownsFocus = true)
    {
        base.Initialize(owner, ownsFocus);
        // instance is assigned only here, so it stays null until the popup manager initialises
        // this window.
        instance = this;

        // Reloads the editor settings from their stored values each time Initialize runs.
        editorSettings.LoadEditorSettings(editorSettings.GetEditorSettings());
        sceneSettings.Initialize();
    }

    // settings methods
    //////////////////////////////////////

    public void OpenSceneSettings()
    {
        // The popup is shown before the tab is selected.
        OMap.Get<PopupManager>().ShowPopup(this);
        SelectTab("Scene", true);
    }

    public void OpenProjectSettings()
    {
        OMap.Get<PopupManager>().ShowPopup(this);
        SelectTab("Project", true);
    }

    public void OpenEditorSettings()
    {
        OMap.Get<PopupManager>().ShowPopup(this);
        SelectTab("Editor", true); 
    }

    /// <summary>
    /// Augmented reality shows the scene settings category and virtual reality hides it. Any other
    /// ProjectType value leaves it unchanged.
    /// </summary>
    public void SetModeAccordingToProjectType(ProjectType projectType)
    {
        switch (projectType)
        {
            case ProjectType.AugmentedReality:
                sceneSettingsCategory.SetActive(true);
                break;
            case ProjectType.VirtualReality:
                sceneSettingsCategory.SetActive(false);
                break;
        }
    }

    public void SetDefaultSceneValues()
    {
    }

    public void OpenRestoreProjectWindow()
    {
        var restoreWindow = OMap.Get<PopupManager>().CreatePopup<RestoreProjectWindow>(true);
    }

    public void SelectSceneSettingsTab()
    {

    }

    //////////////////////////////////////
    // GUI_Element
    //////////////////////////////////////

    public override void Show()
    {
        base.Show();
        settingsCanvas.gameObject.SetActive(true);

        // The node library version is read again each time the window is shown.
        NodeLibraryVersionText.text = LogicModule.inst.nodeLibrary.version;
    }

    public override void Hide()
    {
        base.Hide();
        settingsCanvas.gameObject.SetActive(false);
    }

    public void OnPreloadAssetsChange()
    {
        // preloadSceneAssets follows the toggle only when this handler fires, and stays false
        // until then.
        preloadSceneAssets = preloadAssetsToggle.isOn;
    }
}
