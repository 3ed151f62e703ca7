/*
 * Scene editor state. Initialize registers this instance through OMap and then initializes its six
 * sub-managers in a fixed order. The enter and exit hooks show or hide the editor GUI, the 2D and
 * 3D stage layers and the tooltip camera. Unload clears the scene selector, the target quad and
 * the loaded scene.
 */
using UnityEngine;

public class SceneEditorModule : StateModule
{
	/// <summary>
	/// Reads and writes go through OMap, so this returns whatever instance was last registered
	/// there.
	/// </summary>
	public static SceneEditorModule instance
	{
		get { return OMap.Get<SceneEditorModule>(); }
		set { OMap.Set<SceneEditorModule>(value); }
	}

	public override void Initialize ()
	{
		instance = this;

		stageManager.Initialize ();
		inputManager.Initialize ();
		gizmoManager.Initialize ();
		guiManager.Initialize ();
		dataManager.Initialize ();
		sceneViewManager.Initialize ();
	}

	public override void OnStateModuleEnter ()
	{
		guiManager.ShowGUI ();
		if (stageManager.show2D) {
			stageManager.SetVisibility2D (true);
		}
		stageManager.SetVisibility3D (true);
		MainManager.instance.topSearchBar.searchMode = SearchBar.SearchMode.sceneEditor;

		TooltipManager.instance.cam = stageManager.cameraControlerManager.cam;

        // The final 2D visibility follows the toggle, so it overrides the show2D step above.
        stageManager.SetVisibility2D(stageManager.show2DToggle.isOn);
    }

	public override void OnStateModuleExit ()
	{
		guiManager.HideGUI ();
		stageManager.SetVisibility2D (false);
		stageManager.SetVisibility3D (false);

		TooltipManager.instance.cam = null;
	}
	public override void Unload ()
	{
		stageManager.sceneSelector.Clear ();
		stageManager.targetQuad.Unload ();
		stageManager.UnloadScene ();
	}

    public StageManager stageManager;
    public InputManager inputManager;
    public GizmoManager gizmoManager;
    public SceneEditorGUIManager guiManager;
    public DataManager dataManager;
    public GUI_SceneView sceneViewManager;

    public Camera mainCamera;
    public GameObject backLayer;
}
