/*
 * Attaches objects to a controller chosen by index. It rounds the "ControllerIndex" socket to an
 * int, scans the ControllerObject components in the scene for a matching controllerIndex, and
 * hands each BasicObject resolved from "Child" to that controller's AttachChildToController.
 * Lookup progress is logged at LogLevel.Everything. Control continues along mainEvent whether or
 * not a controller or object was found.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class AttachChildToController : BasicAction
    {
        #region inputs
        private const string OBJECT = "Child";
        private const string CONTROLLER = "ControllerIndex";
        #endregion

        #region outputs
        #endregion

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            // Mathf.RoundToInt rounds halves to the even integer, so "1.5" and "2.5" both select
            // index 2.
            int _controllerIndex = Mathf.RoundToInt(Expressions.StringToFloat(parameters.GetSocketData(CONTROLLER)));

            // This overload of FindObjectsOfType returns only components on active objects, so a
            // disabled controller cannot be chosen.
            ControllerObject[] _controllers = GameObject.FindObjectsOfType<ControllerObject>();
            ControllerObject _target = null;

            Console.Log("Looking for controller", this, LogLevel.Everything);

            if(_controllers != null && _controllers.Length > 0)
            {
                for(int i = 0 ;i < _controllers.Length; i++)
                {
                    // The first controller with a matching index wins, and any later duplicates
                    // are ignored.
                    if(_controllers[i].controllerIndex == _controllerIndex)
                    {
                        _target = _controllers[i];
                        break;
                    }
                }
            }

            if (_target != null)
            {
                Console.Log("found controller " + _target.gameObject.name, this, LogLevel.Everything);
                string _inputCollection = parameters.GetSocketData(OBJECT);
                GameObject[] _targetObjects = LogicUtilities.GetValidObjects(parentCondition, _inputCollection);
                Console.Log("Did we find object " + _inputCollection + "?", this, LogLevel.Everything);
               
                if (_targetObjects != null && _targetObjects.Length > 0)
                {
                    for (int i = 0; i < _targetObjects.Length; i++)
                    {
                        // Resolved objects without a BasicObject component are skipped without a
                        // log.
                        BasicObject obj = _targetObjects[i].GetComponent<BasicObject>();
                        if (obj != null)
                        {
                            _target.AttachChildToController(obj);
                        }
                    }
                }
                else
                {
                    Console.Log("No objects found", this, LogLevel.Everything);
                }

            }
            else
            {
                // No controller matched, so the "Child" socket is never read or resolved.
                Console.Log("could not find controller with index " + _controllerIndex.ToString(), this, LogLevel.Everything);
            }

            DoNext(mainEvent);
        }

    }
}
