/*
 * Runs its action for any controller button event whose phase matches the ButtonPhase socket,
 * ignoring case. RunEvent splits the comma-separated event text and, on a match, copies the
 * controller index, button, pressure and controller type into their sockets before returning
 * DoAction's result.
 */
using UnityEngine;

using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Runs when any controller button happens
	/// </summary>
	public class OnControllerAnyButton : BasicCondition
	{
		#region Constants
		const string CONTROLLER = "ControllerIndex";
		const string TYPE = "ControllerType";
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
			// Fields are controller, button, phase, pressure, type, so data1 must be non-null with
			// at least five fields; e.g. "0,Trigger,Down,0.5,Gamepad" gives phase "Down", which
			// matches a socket value of "down".
			string[] parts = data1.ToString ().Split (","[0]);

			string phase = parameters.GetSocketData (PHASE);
			string currPhase = parts [2];
			if (phase.ToLower () == currPhase.ToLower ()) {
				parameters.SetSocketData (CONTROLLER, parts [0], this);
				parameters.SetSocketData (BUTTON, parts [1], this);
				parameters.SetSocketData (NUMBER, parts [3], this);
				parameters.SetSocketData (TYPE, parts [4], this);
				
				return DoAction ();
			}
			
			return false;
		}
		#endregion
	}
}
