using UnityEngine;

/// <summary>
/// The widget tools: a tool is pressed and dragged onto the stage, where its widget is added
/// </summary>
public class GUI_Toolset : MonoBehaviour
{
	[Tooltip("The widget each tool adds, in the order of the tool buttons")]
	public WidgetBase[] toolWidgets = new WidgetBase[0];
	/// <summary>
	/// Parallel to toolWidgets by index, so toolWidgets must be at least as long.
	/// </summary>
	public GameObject[] toolButtons = new GameObject[0];

	private WidgetBase _draggedWidget;

	/// <summary>
	/// Shows only the tools whose widget can be placed in this kind of project
	/// </summary>
	public void SetProjectTypeMode(ZenneTra.Serialization.ProjectType projectType)
	{
		// Every project type other than VirtualReality is treated as AR.
		SupportedProjectTypes supported = projectType == ZenneTra.Serialization.ProjectType.VirtualReality ? SupportedProjectTypes.VR : SupportedProjectTypes.AR;

		for(int i = 0; i < toolButtons.Length; i++)
		{
			// Flag test: a tool shows when its widget shares the chosen flag.
			toolButtons[i].SetActive((toolWidgets[i].supportedProjetTypes & supported) != 0);
		}
	}

	public void StartDraggingTool(int toolIndex)
	{
		_draggedWidget = toolWidgets[toolIndex];
		StageManager.instance.isDraggingToolsetItem = true;
	}

	void Update()
	{
		if(_draggedWidget == null || !Input.GetMouseButtonUp(0))
		{
			return;
		}

		// A release anywhere ends the drag. Outside the stage, nothing is added.
		if(StageManager.instance.isMouseInsideStage)
		{
			StageManager.instance.AddWidget(_draggedWidget);
		}

		_draggedWidget = null;
		StageManager.instance.isDraggingToolsetItem = false;
	}
}
