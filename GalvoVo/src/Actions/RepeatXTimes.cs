/*
 * Loop node. It runs the mainEvent chain "Repeat" times after rounding, writing the 0-based pass
 * number to "Index" before each pass.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class RepeatXTimes : BasicAction
    {
        #region inputs
        private const string REPEAT = "Repeat";
        private const string INDEX = "Index";
        private const string BREAK = "Break";
        #endregion

        #region outputs
        #endregion

        private int _repeat = 0;
        private bool _break = false;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            _repeat = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(REPEAT)));
            _break = false;

            // Zero or negative counts run no passes. For example, "2.6" rounds to 3 passes with
            // Index 0, 1 and 2.
            for (int i = 0; i < _repeat; i++)
            {
                // "Break" is reread before every pass, so a value changed during one pass is seen
                // before the next. Once it is true, the method returns and no further passes run.
                _break = Expressions.StringToBool(parameters.GetSocketData(BREAK));
                if (_break)
                    return;

                parameters.SetSocketData(INDEX, i.ToString());
                DoNext(mainEvent);
            }
        }
    }
}
