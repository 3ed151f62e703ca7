/*
 * Copies the Flag input socket's value unchanged into the Text output socket, then continues along
 * the main event chain.
 */
namespace GalvoVo.Actions
{
	public class FlagToText : BasicAction
	{
		#region Inputs
		private const string OBJECT = "Flag";
		#endregion

		#region Outputs
		private const string RESULT = "Text";
		#endregion

		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			parameters.SetSocketData (RESULT, parameters.GetSocketData (OBJECT));

			DoNext (mainEvent);
		}
	}
}
