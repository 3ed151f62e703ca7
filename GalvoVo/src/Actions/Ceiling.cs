/*
 * Rounds the Number socket up to the next whole number, writes it to Result and continues.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class Ceiling : BasicAction
    {
        private const string NUMBER = "Number";
        private const string SET    = "Result";

        /// <summary>
        /// Keeps the last parsed value between runs, so an empty Number socket reuses it; it is
        /// zero before the first parse.
        /// </summary>
        private float _a;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string number = string.Empty;
            number = parameters.GetSocketData(NUMBER);
            if (!string.IsNullOrEmpty(number))
            {
                _a = Expressions.StringToFloat(number);
            }

            // Rounds toward positive infinity: 2.1 gives 3 and -1.5 gives -1.
            float r = Mathf.Ceil(_a);

            parameters.SetSocketData(SET, r.ToString());

            DoNext(mainEvent);
        }
    }
}
