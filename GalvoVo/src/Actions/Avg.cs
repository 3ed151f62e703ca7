/*
 * Averages the numbers read from the Number_a and Number_b sockets, writes the mean as text to the
 * Result socket and continues the chain.
 */
using GalvoVo;

namespace GalvoVo.Actions
{
    public class Avg : BasicAction
    {
        private const string NUMBERA = "Number_a";
        private const string NUMBERB = "Number_b";
        private const string SET = "Result";

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            float x = Expressions.StringToFloat(parameters.GetSocketData(NUMBERA));
            float y = Expressions.StringToFloat(parameters.GetSocketData(NUMBERB));

            // Halves the sum, so inputs 3 and 8 give 5.5.
            float avg = (x + y) / 2f;

            parameters.SetSocketData(SET, avg.ToString());

            DoNext(mainEvent);
        }
    }
}
