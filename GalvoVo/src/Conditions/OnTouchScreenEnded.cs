/*
 * Runs DoAction once when the mouse button is released with no touches active, or when the newest
 * touch ends, storing the release screen position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Performs an action on touch ended and on touch screen
	/// </summary>
	public class OnTouchScreenEnded : BasicCondition
	{
		const string POSITION = "Position";

		public override bool MonitorCondition()
		{
			if (Input.GetMouseButtonUp (0) && Input.touchCount == 0) {
				parameters.SetSocketData (POSITION, Input.mousePosition.ToString (), null);
				return DoAction ();
			}

			if (Input.touchCount > 0 && Input.touches [Input.touchCount - 1].phase == TouchPhase.Ended) {
				// The Vector2 touch position is cast to Vector3 so its text has three components,
				// like the mouse position.
				parameters.SetSocketData (POSITION, ((Vector3)Input.touches [Input.touchCount - 1].position).ToString (), null);
				return DoAction ();
			}

			return false;
		}
	}
}
