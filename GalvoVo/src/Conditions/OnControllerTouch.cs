/*
 * Forwards every touch-pad event without filtering: the controller index and the rest of the event
 * text go into sockets, then DoAction runs.
 */
using UnityEngine;

using UnityEngine.UI;

namespace GalvoVo.Conditions
{
	/// <summary>
	/// Runs when the controller touch-pad is touched
	/// </summary>
	public class OnControllerTouch : BasicCondition
	{
		#region Constants
		private const string CONTROLLER = "ControllerIndex";
		private const string VECTOR = "TouchPosition";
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
			// Limiting the split to two parts keeps any commas inside the position text, e.g.
			// "1,(0.2, 0.5)" gives "1" and "(0.2, 0.5)".
			string[] parts = data1.ToString ().Split (new char[]{ ',' }, 2);

			parameters.SetSocketData (CONTROLLER, parts [0], this);
			parameters.SetSocketData (VECTOR, parts [1], this);

			return DoAction ();
		}
		#endregion
	}
}
