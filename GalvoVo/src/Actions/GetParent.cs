/*
 * Finds the first object from the "Child" socket whose direct transform parent carries a
 * BasicObject. It adds that parent to the condition's referenced objects and writes its objectId
 * to "Parant". "Result" records whether such a parent was found, then control continues along
 * mainEvent.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class GetParent : BasicAction
    {
        #region inputs
        private const string INPUT = "Child";
        #endregion

        #region outputs

        private const string OUTPUT = "Parant";
        private const string RESULT = "Result";
        #endregion

        private bool _result;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            _result = false;
            string _inputCollection = parameters.GetSocketData(INPUT, parentCondition);
            GameObject[] _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);


            if (_targetObjects != null && _targetObjects.Length > 0)
            {
                for (int i = 0; i < _targetObjects.Length; i++)
                {
                    // Only the immediate parent is checked, and grandparents are never searched. A
                    // child at the root, or with a parent lacking BasicObject, is skipped and the
                    // next child is tried.
                    if (_targetObjects[i].transform.parent != null)
                    {
                        BasicObject o = _targetObjects[i].transform.parent.GetComponent<BasicObject>();
                        if (o != null)
                        {
                            _result = true;
                            LogicUtilities.AddReferencedObject(parentCondition, o.gameObject);
                            parameters.SetSocketData(OUTPUT, o.objectId, parentCondition);
                            // Stops at the first hit, so with children A and B under different
                            // parents only A's parent is reported.
                            break;
                        }
                    }
                }
            }

            parameters.SetSocketData(RESULT, _result.ToString());
            DoNext(mainEvent);
        }
    }
}
