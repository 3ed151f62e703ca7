using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Performs an action when a touch on the screen starts, passing the touch position
	/// </summary>
	public class OnTouchScreenStarted : BasicCondition
	{
		const string POSITION = "Position";

		public override bool MonitorCondition()
		{
			// Mouse clicks count only with no touches active, so a touch never fires both
			// branches.
			if (Input.GetMouseButtonDown (0) && Input.touchCount == 0) {
				parameters.SetSocketData (POSITION, Input.mousePosition.ToString(), null);
				return DoAction ();
			}

			// Checks just the last touch. Casting to Vector3 makes the string match the mouse
			// branch's format.
			if (Input.touchCount > 0 && Input.touches [Input.touchCount - 1].phase == TouchPhase.Began) {
				parameters.SetSocketData (POSITION, ((Vector3)Input.touches [Input.touchCount - 1].position).ToString(), null);
				return DoAction ();
			}

			return false;
		}
	}
}
