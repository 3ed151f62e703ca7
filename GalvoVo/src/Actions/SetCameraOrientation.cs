/*
 * Reads a vector from the "Angles" socket and, when it parses, applies it as the orientation of
 * the camera returned by CameraUtilities.GetCamera, then continues with DoNext on mainEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

namespace GalvoVo.Actions
{
	public class SetCameraOrientation : BasicAction
	{
		const string INPUT = "Angles";
	
		Vector3? _newOrientation = null;

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string pVector = parameters.GetSocketData (INPUT, null);

			_newOrientation = Expressions.StringToVector3 (pVector);
				
			// An unparsable value leaves the camera unchanged, but the flow still continues.
			if (_newOrientation != null) {
				CameraUtilities.GetCamera().SetOrientation(_newOrientation.Value);
			}
			DoNext (mainEvent);
		}
	}
}
