/*
 * Keeps the single manipulation gizmo for the widget selected on the stage. Setting gizmoType
 * rebuilds it: for a 3D widget it uses the prefab matching translation, rotation or scale; for a
 * 2D widget it uses one shared prefab and hides handles according to the widget's noScale and
 * noRotation flags. A 3D gizmo sits a fixed distance from the gizmo camera, on the line to the
 * widget, with a screen-space mode panel following it. A 2D gizmo is parented to the custom user
 * UI, with its handles moved to the widget's stage corners. LateUpdate keeps it in place each
 * frame, and Initialize must run to set instance.
 */
using UnityEngine;

public class GizmoManager : MonoBehaviour {
	/// <summary>
	/// Assigned only by Initialize.
	/// </summary>
	public static GizmoManager instance;

	[Header("Components")]
	public Camera gizmoCamera;
	public RectTransform gizmoUI;
	
	[Header("General")]
	public LayerMask gizmoLayerMask;
	public GizmoVector activeGizmoVector;

	/// <summary>
	/// Offset that GizmoVector adds to the mouse stage position when translating a 2D widget.
	/// </summary>
	public Vector2 distanceFrom2DObjectToMouse;
	public bool isLocal;
	
	[Header("Modifiers")]
	public float translateModifier;
	public float rotateModifier;
	public float scaleModifier;
	/// <summary>
	/// The 3D gizmo is placed at this fixed distance from the gizmo camera, so its apparent size
	/// does not depend on how far away the widget is.
	/// </summary>
	public float gizmoDistanceToCamera;

	[Header("Prefabs")]
	public GameObject translate3DPrefab;
	public GameObject rotate3DPrefab;
	public GameObject scale3DPrefab;
	public GameObject master2DPrefab;

	private GizmoType _gizmoType;
	private GameObject _gizmoObject;

	public GameObject gizmoObject
	{
		get
		{
			return _gizmoObject;
		}
	}

	public GizmoType gizmoType
	{
		get
		{
			return _gizmoType;
		}
		set
		{
			_gizmoType = value;
			// The rebuild runs only with a selection, because _CreateGizmo dereferences
			// selectedWidget.
			if (selectedWidget != null)
			{
				_CreateGizmo();
			}
		}
	}

	public WidgetBase selectedWidget
	{
		get
		{
			return StageManager.instance.selectedWidget;
		}
	}

	public GameObject gizmo
	{
		get
		{
			return _gizmoObject;
		}
	}

	public void Initialize()
	{
		instance = this;
	}
	
	/// <summary>
	/// LateUpdate runs after every Update, so a widget moved by a dragged GizmoVector in Update has
	/// the gizmo following it in the same frame.
	/// </summary>
	void LateUpdate ()
	{
		if (_gizmoObject != null && _gizmoObject.activeSelf)
		{
			UpdateGizmoPosition();
			UpdateGizmoRotation();
		}
	}

	public void ToggleLocalGizmo()
	{
		isLocal = !isLocal;
		SetGizmoRotationMode(isLocal);
	}

	/// <summary>
	/// Local mode matches the widget's rotation; otherwise the gizmo stays world-aligned.
	/// </summary>
	public void SetGizmoRotationMode(bool isLocal)
	{
		if (gizmo != null)
		{
			if (isLocal)
			{
				gizmo.transform.rotation = selectedWidget.transform.rotation;
			}
			else
			{
				gizmo.transform.rotation = Quaternion.identity;
			}
		}
	}

