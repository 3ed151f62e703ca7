/*
 * Filters touch-pad events by the TouchPhase socket. On a match it stores the controller index and
 * the pad coordinates as separate X and Y sockets, then runs DoAction.
 */
using UnityEngine;

using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Runs when the controller touch-pad is touched
	/// </summary>
	public class OnViveControllerTouch : BasicCondition
	{
		#region Constants
		const string CONTROLLER = "ControllerIndex";
		const string PHASE = "TouchPhase";
		const string X = "X";
		const string Y = "Y";
		#endregion

		#region Init Methods
		public override void InitCondition ()
		{
			base.InitCondition ();
		}
		#endregion

		#region API functions
		public override bool RunEvent (BasicObject sender, object data1 = null, bool data2 = false)
		{
			// Field order here is controller, x, y, phase, so the phase is field 3; e.g.
			// "1,0.25,-0.5,Moved" gives X "0.25", Y "-0.5" and phase "Moved".
			string[] parts = data1.ToString ().Split (","[0]);

			string phase = parameters.GetSocketData (PHASE);
			string currPhase = parts [3];
			if (phase.ToLower() == currPhase.ToLower()) {
				parameters.SetSocketData (CONTROLLER, parts [0], this);
				parameters.SetSocketData (X, parts [1], this);
				parameters.SetSocketData (Y, parts [2], this);

				return DoAction ();
			}

			return false;
		}
		#endregion
	}
}
