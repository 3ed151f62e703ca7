/*
 * Parses the Text socket as a float and writes the parsed value back as text into the Number
 * socket.
 */
namespace GalvoVo.Actions
{
	public class TextToNumber : BasicAction
	{
		private const string OBJECT = "Text";
		private const string RESULT = "Number";

		public override void DoAction(BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);

			string text = parameters.GetSocketData (OBJECT);

			float result;

			// When parsing fails, TryParse leaves result at 0, so "abc" is logged and "0" is
			// written.
			if (!float.TryParse (text, out result))
			{
				Console.Log ("Bad number " + text, this, LogLevel.Everything);
			}

			parameters.SetSocketData (RESULT, result.ToString ());

			DoNext (mainEvent);
		}
	}
}
