/*
 * Runs its action only when both the event's button name and its phase match the configured
 * sockets, ignoring case. It then stores the controller index and pressure from the event;
 * otherwise it returns false.
 */
using UnityEngine;

using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Runs when a specific Xbox One controller button is pressed
	/// </summary>
	public class OnXboxOneButton : BasicCondition
	{
		#region Constants
		const string CONTROLLER = "ControllerIndex";
		const string BUTTON = "ButtonName";
		const string PHASE = "ButtonPhase";
		const string NUMBER = "Pressure";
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
			// Needs at least four fields (controller, button, phase, pressure); e.g. "1,B,Up,0" is
			// compared as button "B" and phase "Up".
			string[] parts = data1.ToString ().Split (","[0]);
			
			string currButton = parameters.GetSocketData (BUTTON);
			string phase = parameters.GetSocketData (PHASE);

			string button = parts [1];
			string currPhase = parts [2];
			if (currButton.ToLower () == button.ToLower () && phase.ToLower () == currPhase.ToLower()) {
				parameters.SetSocketData (CONTROLLER, parts [0], this);
				parameters.SetSocketData (NUMBER, parts [3], this);
				
				return DoAction ();
			}
			
			return false;
		}
		#endregion
	}
}
