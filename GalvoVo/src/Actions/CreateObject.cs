/*
 * Spawns a copy of an object and publishes the copy's id. The source is looked up by id among the
 * PlatformManager's prototypes first. Failing that, it is the first scene object matched by the
 * Prototype socket. The copy is parented under the PlatformManager, marked as a non-prototype,
 * optionally renamed, activated and placed at Position in the manager's local space. On success,
 * DoAction hands off to an ActionDelayObject, and BeforeDoNext references the copy, writes its id
 * to Created and continues. On failure, DoAction clears Created and continues immediately.
 */
using UnityEngine;

namespace GalvoVo.Actions
{
    public class CreateObject : BasicAction
    {
        private const string OBJECT  = "Prototype";
        private const string CREATED = "Created";
        private const string POSITION = "Position";
        private const string NAME = "Name";

        private GameObject   _targetObject;
        private GameObject   _tempCreatedObject;
        
        public override void DoAction(BasicCondition parentCondition)
        {           
            base.DoAction(parentCondition);

            // Resets both fields so a failed lookup can't fall back to an object left over from an
            // earlier run.
            _tempCreatedObject = null;
            _targetObject = null;

            string objectId = parameters.GetSocketData(OBJECT);

            if (PlatformManager.instance.prototypeObjects.ContainsKey(objectId))
            {
                _targetObject = PlatformManager.instance.prototypeObjects[objectId];
            }
            else
            {
                Console.Log("No such prototype, trying to find object in scene", this);
                GameObject[] targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectId);
                if (targetObjects != null && targetObjects.Length > 0)
                {
                    _targetObject = targetObjects[0];
                } else
                {
                    Console.Log("No such object in scene.", this);
                }
            }

            string setName = string.Empty;
            // A failure to read the Name socket is logged and leaves setName empty, which keeps
            // the source object's name on the copy.
            try
            {
                setName = parameters.GetSocketData(NAME);
            } catch
            {
                Console.Log("Could not get object name from serialization", this);
            }

            if (_targetObject != null)
            {
                _tempCreatedObject = SceneUtilities.CreateSceneObject(_targetObject, _targetObject.name, _targetObject.GetComponent<BasicObject>().objectId);
                _tempCreatedObject.transform.SetParent(PlatformManager.instance.transform);

                // Gives the copy the instance id of its own GameObject and marks it as a
                // non-prototype.
                _tempCreatedObject.GetComponent<BasicObject>().objectInstanceId = _tempCreatedObject.GetInstanceID();
                _tempCreatedObject.GetComponent<BasicObject>().isPrototype = false;

                if (!string.IsNullOrEmpty(setName))
                {
                    _tempCreatedObject.name = setName;
                }

                _tempCreatedObject.SetActive(true);
                // Position is applied as a local position, so it is measured from the
                // PlatformManager set as parent just above.
                _tempCreatedObject.transform.localPosition = Expressions.StringToVector3(parameters.GetSocketData(POSITION));

                GameObject delayObject = new GameObject("delay");
                ActionDelayObject action = delayObject.AddComponent<ActionDelayObject>();
                action.sender = this;
                action.sourceObject = _tempCreatedObject;
                action.Delay();
            }
            else
            {
                parameters.SetSocketData(CREATED, string.Empty, parentCondition);
                DoNext(parentCondition);
            }
        }

        public override void BeforeDoNext(BasicCondition parentCondition)
        {
            LogicUtilities.AddReferencedObject(parentCondition, _tempCreatedObject);
            parameters.SetSocketData(CREATED, _tempCreatedObject.GetComponent<BasicObject>().objectId, parentCondition);
            DoNext(parentCondition);
        }
    }
}
