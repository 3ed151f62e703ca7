/*
 * Writes the current location service status enum name, such as Running or Stopped, into the
 * Status socket.
 */
namespace GalvoVo.Actions
{
	using UnityEngine;

	public class GetLocationServicesStatus : BasicAction
	{
		private const string STATUS = "Status";

		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			parameters.SetSocketData (STATUS, Input.location.status.ToString ());

			DoNext (mainEvent);
		}
	}
}
