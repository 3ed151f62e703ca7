/*
 * Absolute-value node. It parses "Number" as a float, writes Mathf.Abs of it to "Result" as text,
 * then continues along mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class Abs : BasicAction
    {
        #region inputs
        private const string NUMBER = "Number";
        #endregion

        #region outputs
        private const string SET = "Result";
        #endregion

        private float _a;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

			string temp = string.Empty;

			temp = parameters.GetSocketData(NUMBER);
			// An empty or null input skips parsing, so _a keeps its value from the previous run,
			// or 0 on the first. For example, -3.5 followed by an empty input yields 3.5 again.
			if(!string.IsNullOrEmpty(temp))
			{
				_a = Expressions.StringToFloat(temp);
			}

			float result = Mathf.Abs(_a);

			parameters.SetSocketData(SET, result.ToString());
			
			DoNext(mainEvent);
        }
    }
}
