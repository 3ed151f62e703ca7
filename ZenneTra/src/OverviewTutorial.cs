using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/**
 * Overview tutorial explains the basic interface to the new users, and explains about project
 * managing workfolw and usage of the scene editor.
 * First example of a tutorial object, and how to control it.
 */
public class OverviewTutorial : TutorialBase
{
	/* TUTORIAL OBJECTS (To make the connection between the UI and the tutorial) */

	/** Reference to the scene toggle. */
	public Toggle sceneToggle;

	/** Reference to the logic toggle */
	public Toggle logicToggle;

	/** Reference to the library toggle */
	public Toggle libraryToggle;

	/** Reference to the project explorer - in order to acknowledge when a project is selected */
	public ProjectExplorer projectExplorer;

	/** Reference to the "Create new project" button - in order to disable it. */
	public Button createProjectButton;

	/** Reference to the parent transform of the 3D widget buttons */
	public RectTransform sceneView3DwidgetsButtonsParent;

	/** Reference to the parent transform of the 2D widget buttons */
	public RectTransform sceneView2DwidgetsButtonsParent;

	/** Reference to the custom user UI transform (the stage front panel transform) */
	public RectTransform customUserUI;

	/** Reference to the items on the scene view to be highlighted */
	public RectTransform itemsOnSceneUI;

	/* Waiting process flags */
	private bool _waitForProjectsInserted;
	private bool _waitForProjectToBeSelected;
	private bool _waitForProjectToBeLoaded;
	private bool _waitForNewWidget;

	/**
	 * The starting function of the tutorial, which explains about the project
	 * explorer, and scene editor.
	 */
	public override IEnumerator TutorialFunction ()
	{
		// Project explorer overview
		projectExplorer.OpenProjectExplorer (true, false);

		// The flag is set before subscribing, so a callback raised at any point can clear it.
		_waitForProjectsInserted = true;
		projectExplorer.onProjectsInserted += _OnProjectsInserted;
		// The wait polls once per frame, so childCount below is read only after the explorer has
		// inserted its projects.
		while (_waitForProjectsInserted)
			yield return new WaitForEndOfFrame ();
		projectExplorer.onProjectsInserted -= _OnProjectsInserted;

		// Check if a project exists
		if (projectExplorer.container.childCount > 0) {
			int count = projectExplorer.container.childCount;
			// Highlight all available projects
			for (int i = 0; i < count;i++) {
				RectTransform projectTransform = projectExplorer.container.GetChild (i).GetComponent<RectTransform> ();
				TutorialManager.instance.CreateHighlighter ("openProject_"+i, projectTransform, 3); //Flash 3 times

				//Attach a project selection listener to the "Open" button
				projectTransform.FindChild("OpenButton").gameObject.AddComponent<TutorialButton>().Initialize (_OnProjectsSelected);
			}
			TutorialManager.instance.AddTooltip("main1", 
				"Select an Entiti project to open by clicking on its 'Open' button",
				AnchorType.none, 
				new Vector2(0,200), 
				new Vector2(.5f, 0), false);
		} else {
			// Tooltip flow
			TutorialManager.instance.AddTooltip("main1", 
			    "First you must create a new ENTiTi project. Click on 'Create new project', fill\nin your project's name finish by clicking on the 'Create' button", 
			    AnchorType.none, 
			    new Vector2(0,200), 
			    new Vector2(.5f, 0), false);

			//Highlight the create project button
			TutorialManager.instance.CreateHighlighter ("createProject", 
				createProjectButton.GetComponent<RectTransform> (), 3);
		}
		_waitForProjectToBeSelected = true;
		_waitForProjectToBeLoaded = true;
		OMap.Get<ProjectManager>().onProjectLoaded += _OnProjectLoaded;
		// The wait ends on either a project being selected or one being loaded. A newly created
		// project has no highlighted Open button, so in that branch the load event ends the wait.
		while (_waitForProjectToBeSelected && _waitForProjectToBeLoaded) {
			yield return new WaitForEndOfFrame ();
		}

		// Turn off the tooltip
		TutorialManager.instance.RemoveTooltip ("main1");

		// Wait for project to be loaded (it takes about 1 second after opening it)
		while (_waitForProjectToBeLoaded)
			yield return new WaitForEndOfFrame ();
		OMap.Get<ProjectManager>().onProjectLoaded -= _OnProjectLoaded;

		// Scene editor overview
		yield return StartCoroutine (SceneEditorOverview ());

		// End game. Clear all overviews.
		TutorialManager.instance.StopTutorial ();
	}

	/** We know that the projects were loaded when the method is called */
	private void _OnProjectsInserted()
	{
		_waitForProjectsInserted = false;
	}

