/*
 * Searches every registered scene object for an exact name match. It publishes the first match's
 * id in Result and reports in Exists whether one was found.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetObjectByName : BasicAction
    {
        private const string NAME    = "Name";
        private const string RESULT   = "Result";
        private const string EXISTS   = "Exists";

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            bool check = false;

            string name = parameters.GetSocketData(NAME);

            // The two dictionary levels are walked in their enumeration order, so when several
            // objects share the name, the first one enumerated wins.
            foreach (var sceneObjects in PlatformManager.instance.basicObjects.Values)
            {
                foreach (var obj in sceneObjects.Values)
                {
                    if (obj.gameObject.name == name)
                    {
                        check = true;
                        LogicUtilities.AddReferencedObject(parentCondition, obj.gameObject);
                        parameters.SetSocketData(RESULT, obj.objectId, parentCondition);
                        break;
                    }
                }

                // The inner break leaves only the inner loop; this check stops the outer loop as
                // well.
                if (check)
                {
                    break;
                }
            }

            // Written as "True" or "False". On a miss, Result is not touched and may still hold an
            // earlier id.
            parameters.SetSocketData(EXISTS, check.ToString(), parentCondition);

            DoNext(mainEvent);
        }
    }
}
