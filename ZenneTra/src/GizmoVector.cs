/*
 * One draggable gizmo handle. StartDrag records the selected widget's transform and enables work,
 * so Update calls ChangeUnits every frame until StopDrag saves a history entry. ChangeUnits scales
 * the handle's axisOfEffect by the mouse deltas and passes the result to the 2D or 3D path. The 2D
 * path derives position, angle or size from the mouse's stage position. The 3D path steps the
 * transform a little each frame and snaps accumulated proxy values while LeftAlt is held; for 3D,
 * the drag also raises and then restores the material's alpha.
 */
using UnityEngine;
using ZenneTra.Serialization;

public class GizmoVector : MonoBehaviour
{
	/// <summary>
	/// True only between StartDrag and StopDrag.
	/// </summary>
	private bool shouldWork;

	public Vector3 axisOfEffect;
	public GizmoType gizmoType;
	/// <summary>
	/// When set, Update keeps the handle aligned with the widget and makes its axis the widget's
	/// forward.
	/// </summary>
	public bool isForwardVector;
	public Material material
	{
		get
		{
			return GetComponent<MeshRenderer>().material;
		}
	}

	/// <summary>
	/// 2D values recorded at drag start; scaling works from these rather than the current values,
	/// so the size is measured against the start of the drag.
	/// </summary>
	private Vector2 anchoredPosAtDrag;
	private Vector2 sizeDeltaAtDrag;
	private Vector2 mousePositionAtDrag;

	public float RotationSnap3D = 15.0f;
	public float PositionSnap3D = 0.1f;
	public float ScaleSnap3D = 0.1f;

	/// <summary>
	/// Accumulate every step since StartDrag; these totals are what gets snapped while LeftAlt is
	/// held.
	/// </summary>
	private Vector3 _proxyPosition;
	private Vector3 _proxyRotation;
	private Vector3 _proxyScale;

	private WidgetBase selectedWidget
	{
		get
		{
			return StageManager.instance.selectedWidget;
		}
	}

	void Start()
	{
		// Gives the handle its own copy of the material, so the alpha changes below affect only
		// this handle.
		var mr = GetComponent<MeshRenderer> ();
		if (mr != null)
			mr.material = new Material (GetComponent<MeshRenderer> ().sharedMaterial);
	}

	void Update ()
	{
		if (shouldWork)
		{
			ChangeUnits();
		}
		if (isForwardVector)
		{
			// Requires a selected widget for every frame this handle exists.
			transform.rotation = selectedWidget.transform.rotation;
			axisOfEffect = selectedWidget.transform.forward;
		}
		Debug.DrawLine(transform.position, transform.position + transform.forward * 5);
	}

	public void StartDrag()
	{
		_proxyRotation = selectedWidget.transform.localEulerAngles;
		_proxyPosition = selectedWidget.transform.position;
		_proxyScale = selectedWidget.transform.localScale;

		shouldWork = true;
		GizmoManager.instance.SetActiveGizmoVector(this);

		if (selectedWidget.is3D() == false)
		{
			anchoredPosAtDrag = selectedWidget.GetComponent<RectTransform>().anchoredPosition;
			sizeDeltaAtDrag = selectedWidget.GetComponent<RectTransform>().sizeDelta;
			mousePositionAtDrag = StageManager.instance.mousePositionStageSpace;
		}
		else
		{
			// A 3D handle becomes fully opaque while dragged; StopDrag sets it back to 0.25 for
			// the forward handle and 0.5 otherwise.
			Color color = GetComponent<MeshRenderer>().material.GetColor("_Color");
			color.a = 1f;
			GetComponent<MeshRenderer>().material.SetColor("_Color", color);
		}
	}

	public void StopDrag()
	{
		shouldWork = false;
		GizmoManager.instance.SetActiveGizmoVector(null);

		// Records one entry holding the single edited widget.
		WidgetHistory widgetHistory = new WidgetHistory();
		widgetHistory.AddWidget(selectedWidget);

		HistoryManager.instance.SaveWidgetHistory(widgetHistory, false);

		if (selectedWidget.is3D())
		{
			Color color = GetComponent<MeshRenderer>().material.GetColor("_Color");
			color.a = (isForwardVector ? 0.25f : 0.5f);
			GetComponent<MeshRenderer>().material.SetColor("_Color", color);
		}
	}

