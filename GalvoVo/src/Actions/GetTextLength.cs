/*
 * Writes the character count of Source to the Length socket; for example "hello" gives "5".
 */
using UnityEngine;

namespace GalvoVo.Actions
{
	public class GetTextLength : BasicAction 
	{
		private const string SOURCE = "Source";
        private const string LENGTH = "Length";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string source = parameters.GetSocketData(SOURCE);

			parameters.SetSocketData(LENGTH, source.Length.ToString());

			DoNext (mainEvent);
		}
	}
}
