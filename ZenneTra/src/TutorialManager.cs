using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/**
 * Tutorial manager is responsible for all in-tutorial actions, such as tooltip creation,
 * Highlighters creation, ui item disabling and screen focusing.
 */
public class TutorialManager : MonoBehaviour {
	/** instance of the Tutorial manager. Getter only. */
	public static TutorialManager instance;

	/** Screen cropper instance- used to focus the tutorial user on particular parts of the UI */
	public ScreenCropper screenCropper;

	/** Tooltip prefab, from which all tooltips are created. */
	[SerializeField]
	private Tooltip tooltipPrefab;

	/** Highlighter prefab, from which all highlighters are created. */
	[SerializeField]
	private Highlighter highighterPrefab;

	/** Prefab of the "Next" tooltip button */
	[SerializeField]
	private Button nextButtonPrefab;

	/** Parent RectTransform of the tutorial UI, containing all tooltips and highlighters. */
	[SerializeField]
	private RectTransform _tutorialUI;

	/** List of running tooltips in the tutorial */
	private Dictionary<string, Tooltip> _tooltips;

	/** List of running highlighters in the tutorial */
	private Dictionary<string, Highlighter> _highlighters;

	/** List of selectable objects in the editor with "interactable" status before disabling*/
	private Dictionary<Selectable, bool> _selectableObjects;

	/** The coroutine reference of the tutorial that is currently running */
	private Coroutine _currentTutorial;
	
	/** Boolean representing whether or not to wait a next stage in the currently running tutorial */
	private bool _waitForNextStage;

	/** Boolean showing if a tutorial is currently running */
	public bool isTutorialRunning {
		// Becomes true in StartTutorial and false only in StopTutorial. A coroutine that finishes
		// on its own does not clear it.
		get { return _currentTutorial != null; }
	}

