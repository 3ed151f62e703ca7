/*
 * Writes the name of the first object matched by the Source socket to the Text socket, or an empty
 * string when the lookup returns null.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetObjectName : BasicAction
    {
        private const string OBJECT = "Source";
        private const string TEXT   = "Text";

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string objectId = parameters.GetSocketData(OBJECT, parentCondition);

            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectId);

            if (_targetObjects != null)
            {
                // Only the first match is referenced in the condition and named, however many
                // objects matched.
                LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[0]);
               
                parameters.SetSocketData(TEXT, _targetObjects[0].name);
            }
            else
            {
                parameters.SetSocketData(TEXT, "");
            }

            DoNext(mainEvent);
        }
    }
}
