/*
 * Fires when the mouse button or the newest touch is released over the object whose id is in the
 * Touched socket. MonitorCondition stores the release position and calls Delay.
 * MonitorDelayCondition raycasts from the main camera, picks the first hit object not marked
 * ignoreRaycast and runs DoAction if its id matches. RunEvent handles 2D objects and sets a flag
 * so the following delayed check skips its raycast.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Performs an action on touch release of the given object, using colliders for 3D objects and events for 2D objects
	/// </summary>
	public class OnTouchEnded : BasicCondition
	{
		const string TOUCHED = "Touched";
		const string POSITION = "Position";
		
		RaycastHit[] _hit;

		bool _touched2D;
		Vector3 _touchedPosition;

		public override bool MonitorCondition()
		{
			// The mouse is checked only with zero touches, so touch releases aren't handled twice
			// through mouse state.
			if (Input.GetMouseButtonUp (0) && Input.touchCount == 0) {
				_touchedPosition = Input.mousePosition;

				Delay ();
			} 

			// Only the newest touch's Ended phase counts, which gives one release per finger lift.
			if (Input.touchCount > 0 && Input.touches [Input.touchCount - 1].phase == TouchPhase.Ended) {
				_touchedPosition = Input.touches [Input.touchCount - 1].position;

				Delay ();
			}

			return false;
		}

		public override bool MonitorDelayCondition ()
		{
			// 3D
			if (!_touched2D) {
				if (Camera.main == null) {
					return false;
				}

				_hit = Physics.RaycastAll (Camera.main.ScreenPointToRay (_touchedPosition));
				BasicObject origTouchedObject = null;
				if (_hit != null && _hit.Length > 0) {
					int i;
					// The scan stops at the first hit carrying a BasicObject, or a
					// MeshObjectCollider's parent, that isn't ignoreRaycast. i stays on that hit
					// for the position below. If all candidates are ignored, the last one reaches
					// the check below and is rejected.
					for (i = 0; i < _hit.Length; i++) {
						if (_hit [i].collider.gameObject.GetComponent<BasicObject> () != null) {
							origTouchedObject = _hit [i].collider.gameObject.GetComponent<BasicObject> ();
							if (!origTouchedObject.ignoreRaycast) {
								break;
							}
						}
						else if (_hit [i].collider.gameObject.GetComponent<MeshObjectCollider> () != null) {
							origTouchedObject = _hit [i].collider.gameObject.GetComponent<MeshObjectCollider> ().parentObject;
							if (!origTouchedObject.ignoreRaycast) {
								break;
							}
						}
					}
					if (origTouchedObject != null && !origTouchedObject.ignoreRaycast) {
						string id = parameters.GetSocketData (TOUCHED, this);
						if (origTouchedObject.objectId == id) {
							Console.Log ("Touched 3D object!!", this);

							// Position is the world-space hit point, written as Vector3 text.
							parameters.SetSocketData (POSITION, _hit [i].point.ToString (), null);
							LogicUtilities.AddReferencedObject (this, origTouchedObject.gameObject);
							return DoAction ();
						}
					}
				}
			}
			else {
				// Used to delay the 2D touching
				_touched2D = false;
			}

			return false;
		}

		public override bool RunEvent (BasicObject sender, object data1 = null, bool data2 = false)
		{
			// Setting this flag for every 2D event, even a non-matching one, suppresses the next
			// 3D raycast, so a UI release isn't also treated as a 3D hit.
			_touched2D = true;

			string id = parameters.GetSocketData (TOUCHED, this);
			if (sender.objectId == id) {
				Console.Log ("Touch ended 2D object!!", this);

				parameters.SetSocketData (POSITION, Vector3.zero.ToString (), null);
				LogicUtilities.AddReferencedObject (this, sender.gameObject);
				return DoAction ();
			}

			return false;
		}
	}
}