	public bool isMouseOverTutorialUI {
		get {
			// The array begins with _tutorialUI itself, which the loop skips by starting at 1, so
			// the whole tutorial layer never counts as a hit. Inactive children are not returned.
			RectTransform[] children = _tutorialUI.GetComponentsInChildren<RectTransform> ();
			Vector3 mousePosition = Input.mousePosition;
			Vector2 computedMousePosition = new Vector2(mousePosition.x, mousePosition.y);

			for (int i = 1; i < children.Length; ++i) {
				RectTransform currentChild = children[i];
				// Adding the local rect to the world position gives screen pixels when the canvas
				// maps one unit to one pixel with no scale or rotation. Example: a child at (100,
				// 50) whose rect spans x -20 to 20 covers x 80 to 120, and the edges themselves do
				// not count.
				if (computedMousePosition.x > currentChild.rect.xMin + currentChild.position.x) {
					if (computedMousePosition.y > currentChild.rect.yMin + currentChild.position.y) {
						if (computedMousePosition.x < currentChild.rect.xMax + currentChild.position.x) {
							if (computedMousePosition.y < currentChild.rect.yMax + currentChild.position.y)
								return true;
						}
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Initialization of the static instance and tooltip/highlighter containers.
	/// </summary>
	void Awake()
	{
		_tooltips = new Dictionary<string, Tooltip> ();
		_highlighters = new Dictionary<string, Highlighter> ();
		_selectableObjects = new Dictionary<Selectable, bool> ();
		// The last manager to wake becomes the shared instance.
		instance = this;
	}

	/**
	 * Starts a tutorial.
	 * <param name="tutorial">Tutorial-To-Be-Started. Derived from TutorialBase.</param>
	 */
	public void StartTutorial(TutorialBase tutorial)
	{
		// Only one tutorial runs at a time. The previous one's tooltips, highlighters and
		// selectable states are cleared before the new one starts.
		if (_currentTutorial != null)
			StopTutorial ();
		_currentTutorial = StartCoroutine(tutorial.TutorialFunction ());
		_tutorialUI.gameObject.SetActive (true);
	}

	/**
	 * Stops the tutorial, and clears all tooltips, highlighted objects and disables objects.
	 */
	public void StopTutorial()
	{
		StopCoroutine (_currentTutorial);
		_currentTutorial = null;

		// Destroy all current tooltips and clear the container.
		foreach (KeyValuePair<string, Tooltip> tooltip in _tooltips)
			tooltip.Value.Hide (true);
		_tooltips.Clear ();

		// Destroy all active highlighters and clear the container.
		foreach (KeyValuePair<string, Highlighter> highlighter in _highlighters)
			highlighter.Value.Destroy ();
		_highlighters.Clear ();

		// Re-enable all disabled objects and clear the container.
		foreach (KeyValuePair<Selectable, bool> selectableData in _selectableObjects)
			selectableData.Key.interactable = selectableData.Value;
		_selectableObjects.Clear ();

		_tutorialUI.gameObject.SetActive (false);
	}

	/**
	 * Creates a tooltip in the tutorial object.
	 * <param name="tooltipName">NAME (for indexes only)</param>
	 * <param name="tooltipText">text to be displayed by the tooltip</param>
	 * <param name="anchor">RectTransform anchor type to which to bind the tooltip</param>
	 * <param name="position">RectTransform position to which to bind the tooltip, combined with the RectTransform anchor type</param>
	 * <param name="pivot">RectTransform's Widget-relative position to set the tooltip</param>
	 */
	public void AddTooltip(string tooltipName, string tooltipText, AnchorType anchor, Vector2 position, Vector2 pivot, bool nextButton = false)
	{
		// A tooltip name already in use is hidden and replaced, so the Add below never meets a
		// duplicate key.
		RemoveTooltip (tooltipName);
		Tooltip tooltip = (Tooltip)Instantiate (tooltipPrefab);
		tooltip.Show (tooltipText, anchor, position, pivot);
		_tooltips.Add (tooltipName, tooltip);
		// False keeps the prefab's local layout instead of preserving its world position under the
		// new parent.
		tooltip.transform.SetParent (_tutorialUI, false);

		//Add "Next" button if needed
		if (nextButton) {
			Button nextButtonInstance = (Button)Instantiate (nextButtonPrefab);
			nextButtonInstance.transform.SetParent(tooltip.frame.transform, false);
			nextButtonInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(11.5f, 0);
			// The tooltip catches raycasts only when it carries a Next button, so that button can
			// be clicked.
			tooltip.GetComponent<CanvasGroup>().blocksRaycasts = true;
		}
	}

	/**
	 * Removes (hides) a running tooltip
	 * <param name="tooltipName">NAME</param>
	 */
	public void RemoveTooltip(string tooltipName)
	{
		// An unknown name is ignored.
		if (_tooltips.ContainsKey (tooltipName)) {
			_tooltips[tooltipName].Hide(true);
			_tooltips.Remove(tooltipName);
		}
	}

	/** 
	 * Disable/Enable a selectable (button/toggle) for the tutorial.
	 * <param name="selectable">SELECTABLE</param>
	 * <param name="interactable">true/false (Or -interactable- to enable/disable the selectable)</param>
	 */
	public void ChangeSelectableState(Selectable selectable, bool interactable)
	{
		// Only the first change to a selectable records its original state, so any number of later
		// changes still restore the pre-tutorial value.
		if (!_selectableObjects.ContainsKey (selectable))
			_selectableObjects.Add (selectable, selectable.interactable); //Keep the interactable status before updating
		selectable.interactable = interactable;
	}
	
	/**
	 * Creates a highlighter (simply an image object) and add it onto the target RectTransform
	 * <param name="name">NAME</param>
	 * <param name="referenceObj">highighted RectTransform (in the main interface).</param>
	 * <param name="blinkAmount ">Amount of highlight booms</param>
	 */
	public void CreateHighlighter(string name, RectTransform referenceObj, int blinkAmount)
	{
		Highlighter highlighter = (Highlighter)Instantiate (highighterPrefab);
		// A blinking highlighter is not registered, so neither RemoveHighlighter nor StopTutorial
		// reaches it. A steady one whose name is already registered makes Add throw.
		if (blinkAmount > 0)
			highlighter.Blink (blinkAmount, referenceObj, true);
		else {
			highlighter.Highlight (referenceObj);
			_highlighters.Add(name, highlighter);
		}
	}
	
	/**
	 * Removes (destroys) a running highlighter
	 * <param name="highlighterName">NAME</param>
	 */
	public void RemoveHighlighter(string highlighterName)
	{
		if (_highlighters.ContainsKey (highlighterName)) {
			_highlighters[highlighterName].Destroy();
			_highlighters.Remove(highlighterName);
		}
	}

	/**
	 * Coroutine for stalling specific actions while waiting for the user to press the "Next" button.
	 */
	public System.Collections.IEnumerator WaitForNextStage()
	{
		// A tutorial yields this to pause until StopWaitingForNextStage clears the flag. The flag
		// is checked once per frame, and since there is a single flag, only one wait can be
		// pending at a time.
		_waitForNextStage = true;
		while (_waitForNextStage)
			yield return new WaitForEndOfFrame();
	}

	/**
	 * Stops the "Wait for next stage" coroutine.
	 */
	public void StopWaitingForNextStage()
	{
		_waitForNextStage = false;
	}

	/// <summary>Screen focus on a RectTransform. Currently does nothing.</summary>
	public void ScreenFocusRectTransform(RectTransform rectTransform)
	{
	}

	/// <summary>Screen focus on a Rect. Currently does nothing.</summary>
	public void ScreenFocusRect(Rect rect)
	{
	}

	/// <summary>Removes the screen focus. Currently does nothing.</summary>
	public void RemoveScreenFocus()
	{
	}
}
