/*
 * Copies the Vector socket's stored text into the Text socket unchanged and continues the main
 * chain.
 */
namespace GalvoVo.Actions
{
	public class VectorToText : BasicAction
	{
		private const string RESULT = "Text";
		private const string OBJECT = "Vector";

		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			parameters.SetSocketData (RESULT, parameters.GetSocketData (OBJECT));

			DoNext (mainEvent);
		}
	}
}