	private void _CreateGizmo()
	{
		// The previous gizmo is removed first, so one instance stands per selection.
		_DeleteGizmo();

		switch (gizmoType)
		{
			case GizmoType.Translation:
				_gizmoObject = Instantiate(selectedWidget.is3D() ? translate3DPrefab : master2DPrefab);
				break;
			case GizmoType.Rotation:
				_gizmoObject = Instantiate(selectedWidget.is3D() ? rotate3DPrefab : master2DPrefab);
				break;
			case GizmoType.Scale:
				_gizmoObject = Instantiate(selectedWidget.is3D() ? scale3DPrefab : master2DPrefab);
				break;
		}

		if (selectedWidget.is3D() == false)
		{
			// Handles are looked up by child name, so the 2D prefab must contain children with
			// exactly these names.
			if ((selectedWidget.propertiesFlags & WidgetBase.PropertiesFlags.noScale) == WidgetBase.PropertiesFlags.noScale)
			{
				_gizmoObject.transform.FindChild("top").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("top left").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("top right").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("center left").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("center right").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("bottom left").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("bottom center").gameObject.SetActive(false);
				_gizmoObject.transform.FindChild("bottom right").gameObject.SetActive(false);
			}
			if ((selectedWidget.propertiesFlags & WidgetBase.PropertiesFlags.noRotation) == WidgetBase.PropertiesFlags.noRotation)
			{
				_gizmoObject.transform.FindChild("top rotator").gameObject.SetActive(false);
			}
		}
		else
		{
			// For 3D the mode panel is shown, with its rotate and scale buttons visible only when
			// the widget's flags allow those operations.
			gizmoUI.gameObject.SetActive(true);
			SetGizmoRotationMode(isLocal);

			Transform rotateUI = gizmoUI.FindChild("rotate");
			Transform scaleUI = gizmoUI.FindChild("scale");

			bool canRotate = (selectedWidget.propertiesFlags & WidgetBase.PropertiesFlags.noRotation) != WidgetBase.PropertiesFlags.noRotation;
			bool canScale = (selectedWidget.propertiesFlags & WidgetBase.PropertiesFlags.noScale) != WidgetBase.PropertiesFlags.noScale;

			rotateUI.gameObject.SetActive(canRotate);
			scaleUI.gameObject.SetActive(canScale);

			// A disallowed mode falls back to Translation. The setter calls _CreateGizmo again and
			// replaces the gizmo just built; the recursion stops because Translation never meets
			// this condition.
			if ((gizmoType == GizmoType.Rotation && !canRotate) || (gizmoType == GizmoType.Scale && !canScale))
			{
				gizmoType = GizmoType.Translation;
			}
		}
	}

	private void _DeleteGizmo()
	{
		if (_gizmoObject != null)
		{
			// Destroy takes effect at the end of the frame.
			Destroy(_gizmoObject);
		}
		gizmoUI.gameObject.SetActive(false);
	}

	public void Show()
	{
		_CreateGizmo();
		UpdateGizmoPosition();
		UpdateGizmoRotation();
	}

	public void Hide()
	{
		_DeleteGizmo();
	}

	public void SetActiveGizmoVector(GizmoVector gizmoVector)
	{
		activeGizmoVector = gizmoVector;
	}

