/*
 * Replaces every occurrence of From with To in Source and writes the result back into Source
 * itself, not into a separate output socket.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
	public class ReplaceInText : BasicAction 
	{
		private const string SOURCE = "Source";
        private const string FROM = "From";
        private const string TO = "To";

		public override void DoAction (BasicCondition parentCondition)
		{
			base.DoAction (parentCondition);
			string source = parameters.GetSocketData(SOURCE);
            string from = parameters.GetSocketData(FROM);
            string to = parameters.GetSocketData(TO);
            // A null or empty Source or From skips the replacement, because string.Replace rejects
            // an empty search value; for example "aXbX" with X to Y gives "aYbY".
            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(from))
                source = source.Replace(from, to);

            parameters.SetSocketData(SOURCE, source);

			DoNext (mainEvent);
		}
	}
}