	/** We know that a project was selected when this method is executed */
	private void _OnProjectsSelected()
	{
		_waitForProjectToBeSelected = false;
	}

	/** Called when a project has been loaded */
	private void _OnProjectLoaded()
	{
		_waitForProjectToBeLoaded = false;
	}

	private void _OnWidgetAdded(WidgetBase param)
	{
		_waitForNewWidget = false;
	}

	/* --------- SCENE EDITOR OVERVIEW --------- */

	/** Explains about the scene editor, and how the scene stage is managed. */
	IEnumerator SceneEditorOverview()
	{
		//Get the main stage X position to be able to modify its width
		float stageMiddleX = customUserUI.anchoredPosition.x;

		// Disable logic and library tabs
		TutorialManager.instance.ChangeSelectableState (logicToggle, false);
		TutorialManager.instance.ChangeSelectableState (libraryToggle, false);

		//Highlight on the middle of the stage
		TutorialManager.instance.AddTooltip("main1", 
			"This is the scene editor. Here you can create and manipulate objects that would \nappear in the scene",
		    AnchorType.none, 
		    new Vector2(stageMiddleX,200), 
		    new Vector2(.5f, 0), true);

		// The wait runs as a coroutine on TutorialManager, and this coroutine resumes when it
		// finishes.
		yield return TutorialManager.instance.StartCoroutine (TutorialManager.instance.WaitForNextStage());
		
		//Highlight the entire stage
		TutorialManager.instance.AddTooltip("main1", 
			"This is the scene stage. It contains all your objects that will appear in the viewer.",
		    AnchorType.none, 
		    new Vector2(stageMiddleX,200), 
		    new Vector2(.5f, 0), true);
		TutorialManager.instance.CreateHighlighter ("stage", customUserUI, 4);

		yield return TutorialManager.instance.StartCoroutine (TutorialManager.instance.WaitForNextStage());

		// Create an object to make it appear in the stage
		// Explanation
		TutorialManager.instance.AddTooltip("main1", 
			"The left toolbar contains different objects that you can throw into your scene. \nFor example, drag the 'Image 3D' icon onto the scene stage to make it appear in the scene.",
		    AnchorType.left, 
		    new Vector2(150,0), 
		    new Vector2(0f, 0), false);
		TutorialManager.instance.CreateHighlighter ("2D widgets", sceneView2DwidgetsButtonsParent, 0);
		TutorialManager.instance.CreateHighlighter ("3D widgets", sceneView3DwidgetsButtonsParent, 0);
		_waitForNewWidget = true;
		StageManager.instance.onWidgetAdded += _OnWidgetAdded;
		while (_waitForNewWidget)
			yield return new WaitForEndOfFrame ();
		StageManager.instance.onWidgetAdded -= _OnWidgetAdded;
		TutorialManager.instance.RemoveHighlighter ("2D widgets");
		TutorialManager.instance.RemoveHighlighter ("3D widgets");

		// Now an object is present in the stage
		TutorialManager.instance.AddTooltip("main1", 
			"Your object wil now appear in the viewer. You can view it from different\nangles by holding right click in the scene stage and moving your mouse.\nYou can also zoom in and out by using your mouse scroll",
		    AnchorType.none, 
		    new Vector2(0, 200), 
		    new Vector2(.5f, 0), true);

		yield return TutorialManager.instance.StartCoroutine (TutorialManager.instance.WaitForNextStage());

		// Explain about the widgets manager (go over the widgets, change their name)
		TutorialManager.instance.AddTooltip("main1", 
			"In this section you can see all objects in your scene stage.\nTry adding another object",
		    AnchorType.right, 
		    new Vector2(-300,0), 
		    new Vector2(1, 0), false);
		TutorialManager.instance.CreateHighlighter ("itemsOnScene", itemsOnSceneUI, 3);

		// The first widget wait left the flag false, so it must be set again or this loop exits at
		// once.
		_waitForNewWidget = true;
		StageManager.instance.onWidgetAdded += _OnWidgetAdded;
		while (_waitForNewWidget)
			yield return new WaitForEndOfFrame ();
		StageManager.instance.onWidgetAdded -= _OnWidgetAdded;

		// Make an object selected
		TutorialManager.instance.AddTooltip("main1", 
		    "You can select to edit different objects by clicking on their name",
		    AnchorType.right, 
		    new Vector2(-300,0), 
		    new Vector2(1, 0), true);
		TutorialManager.instance.CreateHighlighter ("itemsOnScene", itemsOnSceneUI, 3);

		yield return TutorialManager.instance.StartCoroutine(TutorialManager.instance.WaitForNextStage());

		// Pan around
		// Explain about the gizmo (here and not on the gizmo voerview, because u gotta select an actual object)
		TutorialManager.instance.AddTooltip("main1", 
			"Clicking directly on an object in the scene stage will also cause it to be selected.\nWhen your object is selected, you can move it around by\ndragging the arrows that appear on it.",
		    AnchorType.right, 
		    new Vector2(-300,0), 
		    new Vector2(1, 0), true);

		// Disable the gizmo mode buttons
		GizmoManager.instance.gizmoType = GizmoType.Translation;
		for (int i = 0; i < GizmoManager.instance.gizmoUI.childCount; ++i)
			TutorialManager.instance.ChangeSelectableState (GizmoManager.instance.gizmoUI.GetChild (i).GetComponent<Button> (), false);

		// wait until u select an object
		while (StageManager.instance.selectedWidget == null || !StageManager.instance.selectedWidget.is3D())
			yield return new WaitForEndOfFrame();
		// Start blinking animation for gizmo on start - but only for 3D
		StartCoroutine (_BlinkGizmos ());

		yield return TutorialManager.instance.StartCoroutine(TutorialManager.instance.WaitForNextStage());

		// Explain about gizmo position translation, rotation, and scaling 
		for (int i = 0; i < GizmoManager.instance.gizmoUI.childCount; ++i) {
			TutorialManager.instance.ChangeSelectableState (GizmoManager.instance.gizmoUI.GetChild (i).GetComponent<Button> (), true);
			TutorialManager.instance.CreateHighlighter ("gizmoUI_" + i, GizmoManager.instance.gizmoUI.GetChild (i).GetComponent<RectTransform>(), 3);
		}
		TutorialManager.instance.AddTooltip("main1", 
			"You are also able to change an object's rotation and scale its size. Click on the buttons above the\ngreen gizmo  arrow to change the edit mode from position editing to rotation/scale editing.\n\nBy dragging the red,blue or green gizmos you will be able to change the rotation and size of your object",
		    AnchorType.left, 
		    new Vector2(150,200), 
		    new Vector2(0f, 0), true);
		
		yield return TutorialManager.instance.StartCoroutine(TutorialManager.instance.WaitForNextStage());
	}

