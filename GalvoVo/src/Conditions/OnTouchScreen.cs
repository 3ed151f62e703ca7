/*
 * Runs DoAction every frame the screen is held by the mouse or by a newest touch that began or
 * moved. It passes the mouse position and how long the hold has lasted. The timer resets on mouse
 * release or when the newest touch ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Performs an action on touch and drag screen
	/// </summary>
	public class OnTouchScreen : BasicCondition
	{
		const string POSITION = "Position";
		const string TIME = "Time";

		float _currentLookTime;

		public override bool MonitorCondition()
		{
			// The reset comes before the hold checks, so a new hold always starts counting from
			// zero.
			if ((Input.GetMouseButtonUp (0) && Input.touchCount == 0) || (Input.touchCount > 0 && Input.touches [Input.touchCount - 1].phase == TouchPhase.Ended)) {
				_currentLookTime = 0;
			}

			// To catch out mouse events
			if (Input.GetMouseButton (0) && Input.touchCount == 0) {
				parameters.SetSocketData (POSITION, Input.mousePosition.ToString (), null);
				// Time is written before this frame's delta is added, so the first held frame
				// reports 0; at 0.02 s per frame it then reads 0.02, 0.04 and so on.
				parameters.SetSocketData (TIME, _currentLookTime.ToString (), null);

				_currentLookTime += Time.deltaTime;
				return DoAction ();
			}
			
			// To catch any touches
			if (Input.touchCount > 0) {
				if (Input.touches [Input.touchCount - 1].phase == TouchPhase.Began || Input.touches [Input.touchCount - 1].phase == TouchPhase.Moved) {
					parameters.SetSocketData (POSITION, Input.mousePosition.ToString (), null);
					parameters.SetSocketData (TIME, _currentLookTime.ToString (), null);

					_currentLookTime += Time.deltaTime;
					return DoAction ();
				}
			}

			return false;
		}
	}
}
