/*
 * Parses the "Position" socket as a vector and, when parsing succeeds, moves the camera from
 * CameraUtilities.GetCamera there, then continues with DoNext on mainEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

namespace GalvoVo.Actions
{
	public class SetCameraPosition : BasicAction
	{
		const string INPUT = "Position";

		Vector3? _newPosition = null;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string pVector = parameters.GetSocketData (INPUT, null);

			_newPosition = Expressions.StringToVector3 (pVector);
				
			// A null parse result skips the move without stopping the flow.
			if (_newPosition != null) {
				CameraUtilities.GetCamera().SetPosition(_newPosition.Value);
			}
			DoNext (mainEvent);
		}
	}
}
