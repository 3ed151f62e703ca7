/*
 * Parses the From socket as a color and writes it to To in Unity's RGBA text form with three
 * decimals, such as "RGBA(1.000, 0.000, 0.000, 1.000)".
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions
{

    public class SetColor : BasicAction
    {

        private const string FROM = "From";
        private const string TO = "To";

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            Color color = Expressions.StringToColor(parameters.GetSocketData(FROM, null));
            parameters.SetSocketData(TO, color.ToString("F3"), null);

            DoNext(mainEvent);
        }
    }
}
