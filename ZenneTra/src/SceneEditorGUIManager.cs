/*
 * Keeps a static instance of the scene editor's GUI, which is set only once Initialize has run,
 * and switches all its panels on or off together. On a click, TrySelectingIn2DSpace scans the
 * stage's widgets and skips 3D, inactive and not-under-mouse ones. It picks the top-most remaining
 * widget, hands the widget-to-mouse offset to the gizmo manager, and selects the widget with
 * history.
 */
using UnityEngine;

public class SceneEditorGUIManager : MonoBehaviour
{
	public static SceneEditorGUIManager instance;

	[Tooltip("The stage: the area that shows the scene, parent of the 2D widgets")]
	public GameObject customUserUI;

	[Tooltip("The panel at the left of the stage")]
	public RectTransform leftPanel;

	[Tooltip("The scene editor's panels, shown while the module is active")]
	public GameObject[] guiElements = new GameObject[0];

	public void Initialize()
	{
		instance = this;
	}

	public void ShowGUI()
	{
		foreach(GameObject element in guiElements)
		{
			element.SetActive(true);
		}
	}

	public void HideGUI()
	{
		foreach(GameObject element in guiElements)
		{
			element.SetActive(false);
		}
	}

	/// <summary>
	/// Selects the top-most 2D widget under the mouse, if any
	/// </summary>
	public bool TrySelectingIn2DSpace()
	{
		StageManager stage = StageManager.instance;
		// No 2D pick is made while the stage hides its 2D layer, and false is returned just as
		// when nothing is hit.
		if(!stage.show2D)
		{
			return false;
		}

		WidgetBase[] widgets = stage.stageWidgets;
		WidgetBase picked = null;
		for(int i = 0; i < widgets.Length; i++)
		{
			if(widgets[i].is3D() || !widgets[i].gameObject.activeInHierarchy || !Utilities.CheckIfMouseIsOverRectTransform(widgets[i].GetComponent<RectTransform>()))
			{
				continue;
			}

			// Unity UI draws later siblings over earlier ones, so the highest sibling index is the
			// top-most. With hits at indices 2 and 5, index 5 wins. On equal indices the first
			// widget found stays picked.
			if(picked == null || widgets[i].transform.GetSiblingIndex() > picked.transform.GetSiblingIndex())
			{
				picked = widgets[i];
			}
		}

		if(picked == null)
		{
			return false;
		}

		// The offset is the widget's anchored position minus the mouse's stage position. A widget
		// at (100,50) with the mouse at (90,40) gives (10,10).
		GizmoManager.instance.distanceFrom2DObjectToMouse = picked.GetComponent<RectTransform>().anchoredPosition - (Vector2)stage.mousePositionStageSpace;
		stage.SelectWidgetWithHistory(picked);
		stage.lastClickedObject = picked;

		return true;
	}
}
