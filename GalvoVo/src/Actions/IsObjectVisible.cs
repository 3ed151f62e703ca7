/*
 * Branches "y" or "n" on the isVisible flag of the BasicObject on the first object matched by the
 * Object socket.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class IsObjectVisible : BasicAction
    {
        private const string SOURCE = "Object";

        private GameObject[]   _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);
            
            string object_id = parameters.GetSocketData(SOURCE, parentCondition);

            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                bool visibility = _targetObjects[0].GetComponent<BasicObject>().isVisible;
                if (visibility == true)
                {
                    chosenSelector = "y";
                }
                else
                {
                    chosenSelector = "n";
                }

                // Returns early so the fallback below can't overwrite the chosen branch. When no
                // object matched, the selector falls back to "n".
                DoNext(mainEvent);
                return;
            }

            chosenSelector = "n";

            DoNext(mainEvent);
        }
    }
}
