/*
 * Compares the two raw socket strings and sends the chain down the yes or no branch through
 * chosenSelector.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class CompareObjectsType : BasicAction
    {
        private const string OBJECT_1 = "Object 1";
        private const string OBJECT_2 = "Object 2";
        
        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string object1 = parameters.GetSocketData(OBJECT_1);
            string object2 = parameters.GetSocketData(OBJECT_2);

            Console.Log("Comparing " + object1 + " and " + object2, this);

            // This is plain case-sensitive string equality and does not resolve the values to
            // scene objects. Identical strings pick "y" and anything else picks "n". Two null
            // values also count as equal.
            if (object1 == object2)
            {
                chosenSelector = "y";
            }
            else
            {
                chosenSelector = "n";
            }

            DoNext(mainEvent);
        }       
    }
}
