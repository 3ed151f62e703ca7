using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

namespace GalvoVo.Actions
{
	/// <summary>
	/// Parses the "State" socket as a boolean, passes it to SetCursorActivation on the camera from
	/// CameraUtilities.GetCamera, and then continues with DoNext on mainEvent.
	/// </summary>
	public class SetCursorActivation : BasicAction
	{
		const string FLAG = "State";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			bool pNewState = Expressions.StringToBool(parameters.GetSocketData (FLAG, null));

			CameraUtilities.GetCamera().SetCursorActivation(pNewState);

			DoNext (mainEvent);
		}
	}
}
