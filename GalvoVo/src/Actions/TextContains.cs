/*
 * Writes "True" to Result when Source contains LookFor and "False" otherwise. The match is
 * case-sensitive; for example "Hello" with "ell" gives "True", but with "ELL" it gives "False".
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class TextContains : BasicAction 
	{
		private const string SOURCE = "Source";
        private const string LOOKINGFOR	    = "LookFor";
        private const string RESULT	        = "Result";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string source = parameters.GetSocketData(SOURCE);
            string lookingFor = parameters.GetSocketData(LOOKINGFOR);

			bool contains = source.Contains(lookingFor);
			parameters.SetSocketData(RESULT, contains.ToString());

			DoNext (mainEvent);
		}
	}
}
