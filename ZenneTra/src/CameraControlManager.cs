/*
 * Drives the editor camera in two modes: in orbit mode this object acts as a pivot whose rotation
 * swings a child camera held at a local zoom distance, and in wasd mode the camera itself is
 * rotated and flown. Update reads mouse and key input only while isActive holds. A right-drag goes
 * to the orbit or fly handler, the scroll wheel zooms in orbit mode, and a middle-drag pans in
 * wasd mode. The lookAtMode and cameraType setters switch between a remembered free angle and a
 * straight-down view. Initialize must run first to seed those remembered angles and the zoom.
 */
using UnityEngine;
using ZenneTra.Serialization;

public class CameraControlManager : MonoBehaviour {
	public enum CameraLookAtMode { free, top };

	public enum CameraType { orbit, wasd }

	/// <summary>
	/// Last free-mode rotation of the pivot, restored when lookAtMode goes back to free in orbit
	/// mode.
	/// </summary>
	private Vector3 _thisLookAtNonTop;
	/// <summary>
	/// Last free-mode rotation of the camera, restored when lookAtMode goes back to free in wasd
	/// mode.
	/// </summary>
	private Vector3 _camLookAtNonTop;
	private CameraLookAtMode _lookAtMode;
	private CameraType _cameraType;

	/// <summary>
	/// Accumulated orbit pitch and yaw; _OrbitCamera keeps the pitch within 0..90.
	/// </summary>
	private Vector3 _thisRotation;

	[SerializeField]
	private float panModifier = 0.25f;
	private Vector3 _camRotation;
	/// <summary>
	/// Camera's local z offset from the pivot, negative so the camera sits behind it; updated by
	/// ZoomObject and reapplied when switching back to orbit.
	/// </summary>
	private float _cameraZoom;

	public Camera cam;
	public float xModifier;
	public float yModifier;
	public float maxZoom;
	public float minZoom;
	/// <summary>
	/// Set while the right button is held, so isActive stays true when the cursor leaves the stage
	/// in the middle of a drag.
	/// </summary>
	public bool isDragging;
	public float wasdSpeed;

	public virtual bool isActive
	{
		get
		{
			return SceneEditorModule.instance.IsCurrentActiveState() && (StageManager.instance.isMouseInsideStage || isDragging) && PopupManager.instance.isAnyPopupOpen == false;
		}
	}

	public CameraLookAtMode lookAtMode
	{
		get
		{
			return _lookAtMode;
		}
		// In orbit mode the pivot is turned, in wasd mode the camera; top mode forces (90,0,0),
		// which looks straight down.
		set
		{
			_lookAtMode = value;
			
			if (cameraType == CameraType.orbit)
			{
				if (_lookAtMode == CameraLookAtMode.free)
				{
					transform.eulerAngles = _thisLookAtNonTop;
				}
				else
				{
					transform.eulerAngles = new Vector3(90, 0, 0);
				}
			}
			else
			{
				if (_lookAtMode == CameraLookAtMode.free)
				{
					cam.transform.eulerAngles = _camLookAtNonTop;
				}
				else
				{
					cam.transform.eulerAngles = new Vector3(90, 0, 0);
				}
			}
		}
	}

	public CameraType cameraType
	{
		get
		{
			return _cameraType;
		}
		set
		{
			_cameraType = value;
			// Switching to orbit puts the camera back on the pivot's local z axis at the saved
			// zoom with no local rotation; switching to wasd in free mode starts the camera from
			// the orbit angles.
			if (cameraType == CameraType.orbit)
			{
				cam.transform.localPosition = new Vector3(0, 0, _cameraZoom);
				cam.transform.localEulerAngles = Vector3.zero;
			}
			else // wasd
			{
				if (_lookAtMode == CameraLookAtMode.top)
				{
					cam.transform.eulerAngles = new Vector3(90, 0, 0);
				}
				else
				{
					_camRotation = _thisRotation;
					cam.transform.eulerAngles = _camRotation;
				}
			}
		}
	}

	public void Initialize()
	{
		_thisRotation = new Vector3(45, 0, 0);

		_thisLookAtNonTop = new Vector3(45, 0, 0);
		_camLookAtNonTop = _thisLookAtNonTop;

		_cameraZoom = -3;
		transform.eulerAngles = _thisRotation;
		cam.transform.eulerAngles = _camLookAtNonTop;
		cam.transform.localPosition = new Vector3(0, 0, _cameraZoom);

		transform.localPosition = Vector3.zero;
	}

