/*
 * Stops Unity location services and then continues the main event chain.
 */
namespace GalvoVo.Actions
{
	using UnityEngine;

	public class StopLocationServices : BasicAction
	{
		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			Input.location.Stop ();

			DoNext (mainEvent);
		}
	}
}
