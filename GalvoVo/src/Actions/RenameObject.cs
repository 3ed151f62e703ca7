/*
 * Renames every object matched by the Target socket to the value of the Name socket, then
 * continues.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class RenameObject : BasicAction
    {
        private const string OBJECT = "Target";
        private const string NAME   = "Name";

        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string name = parameters.GetSocketData(NAME);

            string object_id = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);

            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    Console.Log("Renaming object Object " + _targetObjects[i].name + " to " + name, this);
                    // All matches receive the same name, so a later search by name, such as
                    // GetObjectByName, finds whichever of them it reaches first.
                    _targetObjects[i].name = name;
                }
            }

            DoNext(mainEvent);
        }
    }
}
