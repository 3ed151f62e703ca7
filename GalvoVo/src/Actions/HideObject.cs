/*
 * Hides every object matched by the Target socket through its BasicObject and continues.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class HideObject : BasicAction
    {
        private const string OBJECT = "Target";

        private GameObject[]   _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string object_id = parameters.GetSocketData(OBJECT, parentCondition);

            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);

            if (_targetObjects != null)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // Visibility is passed as the string "false"; ShowObject passes "true" to the
                    // same method.
                    _targetObjects[i].GetComponent<BasicObject>().SetVisibilty("false");
                }
            }

            DoNext(mainEvent);
        }
    }
}