	// Update is called once per frame
	void Update ()
	{
		if (isActive)
		{
			float rotX = Input.GetAxis("Mouse X") * xModifier;
			// Mouse Y is negated before it is added to the X (pitch) Euler angle.
			float rotY = (Input.GetAxis("Mouse Y") * yModifier) * -1;

			if (Input.GetMouseButton(1) && StageManager.instance.isDraggingToolsetItem == false)
			{
				switch (_cameraType)
				{
					case CameraType.orbit:

						// In top mode the orbit ignores right-drag, so the straight-down view is
						// kept.
						if (_lookAtMode == CameraLookAtMode.free)
						{
							_OrbitCamera(rotX, rotY);
						}
						break;
					case CameraType.wasd:
						_WASD_Camera(rotX, rotY);
						break;
				}

				isDragging = true;
			}
			else
			{
				isDragging = false;
			}

			if (cameraType == CameraType.orbit)
			{
				ZoomObject(cam.gameObject);
			}

			// WASD panning
			if (cameraType == CameraType.wasd && Input.GetMouseButton(2))
			{
				float rotXPan = (Input.GetAxis("Mouse X") * panModifier) * -1;
				float rotYPan = (Input.GetAxis("Mouse Y") * panModifier) * -1;

				// Moves the main camera along its own right and up axes, opposite to the mouse
				// motion.
				Camera.main.transform.Translate(new Vector3(rotXPan, rotYPan, 0), Space.Self);
			}
		}
		
	}

	private void _OrbitCamera(float rotX, float rotY)
	{
		// New pitch is the old pitch plus the vertical delta, for example 45 + 60 = 105, which the
		// clamp cuts to 90.
		float cosX = _thisRotation.x + rotY;

        //Clamp, just in case, to angle limits on X-Axis being between 0 and 90
        cosX = Mathf.Clamp(cosX, 0, 90);

		_thisRotation = new Vector3(cosX, _thisRotation.y + rotX, 0);
		transform.eulerAngles = _thisRotation;

		// Remembered so that setting lookAtMode back to free restores this angle.
		_thisLookAtNonTop = transform.eulerAngles;
	}

	private void _WASD_Camera(float rotX, float rotY)
	{
		float cosX = _camRotation.x + rotY;
		// The fly camera may pitch from straight up (-90) to straight down (90).
		cosX = Mathf.Clamp(cosX, -90, 90);

		if (_lookAtMode == CameraLookAtMode.free)
		{
			_camRotation = new Vector3(cosX, _camRotation.y + rotX, 0);
		}
		else
		{
			// In top mode a drag cannot rotate the view; it stays pinned straight down.
			_camRotation = new Vector3(90, 0, 0);
		}
		cam.transform.eulerAngles = _camRotation;

		_camLookAtNonTop = cam.transform.eulerAngles;

		if(Input.GetAxis("Mouse ScrollWheel") != 0)
		{
			Vector3 camForward = cam.transform.forward;
			// Each scroll tick moves a fixed 0.525 units along the view direction whatever its
			// size, and only while the right button is held, since this method runs only from the
			// drag branch.
			cam.transform.position += camForward * 0.525f * (Input.GetAxis("Mouse ScrollWheel") > 0 ? 1 : -1);
		}

		Vector3 movementVector = Vector3.zero;
		// Free mode moves along the view's forward, right and up axes (Q/E go down/up); top mode
		// uses the camera's up for W/S, which for the (90,0,0) view is world +Z, so movement stays
		// on the ground plane.
		if (_lookAtMode == CameraLookAtMode.free)
		{
			if (Input.GetKey(KeyCode.W))
			{
				movementVector += cam.transform.forward;
			}

			if (Input.GetKey(KeyCode.A))
			{
				movementVector -= cam.transform.right;
			}

			if (Input.GetKey(KeyCode.S))
			{
				movementVector -= cam.transform.forward;
			}

			if (Input.GetKey(KeyCode.D))
			{
				movementVector += cam.transform.right;
			}

			if (Input.GetKey(KeyCode.Q))
			{
				movementVector -= cam.transform.up;
			}

			if (Input.GetKey(KeyCode.E))
			{
				movementVector += cam.transform.up;
			}
		}
		else
		{
			if (Input.GetKey(KeyCode.W))
			{
				movementVector += cam.transform.up;
			}

			if (Input.GetKey(KeyCode.A))
			{
				movementVector -= cam.transform.right;
			}

			if (Input.GetKey(KeyCode.S))
			{
				movementVector -= cam.transform.up;
			}

			if (Input.GetKey(KeyCode.D))
			{
				movementVector += cam.transform.right;
			}
		}

		

		// Direction is scaled by wasdSpeed and frame time and doubled while LeftShift is held; it
		// is not normalized, so W+D moves √2 times as fast as W alone.
		cam.transform.position += (movementVector * wasdSpeed * Time.deltaTime) * (Input.GetKey(KeyCode.LeftShift) == true ? 2 : 1);
	}

	/// <summary>
	/// The zoom step grows with the current distance d = -z: the new d is clamp(d - scroll +
	/// 0.025·d·sign, minZoom, maxZoom). For example z = -3 and scroll 0.1 give 3 - 0.1 - 0.075 =
	/// 2.825, so z = -2.825, provided the bounds allow it.
	/// </summary>
	private void ZoomObject (GameObject obj)
	{
		if (Input.GetAxis ("Mouse ScrollWheel") != 0) {
			Vector3 newPosition = obj.transform.localPosition;

			float inOrOut = -newPosition.z * 0.025f * (Input.GetAxis ("Mouse ScrollWheel") < 0 ? 1 : -1);
			
			newPosition.z = -Mathf.Clamp(-newPosition.z - Input.GetAxis ("Mouse ScrollWheel") + inOrOut, minZoom, maxZoom);

			obj.transform.localPosition = newPosition;

			_cameraZoom = newPosition.z;
		}
	}
}
