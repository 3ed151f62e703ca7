/*
 * Writes the Unity device identifier into the DeviceId socket when it is non-empty; otherwise it
 * logs an error and writes nothing, and the chain continues either way.
 */
namespace GalvoVo.Actions
{
	using UnityEngine;

	public class GetDeviceId : BasicAction
	{
		private const string ID = "DeviceId";

		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			if (!string.IsNullOrEmpty (SystemInfo.deviceUniqueIdentifier)) {
				parameters.SetSocketData (ID, SystemInfo.deviceUniqueIdentifier);
			} else {
				Console.LogError ("Could not get device id", this);
			}

			DoNext (mainEvent);
		}
	}
}
