/*
 * Reacts to collision events whose phase matches a phase read once during initialization. RunEvent
 * stores the controller index and object field from the comma-separated event text, then runs
 * DoAction.
 */
using UnityEngine;

using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Runs when collider / Physics collide happens
	/// </summary>
	public class OnControllerCollision : BasicCondition
	{
		#region Constants
		const string CONTROLLER = "ControllerIndex";
		const string OBJECT = "Object";
		const string PHASE = "Phase";
		#endregion

		#region Variables
		public string expectedPhase;
		#endregion

		#region Init Methods
		public override void InitCondition ()
		{
			base.InitCondition ();

			// The phase is cached here, so InitCondition must run before RunEvent, and later
			// changes to the Phase socket are not seen.
			expectedPhase = parameters.GetSocketData (PHASE);
		}
		#endregion

		#region API functions
		public override bool RunEvent (BasicObject sender, object data1 = null, bool data2 = false)
		{
			string[] parts = data1.ToString ().Split (","[0]);
			
			string phase = parts [2];
			if (expectedPhase.ToLower () == phase.ToLower ()) {
				parameters.SetSocketData (CONTROLLER, parts [0], this);
				parameters.SetSocketData (OBJECT, parts [1], this);
				return DoAction ();
			}
			
			return false;
		}
		#endregion
	}
}
