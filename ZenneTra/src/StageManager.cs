/*
 * Runs the scene editor's stage: it keeps the list of widgets placed on it, turns mouse input into
 * selection, double-clicks and drags, and creates, removes, loads and unloads widgets. Initialize
 * must run before the other calls, because it sets the static instance and creates the widget list
 * that most methods read. While the editor state is active, Update fits the camera viewport to the
 * stage panel each frame. It selects under the mouse on press, moves a selected 2D widget while
 * the button is held (optionally snapping it to the stage edges), and records a history step on
 * release. Selection changes go through the selectedWidget setter, which updates the gizmo, the
 * properties panel and the scene list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;
using ZenneTra.Serialization;
using ZenneTra;
using ZenneTra.SceneEditor;
using UnityEngine.UI;


public class StageManager : MonoBehaviour {

  /// <summary>
  /// Set by Initialize; this class and others reach the stage through it.
  /// </summary>
  public static StageManager instance;
  /// <summary>
  /// Seconds; a second press on the same object within this time counts as a double-click.
  /// </summary>
  public static float DOUBLE_CLICK_INTERVAL = 0.35f;

  [Header ("General")]
  public CameraControlManager cameraControlerManager;
  public ImageTargetQuad targetQuad;
  public GameObject graveyard;
  public GameObject root3D;
  public GameObject cube3DPrefab;
  /// <summary>
  /// While true, Update does not drag the selected 2D widget, so dropping a toolset item leaves the
  /// current selection where it is.
  /// </summary>
  public bool isDraggingToolsetItem;
  public bool inputEnabled;
  /// <summary>
  /// Layers tested by the second raycast in _TrySelectingObject, which picks 3D widgets or the
  /// image target quad.
  /// </summary>
  public LayerMask selectLayerMask; 

  [Header ("User interface")]
  public SceneEditorGUIManager sceneEditorGuiManager;
  public GUISceneSelector sceneSelector;
  public GUIProperties propertiesGuiManager;
  public GUI_Toolset widgetToolset;
  public RectTransform SceneListRoot;
  public RectTransform PropertiesPanelRoot;
  public Toggle show2DToggle;
  [SerializeField] SceneEditorTutorialOverlay _tutorialOverlayAR;
  [SerializeField] SceneEditorTutorialOverlay _tutorialOverlayVR;

  [Header ("Widgets")]
  public WidgetBase clipboardWidget;
  /// <summary>
  /// LoadScene matches each saved widgetType against the runtime type name of these prefabs, and
  /// GetWidgetPrefab looks them up by exact type.
  /// </summary>
  public WidgetBase[] widgetPrefabs;
  public Material[] widgetMaterials;

  
  public delegate void OnObjectWidgetDelegate (WidgetBase widget);
  public event OnObjectWidgetDelegate onWidgetAdded;
  public event OnObjectWidgetDelegate onWidgetRemoved;

  public bool show3D = true;
  public bool show2D = true;
  public bool snappingActive = true;
  /// <summary>
  /// Distance in screen units from a stage edge within which SnapDragWidget pins a dragged widget
  /// to that edge.
  /// </summary>
  public float snapDistance = 5.0f;

  [HideInInspector]
  public ISceneSelectable lastClickedObject;
  private WidgetBase _selectedWidget;
  /// <summary>
  /// The setter refreshes the gizmo, the properties panel and the scene view even when the value is
  /// unchanged; SelectWidgetWithHistory skips equal values and records history.
  /// </summary>
  public WidgetBase selectedWidget {
    get { return _selectedWidget; }
    set {
      var lastSelected = _selectedWidget;

      _selectedWidget = value;

      // The panel is cleared before the new widget writes its own properties into it through
      // PropertiesToGUI.
      propertiesGuiManager.Clear ();
      OMap.Get<global::GUI_SceneView> ().DisplaySelected (value);

      if (value != null) {
        GizmoManager.instance.Show ();

         if (lastSelected != null)
          lastSelected.DisplayUnselected ();

        selectedWidget.DisplayAsSelected ();
        PropertiesPanelRoot.gameObject.SetActive (true);
        // Restores the anchor saved in Initialize so the list shares space with the properties
        // panel; with nothing selected the anchor drops to zero and the list fills the area.
        SceneListRoot.anchorMin = _initialListRootAnchor;
        selectedWidget.PropertiesToGUI ();
      }      
      else {
        GizmoManager.instance.Hide ();

        if (lastSelected != null)
          lastSelected.DisplayUnselected ();
        
        PropertiesPanelRoot.gameObject.SetActive (false);
        SceneListRoot.anchorMin = Vector2.zero;
      }
      // Runs for a null selection as well.
      OMap.Get<global::GUI_SceneView> ().ScrollToWidget (value);
    }
  }

  private List<WidgetBase> _stageWidgets;
  /// <summary>
  /// Returns a fresh copy on every read, so later changes to the stage list don't affect an array a
  /// caller already holds.
  /// </summary>
  public WidgetBase[] stageWidgets { get { return _stageWidgets.ToArray (); } }

  /// <summary>
  /// True only during LoadScene, from before the unload until all saved widgets are rebuilt.
  /// </summary>
  private bool _isLoadingScene;
  public bool isLoadingScene { get { return _isLoadingScene; } }

  public int stageStartScreenSpace { 
    get {
      var corners = new Vector3[4];
      // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
      // bottom-right, so index 2 gives the panel's right edge.
      SceneEditorGUIManager.instance.leftPanel.GetWorldCorners (corners);
      return (int)corners [2].x;
    }
  }

  /// <summary>
  /// Mouse position relative to the stage panel's position; with the mouse at (500, 300) and the
  /// panel at (400, 250), x and y come out as (100, 50).
  /// </summary>
  public Vector3 mousePositionStageSpace {
    get {
      var mousePosition = Input.mousePosition;
      mousePosition -= SceneEditorGUIManager.instance.customUserUI.GetComponent<RectTransform> ().position;
      return mousePosition;
    }
  }

  /// <summary>
  /// Produces one WidgetData per stage widget, in list order; an empty stage gives an empty list.
  /// </summary>
  public List<WidgetData> SerializeWidgetsOnStage () {
    var widgetsSerialized = new List<WidgetData> ();
    for (int i = 0; i < _stageWidgets.Count; i++) {
      widgetsSerialized.Add (stageWidgets [i].Serialize ());
    }
    return widgetsSerialized;
  }

  /// <summary>
  /// Stays true from the first drag frame until the button is released, so the drag continues even
  /// after the mouse leaves the widget's rectangle.
  /// </summary>
  private bool _isDraggingWidgetOnStage;
  /// <summary>
  /// Reset on each press inside the stage and advanced every frame at the end of Update, even when
  /// the editor state is inactive.
  /// </summary>
  private float _timeSinceLastClick ;
  private Vector2 _initialListRootAnchor;


  public void Initialize () {
    instance = this;

    _stageWidgets = new List<WidgetBase> ();

    inputEnabled = true;
    sceneSelector.Initialize ();
    cameraControlerManager.Initialize ();
    cameraControlerManager.lookAtMode = CameraControlManager.CameraLookAtMode.free;
    // Saved so the selectedWidget setter can restore the list layout after a cleared selection has
    // set the anchor to zero.
    _initialListRootAnchor = SceneListRoot.anchorMin;

  }

  
  void Update () {
    if (SceneEditorModule.instance.IsCurrentActiveState ()) {
      Rect pixelRect = getCustomUserUIPixelRect ();

      // The main camera and its first child camera get the same pixel rect, so the 3D view draws
      // only inside the stage panel.
      cameraControlerManager.cam.pixelRect = pixelRect;
      cameraControlerManager.cam.transform.GetChild (0).GetComponent<Camera> ().pixelRect = pixelRect;

      // Captured before _TrySelectingObject replaces lastClickedObject, so a double-click needs
      // the same object to be hit by both presses.
      var lastClickedSelectable = lastClickedObject;

      if (inputEnabled && isMouseInsideStage && !MainManager.instance.inputBlocker.gameObject.activeSelf && !ColorPicker.instance.isOpen && Input.GetMouseButtonDown (0)) {
        _TrySelectingObject ();

        // With the interval at 0.35, a second press 0.2 s after the first on the same object calls
        // OnDoubleClick; at 0.4 s it is a plain click.
        if (_timeSinceLastClick < DOUBLE_CLICK_INTERVAL && lastClickedObject != null && (object)lastClickedSelectable == (object)lastClickedObject) {
          lastClickedSelectable.OnDoubleClick ();
          // A gizmo drag started by the same press is stopped, so the double-click doesn't also
          // move the object.
          if(GizmoManager.instance.activeGizmoVector != null)
            GizmoManager.instance.activeGizmoVector.StopDrag ();
        }

        _timeSinceLastClick = 0.0f;
      }

      // Ends any gizmo drag on button up, whether or not the mouse is over the stage.
      if (inputEnabled && !MainManager.instance.inputBlocker.gameObject.activeSelf && Input.GetMouseButtonUp (0)) {
        
        if (GizmoManager.instance.activeGizmoVector != null)
          GizmoManager.instance.activeGizmoVector.StopDrag ();
      }

      // Dragging applies only to a selected 2D widget, and only when no gizmo is active and no
      // toolset item is being dragged.
      if (inputEnabled && !MainManager.instance.inputBlocker.gameObject.activeSelf & Input.GetMouseButton(0) &&  !ColorPicker.instance.isOpen && isMouseInsideStage && selectedWidget != null && !selectedWidget.is3D() && GizmoManager.instance.activeGizmoVector == null && !isDraggingToolsetItem ) {

        // A drag has to begin over the selected widget's rectangle; once started, the flag keeps
        // it going.
        if(!_isDraggingWidgetOnStage && !Utilities.CheckIfMouseIsOverRectTransform (selectedWidget.GetComponent<RectTransform>()))
          return;

        _isDraggingWidgetOnStage = true;
        var stagePos = instance.mousePositionStageSpace;

        var distanceFromObject = GizmoManager.instance.distanceFrom2DObjectToMouse;
        // The gizmo manager's offset is added to both positions, so the widget keeps its distance
        // from the cursor instead of jumping to it.
        var newPositionStageSpace = new Vector2 (stagePos.x, stagePos.y) + distanceFromObject;
        var mouse = Input.mousePosition;
        var newPosition = new Vector3 (mouse.x + distanceFromObject.x, Input.mousePosition.y + distanceFromObject.y, 0);

        // The snapping path works in screen coordinates, while the plain path uses stage space.
        if(snappingActive)
          SnapDragWidget(newPosition);
        else
          selectedWidget.transformObject.UpdatePosition (newPositionStageSpace);
      }
      else if (_isDraggingWidgetOnStage && Input.GetMouseButtonUp (0)) {
        // On release, the dragged widget's state is saved to history as one step.
        if (selectedWidget != null) {
          var draggingHistory = new WidgetHistory ();
          draggingHistory.AddWidget (selectedWidget);
          HistoryManager.instance.SaveWidgetHistory (draggingHistory, false);
        } 
       
        _isDraggingWidgetOnStage = false;
      }
    
    }

    _timeSinceLastClick += Time.deltaTime;
  }

  /// <summary>
  /// Clamps a 2D widget's new screen position to any stage edge it comes within snapDistance of,
  /// and sets the anchor that matches the edges it touches.
  /// </summary>
  private void SnapDragWidget(Vector3 newPosition) {
    Vector3 stageOriginInSpace, stageMaxSpace;
    // Update calls this only when the selection is not 3D, and the cast relies on that.
    var widget = (Widget2DObject)selectedWidget;
    var t = SceneEditorGUIManager.instance.customUserUI.GetComponent<RectTransform> ();

    widget.GetAxisAlignedStageCorners (out stageOriginInSpace, out stageMaxSpace);
    // Half the widget's axis-aligned size, so the edge tests compare its sides rather than its
    // centre; corners (100,100) and (300,200) give (100, 50).
    var sizeInGivenSpace = new Vector2 ((stageMaxSpace.x - stageOriginInSpace.x) / 2, (stageMaxSpace.y - stageOriginInSpace.y) / 2);

    // Each axis holds -1 for the low edge, 1 for the high edge or 0 for none; the high-edge test
    // runs second, so it wins when both apply.
    var isSnapped = Vector2.zero;

    var stageCorners = new Vector3[4];
    t.GetWorldCorners (stageCorners);

    // With the stage spanning x 0 to 800, a half width of 100 and snapDistance 5, a centre at x
    // 103 puts the left side at 3, below 5, so x becomes -1 and the centre moves to 100.
    if(newPosition.x - sizeInGivenSpace.x < stageCorners[0].x + snapDistance)
      isSnapped.x = -1;
    if(newPosition.x + sizeInGivenSpace.x > stageCorners[2].x - snapDistance)
      isSnapped.x = 1;
    if(newPosition.y - sizeInGivenSpace.y < stageCorners[0].y + snapDistance)
      isSnapped.y = -1;
    if(newPosition.y + sizeInGivenSpace.y > stageCorners[2].y - snapDistance)
      isSnapped.y = 1;

    // Eight of the nine combinations map to an anchor; with no snap on either axis, the anchor is
    // left as it was.
    if(isSnapped.x == -1 && isSnapped.y == 1)
      widget.ChangeAnchor (AnchorType.topLeft);
    if(isSnapped.x == 0 && isSnapped.y == 1)
      widget.ChangeAnchor (AnchorType.top);
    if(isSnapped.x == 1 && isSnapped.y == 1)
      widget.ChangeAnchor (AnchorType.topRight);
    if(isSnapped.x == -1 && isSnapped.y == 0)
      widget.ChangeAnchor (AnchorType.left);
    if(isSnapped.x == 1 && isSnapped.y == 0)
      widget.ChangeAnchor (AnchorType.right);
    if(isSnapped.x == -1 && isSnapped.y == -1)
      widget.ChangeAnchor (AnchorType.bottomLeft);
    if(isSnapped.x == 0 && isSnapped.y == -1)
      widget.ChangeAnchor (AnchorType.bottom);
    if(isSnapped.x == 1 && isSnapped.y == -1)
      widget.ChangeAnchor (AnchorType.bottomRight);
    // The widget's isSnapped flag is true only when both axes touch an edge, that is, in a corner.
    if(isSnapped.x != 0 && isSnapped.y != 0)
      widget.isSnapped = true;
    else
      widget.isSnapped = false;
    
    // Moves the centre so that the widget's side lies exactly on the stage edge.
    if(isSnapped.x == -1) 
      newPosition.x = stageCorners[0].x + sizeInGivenSpace.x;
    if(isSnapped.x == 1) 
      newPosition.x = stageCorners[2].x - sizeInGivenSpace.x;
    if(isSnapped.y == -1) 
      newPosition.y = stageCorners[0].y + sizeInGivenSpace.y;
    if(isSnapped.y == 1) 
      newPosition.y = stageCorners[2].y - sizeInGivenSpace.y;
    
    selectedWidget.transformObject.UpdateWorldPosition (newPosition);
  }

  /// <summary>
  /// Records the previous and the new selection, whichever are not null, in one history entry; it
  /// returns early when nothing changes, so no empty entry is saved.
  /// </summary>
  public void SelectWidgetWithHistory (WidgetBase widget) {
    if (selectedWidget == widget)
      return;

    var lastWidget = selectedWidget;
    selectedWidget = widget;


    var history = new WidgetHistory ();
    if (lastWidget != null)
      history.AddWidget (lastWidget);
    if (selectedWidget != null)
      history.AddWidget (selectedWidget);
    HistoryManager.instance.SaveWidgetHistory (history, false);
  }

  /// <summary>
  /// 2D widgets get the first chance through the GUI manager; the 3D raycasts run only when that
  /// fails and 3D is shown.
  /// </summary>
  private void _TrySelectingObject () {

    // && binds tighter than ||, so this returns when the mouse is outside the stage, or when a
    // tutorial is running and the mouse is over its UI.
    if (!isMouseInsideStage || TutorialManager.instance.isTutorialRunning && TutorialManager.instance.isMouseOverTutorialUI)
      return;

    if (!SceneEditorGUIManager.instance.TrySelectingIn2DSpace () && show3D) {
      var ray = Camera.main.ScreenPointToRay (new Vector3 (Input.mousePosition.x,Input.mousePosition.y, Camera.main.nearClipPlane));
      RaycastHit hit;

      // Gizmo handles are tested before selectable objects, so clicking a handle starts its drag
      // instead of changing the selection.
      if (Physics.Raycast (ray, out hit, Mathf.Infinity, GizmoManager.instance.gizmoLayerMask.value)) {
          hit.collider.GetComponent<GizmoVector> ().StartDrag ();
      } else if(Physics.Raycast (ray, out hit, Mathf.Infinity, (int)selectLayerMask) ) {

        // The search starts at the collider's parent and walks upward; the nearest WidgetBase
        // found is selected.
        var selectables = hit.collider.transform.parent.GetComponentsInParent<WidgetBase> ();

        if(selectables.Length > 0){
          SelectWidgetWithHistory (selectables[0]);
          lastClickedObject = selectables[0];
        } else if(hit.collider.transform.GetComponent<ImageTargetQuad> () != null) {
          lastClickedObject = hit.collider.transform.GetComponent<ImageTargetQuad> ();
        } else {
          lastClickedObject = null;
          SelectWidgetWithHistory (null);
        }
      } else {
        // A click that hits nothing clears the selection.
        SelectWidgetWithHistory (null);
        lastClickedObject = null;
      }
    }
  }

  public void CopyWidget (WidgetBase sourceWidget) {
    clipboardWidget = sourceWidget;
  }

  public void PasteWidget (WidgetBase sourceWidget) {
    // Builds the copy through AddWidget with copied data and a new guid, then selects it; widgets
    // whose canBeCopied is false are ignored.
    if (sourceWidget != null && sourceWidget.canBeCopied) {
      selectedWidget = AddWidget (sourceWidget, true, true);
    }
  }

  /// <summary>
  /// Reapplies each widget's own visibility flag, without consulting the show2D or show3D switches.
  /// </summary>
  public void RefreshVisibility () {
    if (_stageWidgets == null)
      return;

    for (int i = 0; i < _stageWidgets.Count; i++) {
      _stageWidgets [i].ToggleVisibility (_stageWidgets [i].isVisibleLocaly);
    }
  }

  public void ToggleVissibility3D () {
    SetVisibility3D (!show3D);
  }

  /// <summary>
  /// Only 3D widgets that are locally visible are toggled, so hidden ones stay hidden when 3D
  /// returns; a selected 3D widget is deselected when 3D is hidden.
  /// </summary>
  public void SetVisibility3D (bool visible) {
    show3D = visible;
    root3D.SetActive (show3D);

    var widgetArray = instance.stageWidgets;
    for (int i = 0; i < widgetArray.Length; i++) {
      if (widgetArray [i].is3D () && widgetArray [i].isVisibleLocaly)
        widgetArray [i].ToggleVisibility (show3D);
    }

    if (selectedWidget != null && !show3D && selectedWidget.is3D ()) {
      selectedWidget = null;
    } 
  }

  public void ToggleVissibility2D () {
    // Reads the UI toggle's state instead of flipping show2D, so the flag follows the checkbox.
    SetVisibility2D (show2DToggle.isOn);
  }

  public void SetVisibility2D (bool visible) {
    // Guards against calls made before Initialize has set instance.
    if (instance == null)
      return;

    show2D = visible;

    var widgetArray = instance.stageWidgets;
    for (int i = 0; i < widgetArray.Length; i++) {
      // Unlike the 3D case, every 2D widget is toggled here, regardless of its local visibility.
      if (!widgetArray [i].is3D ())
        widgetArray [i].ToggleVisibility (show2D);
    }

    if (selectedWidget != null && !show2D && !selectedWidget.is3D ()) {
      selectedWidget = null;
    }
  }

  /// <summary>
  /// Re-parents an existing widget onto the stage, with no instancing and no history: 3D widgets go
  /// under the target quad's parent, 2D widgets under the stage panel.
  /// </summary>
  public void AssignWidgetToStage(WidgetBase widget, bool activate = false) {
    if(activate){
      widget.gameObject.SetActive (true);
    }

    if (widget.is3D ()) {
      widget.transform.SetParent (targetQuad.transform.parent);
      
    } else {
      widget.transform.SetParent (SceneEditorGUIManager.instance.customUserUI.transform);
      
    }

    _stageWidgets.Add (widget);

    OMap.Get<global::GUI_SceneView> ().ReloadList ();
  }

  /// <summary>
  /// Removed widgets are parked inactive under the graveyard rather than destroyed;
  /// AssignWidgetToStage can bring them back, and UnloadScene destroys them.
  /// </summary>
  public void AssignWidgetToGraveyard(WidgetBase widget) {
    widget.transform.SetParent (graveyard.transform);
    widget.gameObject.SetActive (false);
    _stageWidgets.Remove (widget);
    OMap.Get<global::GUI_SceneView> ().ReloadList ();
  }

  /// <summary>
  /// Exact, case-sensitive comparison that checks only widgets on the stage, not those in the
  /// graveyard.
  /// </summary>
  public bool IsWidgetNameTaken (string name) {
    for (int i = 0; i < stageWidgets.Length; i++) {
      if (stageWidgets [i].widgetName == name)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Linear search that returns null when no stage widget has the guid.
  /// </summary>
  public WidgetBase FindWidget(Guid guid){
    for(int i = 0; i < stageWidgets.Length; i++){
      if (stageWidgets [i].guid.Equals (guid))
        return stageWidgets[i];
    }

    return null;
  }

  /// <summary>
  /// Instantiates a widget from a prefab or an existing widget, places it under the mouse,
  /// registers it on the stage and raises onWidgetAdded.
  /// </summary>
  public WidgetBase AddWidget (WidgetBase widgetSource, bool saveInHistory = true, bool copyDataFromSource = false) {
    // Runs on the source before cloning, so whatever it removes is absent from the clone too.
    widgetSource.destroyVisualColliders ();
    var widgetInstance = Instantiate (widgetSource);
    widgetInstance.Initialize ();

    // For copies, the state is carried over by a serialize-and-load round trip, and the guid is
    // then replaced so FindWidget can tell the copy from its source.
    if (copyDataFromSource) {
      widgetInstance.Load (widgetSource.Serialize ());
      widgetInstance.guid = Guid.NewGuid ();
    }

    if (widgetInstance.is3D ()) {
      var ray = cameraControlerManager.cam.ScreenPointToRay (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, cameraControlerManager.cam.nearClipPlane));
      RaycastHit hit;

      // This raycast uses all layers; the widget takes the hit point's x and z, with y set to half
      // its height, e.g. 1 for a widget 2 units tall.
      if (Physics.Raycast (ray, out hit)) {
        var height = widgetInstance.GetHeight () / 2.0f;
        widgetInstance.transformObject.UpdatePosition( new Vector3 (hit.point.x, height, hit.point.z) );
      } else {
        // When nothing is hit, the widget is placed 5 units beyond the near plane along the mouse
        // ray.
        var distanceFromCamera = 5.0f;
        var mousePositionInScene = cameraControlerManager.cam.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, cameraControlerManager.cam.nearClipPlane + distanceFromCamera));
        widgetInstance.transformObject.UpdatePosition (mousePositionInScene);
      }


      widgetInstance.transform.parent = targetQuad.transform.parent;
    } else {
      // Passing false keeps the prefab's local layout under the stage panel.
      widgetInstance.transform.SetParent (SceneEditorGUIManager.instance.customUserUI.transform, false);
      widgetInstance.transformObject.UpdateWorldPosition (Input.mousePosition);
      widgetInstance.ToggleVisibility (show2D);
    }

    _stageWidgets.Add (widgetInstance);
    OMap.Get<global::GUI_SceneView> ().ReloadList ();

    if (saveInHistory) {
      var historyData = new WidgetHistory ();
      historyData.AddWidget (widgetInstance);
      HistoryManager.instance.SaveWidgetHistory (historyData, false);
    }

    if (onWidgetAdded != null)
      onWidgetAdded (widgetInstance);

    // New 2D widgets are selected automatically only when 2D is shown and a main camera exists; 3D
    // widgets never are.
    if (Camera.main != null && !widgetInstance.is3D () && show2D)
      selectedWidget = widgetInstance;

    return widgetInstance;
  }

  /// <summary>
  /// Sends the widget to the graveyard instead of destroying it; the history entry is saved first,
  /// while the widget is still in its stage state.
  /// </summary>
  public void RemoveWidget (WidgetBase widget, bool saveInHistory = true) {
    if (widget == null)
      return;
    
    if (saveInHistory) {
      var historyData = new WidgetHistory ();
      historyData.AddWidget (widget);
      HistoryManager.instance.SaveWidgetHistory (historyData, false);
      widget.gameObject.SetActive(false);
    }

    AssignWidgetToGraveyard (widget);
    widget.isAlive = false;
    _stageWidgets.Remove (widget);
    // The selection is cleared even when the removed widget was not the one selected.
    selectedWidget = null;
    OMap.Get<global::GUI_SceneView> ().ReloadList ();

    if (onWidgetRemoved != null)
      onWidgetRemoved (widget);
  }

  /// <summary>
  /// Converts the stage panel to a screen-pixel rect for the camera viewport and the mouse tests; x
  /// and y assume the panel's pivot is at its centre.
  /// </summary>
  public Rect getCustomUserUIPixelRect () {
    var r = new Rect ();
    var t = SceneEditorGUIManager.instance.customUserUI.GetComponent<RectTransform> ();
    // Ratio of screen size to canvas size: a 1920-pixel screen over a 960-unit canvas gives 2, so
    // a panel 400 units wide becomes 800 pixels.
    var goodAspectFactorX = (float)Screen.width / MainManager.instance.guiCanvas.GetComponent<RectTransform> ().rect.width;
    var goodAspectFactorY = (float)Screen.height / MainManager.instance.guiCanvas.GetComponent<RectTransform> ().rect.height;
    r.x = t.position.x - t.rect.width * 0.5f * MainManager.instance.guiCanvas.scaleFactor;
    r.width = t.rect.width * goodAspectFactorX;
    r.y = t.position.y - t.rect.height * 0.5f * MainManager.instance.guiCanvas.scaleFactor;
    r.height = t.rect.height * goodAspectFactorY;
    return r;
  }

  /// <summary>
  /// First a cheap rectangle test, then an EventSystem raycast to rule out other UI covering the
  /// stage.
  /// </summary>
  public bool isMouseInsideStage {
    get { 

      var isMouseOverStage = getCustomUserUIPixelRect ().Contains (Input.mousePosition);
      if (!isMouseOverStage)
        return false;

      //this code checks if the raycaster is hitting an UI element other than the image target quad.
      //if it is hitting another UI element we will consider the mouse is outside the stage (because it is over UI element).
      PointerEventData pointer = new PointerEventData (EventSystem.current);
      pointer.position = Input.mousePosition; //The location of the touch/mouse
      List<RaycastResult> raycastResultList = new List<RaycastResult> ();
      EventSystem.current.RaycastAll (pointer, raycastResultList); //Testing where the ray hits

      bool isMouseOverOtherUI = false;
      foreach (RaycastResult rayResult in raycastResultList) {
        // If it doesn't have a RectTransform we know it should't be used for this check
        if (rayResult.gameObject.GetComponent<RectTransform> () == null)
          continue;
        // If object is the control panel itself skip
        if (rayResult.gameObject == SceneEditorGUIManager.instance.customUserUI || rayResult.gameObject == SceneEditorGUIManager.instance.customUserUI.transform.parent.gameObject)
          continue;
        //If the object is a 2D widget skip
        if (rayResult.gameObject.GetComponent<Widget2DObject> () != null)
          continue;
        //If the object belongs to the background canvas skip
        if (rayResult.gameObject.transform.parent == OMap.Get<MainManager> ().backgroundCanvas.transform)
          continue;

        isMouseOverOtherUI = true;
        break;
      }

      return !isMouseOverOtherUI;
    }
  }

  /// <summary>
  /// Destroys every stage and graveyard widget, clears the selection, the clipboard and the
  /// history, and hides both tutorial overlays.
  /// </summary>
  public void UnloadScene () {
    
    for (int i = 0; i < _stageWidgets.Count; i++) {
     
      var widget = stageWidgets [i];
      widget.OnDestroy ();
      Destroy (widget.gameObject);
    }

    clipboardWidget = null;
    selectedWidget = null;
    _stageWidgets.Clear ();
    // History is cleared together with the graveyard, because its entries may refer to widgets
    // destroyed here.
    HistoryManager.instance.Clear ();
    graveyard.transform.DestroyChildren ();

    OMap.Get<global::GUI_SceneView> ().Clear ();

    _tutorialOverlayAR.gameObject.SetActive(false);
    _tutorialOverlayVR.gameObject.SetActive(false);
  }

  /// <summary>
  /// Rebuilds the stage from saved data: an entry whose widgetType matches a prefab's type name
  /// becomes a new widget without history, loads its data and saves that as its state; entries of
  /// unknown types are skipped.
  /// </summary>
  public void LoadScene (List<WidgetData> widgetDataList, List<DataAsset> assets) {
    // Stays true through the unload and the rebuild, so other code can check isLoadingScene
    // meanwhile.
    _isLoadingScene = true;
    UnloadScene ();
    cameraControlerManager.Initialize ();

    for (int i = 0; i < widgetDataList.Count; i++) {

      var type = widgetDataList [i].widgetType;
      WidgetBase prefabBlueprint = null;

      for (int j = 0; j < widgetPrefabs.Length; j++) {
        if (type == widgetPrefabs [j].GetType ().ToString ()) {
          prefabBlueprint = AddWidget (widgetPrefabs [j], false);
        }
      }

      if (prefabBlueprint == null)
        continue;

      prefabBlueprint.Load (widgetDataList [i]);
      prefabBlueprint.SaveState ();
    }

    OMap.Get<global::GUI_SceneView> ().ReloadList ();

    _isLoadingScene = false;
  }

  /// <summary>
  /// Each widget re-reads its image assets; Widget2DImage, for one, clears its image property when
  /// the asset is gone.
  /// </summary>
  public void NotifyWidgetsOnStageOfNewTextureAsset () {
    for (var i = 0; i < _stageWidgets.Count; i++) {
      _stageWidgets [i].UpdateImageAssets ();
    }
  }

  public void NotifyWidgetsOnStageOfNewSoundAsset () {
    for (var i = 0; i < _stageWidgets.Count; i++) {
      _stageWidgets [i].UpdateSoundAssets ();
    }
  }

  public void NotifyWidgetsOnStageOfNewVideoAsset () {
    for (var i = 0; i < _stageWidgets.Count; i++) {
      _stageWidgets [i].UpdateVideoAssets ();
    }
  }

  public void NotifyWidgetsOnStageOfNewModelAsset () {
    for (var i = 0; i < _stageWidgets.Count; i++) {
      _stageWidgets [i].UpdateModelAssets ();
    }
  }

  /// <summary>
  /// Switches between the free and top-down look modes.
  /// </summary>
  public void ToggleViewMode () {
    if (cameraControlerManager.lookAtMode == CameraControlManager.CameraLookAtMode.free)
      cameraControlerManager.lookAtMode = CameraControlManager.CameraLookAtMode.top;
    else
      cameraControlerManager.lookAtMode = CameraControlManager.CameraLookAtMode.free;
  }

  public void ToggleCameraType () {
    if (cameraControlerManager.cameraType == CameraControlManager.CameraType.orbit)
      cameraControlerManager.cameraType = CameraControlManager.CameraType.wasd;
    else
      cameraControlerManager.cameraType = CameraControlManager.CameraType.orbit;
  }

  /// <summary>
  /// Matches the type exactly, so a prefab of a subclass of T is not returned; returns null when
  /// nothing matches.
  /// </summary>
  public WidgetBase GetWidgetPrefab<T>() {
    foreach (WidgetBase prefab in widgetPrefabs) {
      if (prefab.GetType () != typeof(T))
        continue;

     return prefab;
    }

    return null;
  }

  /// <summary>
  /// Shows the overlay for AR or VR projects; any other project type shows nothing.
  /// </summary>
  public void DisplayFirstTimeTutorial( ProjectType projectType )
  {
    if(projectType == ProjectType.AugmentedReality)
    {
      _tutorialOverlayAR.gameObject.SetActive(true);

    }
    else if(projectType == ProjectType.VirtualReality)
    {
      _tutorialOverlayVR.gameObject.SetActive(true);
    }
  }
}