	public void ChangeUnits()
	{
		float axisX = Input.GetAxis("Mouse X");
		float axisY = Input.GetAxis("Mouse Y");

		// Stays 0, which freezes 3D edits, if gizmoType matches none of the three modes.
		float modifier = 0f;
		if (GizmoManager.instance.gizmoType == GizmoType.Translation)
		{
			modifier = GizmoManager.instance.translateModifier;
		}
		if (GizmoManager.instance.gizmoType == GizmoType.Rotation)
		{
			modifier = GizmoManager.instance.rotateModifier;
		}
		if (GizmoManager.instance.gizmoType == GizmoType.Scale)
		{
			modifier = GizmoManager.instance.scaleModifier;
		}

		// Only the 3D path uses these steps; the 2D path reads the mouse position directly.
		Vector3 vectorStepX = axisOfEffect * axisX;
		Vector3 vectorStepY = axisOfEffect * axisY;

		if (selectedWidget.is3D())
		{
			ChangeUnits3D(vectorStepX * modifier, vectorStepY * modifier);
		}
		else
		{
			ChangeUnits2D(vectorStepX, vectorStepY);
		}
	}

	private void ChangeUnits2D(Vector3 vectorStepX, Vector3 vectorStepY)
	{
		Vector3 mousePosition = StageManager.instance.mousePositionStageSpace;
		Vector2 distanceFrom2DObjectToMouse = GizmoManager.instance.distanceFrom2DObjectToMouse;
		Vector2 axisOfEffect = new Vector2(this.axisOfEffect.x, this.axisOfEffect.y);

		Vector2 mouseToStageSpace = new Vector2(mousePosition.x, mousePosition.y);
		RectTransform rectTransform = selectedWidget.GetComponent<RectTransform>();

		Vector2 distanceFromMouseToClickPosition = mouseToStageSpace - mousePositionAtDrag;

		switch (gizmoType)
		{
			case GizmoType.Translation:

				// Axis (1,1) moves freely; a single-axis handle locks the other coordinate to the
				// widget's current anchored position and drops the offset on that axis.
				if (this.axisOfEffect.x != 1 || this.axisOfEffect.y != 1)
				{
					if (this.axisOfEffect.x != 0)
					{
						distanceFrom2DObjectToMouse.y = 0;
						mousePosition.y = selectedWidget.GetComponent<RectTransform>().anchoredPosition.y;
					}
					if (this.axisOfEffect.y != 0)
					{
						distanceFrom2DObjectToMouse.x = 0;
						mousePosition.x = selectedWidget.GetComponent<RectTransform>().anchoredPosition.x;
					}
				}

				Vector3 newPosition = (new Vector2(mousePosition.x, mousePosition.y) + distanceFrom2DObjectToMouse);

				selectedWidget.transformObject.UpdatePosition(newPosition, true);

				break;
			case GizmoType.Rotation:
				// Angle from the widget's screen position to the mouse, shifted by -90 so that the
				// mouse straight above gives 0; z = -1 handles add 180. Negatives are wrapped, for
				// example mouse straight below gives -90 - 90 = -180, stored as 180.
				Vector3 rotationDiff = Input.mousePosition - selectedWidget.GetComponent<RectTransform>().position;
				float radAngle = Mathf.Atan2(rotationDiff.y, rotationDiff.x);
				float degAngle = radAngle * Mathf.Rad2Deg;

				degAngle += this.axisOfEffect.z != -1 ? 0 : 180f;

				Vector3 newRotation = selectedWidget.GetComponent<RectTransform>().localEulerAngles;
				newRotation.z = degAngle - 90;

				if (newRotation.z < 0)
				{
					newRotation.z = 360 + newRotation.z;
				}
				
				selectedWidget.transformObject.UpdateRotation(newRotation, true);

				break;
			case GizmoType.Scale:
				// Example: start size (100,50), axis (1,0), mouse moved +20 in x. Half size
				// (50,25) plus half the travel gives (60,·); y is then reset to 25, so the size
				// becomes (120,50) and the centre moves +10. The centre shifts by half the travel
				// and the size grows by the full travel.
				Vector2 halfSizeDelta = sizeDeltaAtDrag / 2f;

				Vector2 sizeVectorDiff = (Vector2.Scale(halfSizeDelta, axisOfEffect) + (distanceFromMouseToClickPosition / 2f));

				Vector2 offset = anchoredPosAtDrag - Vector2.Scale(halfSizeDelta, axisOfEffect);
				Vector2 newPosAABB = offset + sizeVectorDiff;

				if (this.axisOfEffect.x == 0)
				{
					newPosAABB.x = anchoredPosAtDrag.x;
					sizeVectorDiff.x = sizeDeltaAtDrag.x / 2f;
				}
				if (this.axisOfEffect.y == 0)
				{
					newPosAABB.y = anchoredPosAtDrag.y;
					sizeVectorDiff.y = sizeDeltaAtDrag.y / 2f;
				}

				// Absolute values keep the size positive when the drag crosses the opposite edge.
				sizeVectorDiff.x = Mathf.Abs(sizeVectorDiff.x);
				sizeVectorDiff.y = Mathf.Abs(sizeVectorDiff.y);
				
				selectedWidget.transformObject.UpdatePosition(newPosAABB, true);
				rectTransform.sizeDelta = sizeVectorDiff * 2f;
				selectedWidget.transformObject.UpdateScale(new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y), true);
				break;
		}
	}

	private void ChangeUnits3D(Vector3 vectorStepX, Vector3 vectorStepY)
	{
		float additionalModifier = 0.4f;

		// The sign depends on whether the handle points along the camera's right or up axis, so
		// the mouse direction matches the direction the handle shows on screen.
		float sideAdjustmentX = Vector3.Dot(transform.forward, GizmoManager.instance.gizmoCamera.transform.right);
		sideAdjustmentX = sideAdjustmentX > 0 ? 1 : -1;

		float sideAdjustmentY = Vector3.Dot(transform.forward, GizmoManager.instance.gizmoCamera.transform.up);
		sideAdjustmentY = sideAdjustmentY > 0 ? 1 : -1;

		// In the top view the Y handle's vertical sign is inverted.
		if (axisOfEffect.y == 1 && StageManager.instance.cameraControlerManager.lookAtMode == CameraControlManager.CameraLookAtMode.top)
		{
			sideAdjustmentY = sideAdjustmentY * -1;
		}

		bool doSnap = Input.GetKey(KeyCode.LeftAlt);

		switch (GizmoManager.instance.gizmoType)
		{
			case GizmoType.Translation:
				vectorStepX = vectorStepX * sideAdjustmentX * additionalModifier;
				vectorStepY = vectorStepY * sideAdjustmentY * additionalModifier;

				Vector3 newStepVector = vectorStepX + vectorStepY;
				if (GizmoManager.instance.isLocal)
				{
					// In local mode the step is turned from widget-local into world axes.
					newStepVector = selectedWidget.transform.TransformDirection(newStepVector);
				}
					
				_proxyPosition += newStepVector;

				Vector3 newPosition = selectedWidget.transform.localPosition + newStepVector;

				// With snapping, the position becomes the snapped accumulated total; otherwise it
				// is the step added to the current local position.
				selectedWidget.transformObject.UpdatePosition(doSnap ? Utilities.SnapVector3(_proxyPosition, PositionSnap3D) : newPosition, true);

				GizmoManager.instance.SetGizmoRotationMode(GizmoManager.instance.isLocal);
				break;
			case GizmoType.Rotation:
				vectorStepX = vectorStepX * sideAdjustmentX;
				vectorStepY = vectorStepY * sideAdjustmentY;

				Vector3 newRotationVector = vectorStepX + vectorStepY;
				// The rotation is applied at once; UpdateRotation then receives the resulting
				// local angles, or the snapped proxy total.
				selectedWidget.transform.Rotate(newRotationVector, GizmoManager.instance.isLocal ? Space.Self : Space.World);

				_proxyRotation += newRotationVector;

				selectedWidget.transformObject.UpdateRotation(doSnap ? Utilities.SnapVector3(_proxyRotation, RotationSnap3D) : selectedWidget.transform.localEulerAngles, true);

				GizmoManager.instance.SetGizmoRotationMode(GizmoManager.instance.isLocal);
				break;
			case GizmoType.Scale:
				vectorStepX = vectorStepX * sideAdjustmentX;
				vectorStepY = vectorStepY * sideAdjustmentY;

				Vector3 oldScale = selectedWidget.transform.localScale;
				// Scaling is proportional: half the step times the current scale. For example a
				// scale of 2 with an x step of 0.1 adds 0.5·0.1·2 = 0.1, giving 2.1.
				Vector3 stepVector = 0.5f * (vectorStepX + vectorStepY);
				_proxyScale += Vector3.Scale(_proxyScale, stepVector);

				Vector3 newScale = selectedWidget.transform.localScale + Vector3.Scale(oldScale, stepVector);

				selectedWidget.transformObject.UpdateScale(doSnap ? Utilities.SnapVector3(_proxyScale, ScaleSnap3D) : newScale, true);
				break;
		}
	}
}