	/** A coroutine which flickers the object's gizmo in a blinking manner. */
	private IEnumerator _BlinkGizmos()
	{
		// fadeIn tweens alpha from 0.5 to 1 and fadeOut from 1 to 0.5, each over 0.5 s. Each wait
		// matches the tween time, so tweens never overlap.
		Hashtable fadeIn = new Hashtable ();
		Hashtable fadeOut = new Hashtable ();
		fadeIn.Add("time", 0.5f);
		fadeIn.Add("from", .5f);
		fadeIn.Add("to", 1);
		// iTween calls this method by name on the onupdatetarget object, so renaming
		// _ChangeGizmosAlpha breaks the blink without a compile error.
		fadeIn.Add("onupdate", "_ChangeGizmosAlpha");
		fadeIn.Add("onupdatetarget", gameObject);
		fadeOut.Add("time", 0.5f);
		fadeOut.Add("from", 1);
		fadeOut.Add("to", .5f);
		fadeOut.Add("onupdate", "_ChangeGizmosAlpha");
		fadeOut.Add("onupdatetarget", gameObject);

		iTween.ValueTo (gameObject, fadeIn);
		// Blink 3 times
		yield return new WaitForSeconds (.5f);
		iTween.ValueTo (gameObject, fadeOut);
		yield return new WaitForSeconds (.5f);
		iTween.ValueTo (gameObject, fadeIn);
		yield return new WaitForSeconds (.5f);
		iTween.ValueTo (gameObject, fadeOut);
		yield return new WaitForSeconds (.5f);
		iTween.ValueTo (gameObject, fadeIn);
		yield return new WaitForSeconds (.5f);
		// Three in/out pairs take about 3 s, and the last tween is a fade-out, so alpha ends at
		// 0.5.
		iTween.ValueTo (gameObject, fadeOut);
	}

	/** A method called upon a value change in the blinking animation, affecting the Gizmo's alpha */
	private void _ChangeGizmosAlpha(float val)
	{
		// Inactive renderers are included. At least three renderers are required, and only the
		// first three change. Reading .material gives each renderer its own material instance.
		Renderer[] gizmos = GizmoManager.instance.gizmoObject.GetComponentsInChildren<Renderer> (true);
		Color newColor1 = gizmos[0].material.color;
		Color newColor2 = gizmos[1].material.color;
		Color newColor3 = gizmos[2].material.color;
		newColor1.a = val;
		newColor2.a = val;
		newColor3.a = val;
		gizmos [0].material.color = newColor1;
		gizmos [1].material.color = newColor2;
		gizmos [2].material.color = newColor3;
	}
}
