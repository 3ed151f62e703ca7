/*
 * Searches the first object resolved from "Object" for a descendant whose name matches
 * "SubObjectName", ignoring case. A found child gets a BasicObject component if it lacks one, is
 * added to the condition's referenced objects, and has its objectId written to "SubObject".
 * "Result" records whether the search succeeded. Every path ends with exactly one
 * DoNext(mainEvent).
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class FindChild : BasicAction
    {
        #region inputs

        private const string INPUT_OBJECT = "Object";
        private const string INPUT_SUB_OBJECT_NAME = "SubObjectName";
        #endregion

        #region outputs
        private const string OUTPUT = "SubObject";
        private const string RESULT = "Result";
        #endregion

        /// <summary>
        /// Reset to false at the start of each run, before any early return writes it.
        /// </summary>
        private bool _result;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            _result = false;
            string _inputCollection = parameters.GetSocketData(INPUT_OBJECT, parentCondition);
            
            string _subName = parameters.GetSocketData(INPUT_SUB_OBJECT_NAME, parentCondition);

            GameObject[] _parentObject = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);
            // With no parent object, "Result" becomes false and "SubObject" is not written.
            if(_parentObject == null || _parentObject.Length <= 0)
            {
                Console.Log("no parent object to search in", this, LogLevel.Everything);
                parameters.SetSocketData(RESULT, _result.ToString());
                DoNext(mainEvent);
                return;
            }


            Transform t = null;
            // Passing true also searches inactive children. The array starts with the parent's own
            // Transform, so a parent whose name matches the target is returned itself.
            Transform[] ts = _parentObject[0].GetComponentsInChildren<Transform>(true);
            foreach (Transform tr in ts)
            {
                // The match ignores case, so "Door" matches a child named "door". The first match
                // in the returned order wins.
                if (tr.gameObject.name.ToLower().Equals(_subName.ToLower()))
                {
                    t = tr;
                    break;
                }
            }

            if (t == null)
            {
                Console.Log("child not found", this, LogLevel.Everything);
                // An empty id is written so the output no longer holds a previous match.
                parameters.SetSocketData(OUTPUT, string.Empty);
                parameters.SetSocketData(RESULT, _result.ToString());
                DoNext(mainEvent);
                return;
            }

            BasicObject bo;
            if (t.GetComponent<BasicObject>() == null)
            {
                // A plain child is turned into a BasicObject with a new GUID as objectId and its
                // instance id, marked as not a prototype, and registered through
                // SceneUtilities.AddObject.
                bo = t.gameObject.AddComponent<BasicObject>();
                bo.objectId = System.Guid.NewGuid().ToString();
                bo.objectInstanceId = t.gameObject.GetInstanceID();
                bo.isPrototype = false;
                SceneUtilities.AddObject(bo);
            }
            else
            {
                bo = t.gameObject.GetComponent<BasicObject>();
            }
            
            Console.Log("child found " + bo.objectId, this, LogLevel.Everything);
            _result = true;
            parameters.SetSocketData(RESULT, _result.ToString());

            //cacheing the reference
            LogicUtilities.AddReferencedObject(parentCondition, bo.gameObject);
            // The id is written with the parent condition, after the object has been added as a
            // referenced object.
            parameters.SetSocketData(OUTPUT, bo.objectId, parentCondition);
            DoNext(mainEvent);
        }
    }
}
