/*
 * Starts Unity location services unless the user has disabled them, and continues the chain either
 * way.
 */
namespace GalvoVo.Actions
{
	using UnityEngine;

	public class StartLocationServices : BasicAction
	{
		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			// Start is still called when the user has disabled location but the service already
			// reports Running.
			if (!Input.location.isEnabledByUser && Input.location.status != LocationServiceStatus.Running) {
				Console.Log ("Location services are disabled by the user", this, LogLevel.Engine);
			} else {
				Input.location.Start ();
			}

			DoNext (mainEvent);
		}
	}
}