	public void UpdateGizmoPosition()
	{
		if (selectedWidget == null)
		{
			return;
		}

		if (selectedWidget.is3D())
		{
			// Unparented so the world position set below is used directly.
			_gizmoObject.transform.parent = null;

			Vector3 directionToWidget = selectedWidget.transform.position - gizmoCamera.transform.position;
			Vector3 normalizedDirection = directionToWidget.normalized;

			// Keeps the widget's direction and replaces its distance: a widget 10 units away with
			// gizmoDistanceToCamera 2 gives a gizmo 2 units out on the same ray, so both overlap
			// on screen.
			_gizmoObject.transform.position = gizmoCamera.transform.position + (normalizedDirection * gizmoDistanceToCamera);

			// The panel sits 1.5 world units above the gizmo, turned into screen pixels by the
			// main camera.
			Vector3 uiScreenPos = _gizmoObject.transform.position + new Vector3(0, 1.5f, 0);
			gizmoUI.position = Camera.main.WorldToScreenPoint(uiScreenPos);

			Vector3 dirCameraToUI = (uiScreenPos - Camera.main.transform.position).normalized;
			// A dot product of 0 or below means the point is not in front of the camera, where a
			// screen projection would be misleading, so the panel is hidden.
			gizmoUI.gameObject.SetActive(Vector3.Dot(dirCameraToUI, Camera.main.transform.forward) > 0);
		}
		else
		{
			// A 2D gizmo lives in the custom user UI so it overlays the 2D widget.
			_gizmoObject.transform.SetParent(SceneEditorGUIManager.instance.customUserUI.transform);

			_gizmoObject.GetComponent<RectTransform>().position = selectedWidget.transform.position;
			_gizmoObject.GetComponent<RectTransform>().rotation = selectedWidget.transform.rotation;

			Vector3[] corners = new Vector3[4];
			RectTransform rt = selectedWidget.GetComponent<RectTransform>();
			rt.GetWorldCorners(corners);

			// Handle points come from the widget's axis-aligned stage box. For example bottomLeft
			// (0,0) and topRight (100,50) give bottom center (50,0), top center (50,50), left
			// midpoint (0,25) and right midpoint (100,25).
			Vector3 bottomLeft, topRight;

			((Widget2DObject) selectedWidget).GetAxisAlignedStageCorners(out bottomLeft, out topRight);

			Vector3 bottomCenter = new Vector3(bottomLeft.x + ((topRight.x - bottomLeft.x) / 2), bottomLeft.y, 0);
			Vector3 bottomLeftSide = bottomLeft;
			Vector3 bottomRightSide = new Vector3(topRight.x, bottomLeft.y, 0);
			// Despite its name, this is the left-edge midpoint and goes on "center left";
			// leftCenter is the right-edge midpoint and goes on "center right".
			Vector3 rightbottomCenter = new Vector3(bottomLeft.x, bottomLeft.y + ((topRight.y - bottomLeft.y) / 2), 0);

			Vector3 topCenter = new Vector3(bottomLeft.x + ((topRight.x - bottomLeft.x) / 2), topRight.y, 0);

			Vector3 topRightSide = topRight;
			Vector3 leftTopSide = new Vector3(bottomLeft.x, topRight.y, 0);

			Vector3 leftCenter = new Vector3(topRight.x, bottomLeft.y + ((topRight.y - bottomLeft.y) / 2), 0);

			// The rotator is set by anchoredPosition, as a local offset above the centre equal to
			// half the widget height plus 20.
			Vector3 rotator = new Vector3(0, rt.sizeDelta.y / 2 + 20, 0);

			_gizmoObject.transform.FindChild("bottom left").GetComponent<RectTransform>().position = bottomLeftSide;
			_gizmoObject.transform.FindChild("top left").GetComponent<RectTransform>().position = leftTopSide;
			_gizmoObject.transform.FindChild("top right").GetComponent<RectTransform>().position = topRightSide;
			_gizmoObject.transform.FindChild("bottom right").GetComponent<RectTransform>().position = bottomRightSide;
			_gizmoObject.transform.FindChild("bottom center").GetComponent<RectTransform>().position = bottomCenter;
			_gizmoObject.transform.FindChild("center left").GetComponent<RectTransform>().position = rightbottomCenter;
			_gizmoObject.transform.FindChild("top").GetComponent<RectTransform>().position = topCenter;
			_gizmoObject.transform.FindChild("center right").GetComponent<RectTransform>().position = leftCenter;
			_gizmoObject.transform.FindChild("top rotator").GetComponent<RectTransform>().anchoredPosition = rotator;
		}
	}

	public void UpdateGizmoRotation()
	{
		// Only the 3D scale gizmo and the 2D rotate and scale gizmos copy the widget's rotation
		// here; the other cases keep the orientation set elsewhere.
		if(selectedWidget == null || (selectedWidget.is3D() && gizmoType != GizmoType.Scale) || selectedWidget.is3D() == false && gizmoType == GizmoType.Translation)
		{
			return;
		}
		_gizmoObject.transform.rotation = selectedWidget.transform.rotation;
	}

	/// <summary>
	/// UI button hooks; each goes through the gizmoType setter and so rebuilds the gizmo.
	/// </summary>
	public void TranslateButtonCallback()
	{
		gizmoType = GizmoType.Translation;
	}

	public void RotateButtonCallback()
	{
		gizmoType = GizmoType.Rotation;
	}

	public void ScaleButtonCallback()
	{
		gizmoType = GizmoType.Scale;
	}
}
