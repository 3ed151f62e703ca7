/*
 * Stores the controller index and touch position from touch-started data, then runs the actions
 * and returns their result.
 */
using System;

namespace GalvoVo.Conditions
{
	public class OnControllerTouchStarted : BasicCondition
	{
		private const string CONTROLLER = "ControllerIndex";
		private const string VECTOR = "TouchPosition";

		public override void InitCondition ()
		{
			base.InitCondition ();
		}

		public override bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false)
		{
			// Splitting into at most two parts keeps the position intact, so "0,0.3,0.7" stores
			// "0" and "0.3,0.7".
			string[] array = data1.ToString().Split (new char[]{ ',' }, 2);

			parameters.SetSocketData (CONTROLLER, array [0], this);
			parameters.SetSocketData (VECTOR, array [1], this); 

			return DoAction ();
		}
	}
}
