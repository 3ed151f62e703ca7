/*
 * Draws a straight line that starts at the first object matched by the Object socket, shifted by
 * Offset, and runs Distance units along that object's forward axis. The line lives on a new
 * GameObject under the PlatformManager. That GameObject carries its own BasicObject with a fresh
 * GUID and is registered with SceneUtilities. When an object is found, DoAction hands the new
 * object to an ActionDelayObject and does not continue itself. BeforeDoNext is the override that
 * references the line in the condition, writes its id to the Line socket and calls DoNext. With no
 * match, the Line socket is cleared and the chain continues at once.
 */
using UnityEngine;
using System;

namespace GalvoVo.Actions
{
    public class CreateLine : BasicAction
    {
        private const string OBJECT      = "Object";
        private const string OFFSET      = "Offset";
        private const string DISTANCE    = "Distance";
        private const string START_WIDTH = "StartWidth";
        private const string END_WIDTH   = "EndWidth";
        private const string START_COLOR = "StartColor";
        private const string END_COLOR   = "EndColor";
        private const string LINE        = "Line";
        
        /// <summary>
        /// Objects resolved from the Object socket on the latest run; only the first entry is used.
        /// </summary>
        private GameObject[] _originGameObject;
        /// <summary>
        /// The line host created by the latest run. BeforeDoNext reads it, so it must still hold
        /// that host when BeforeDoNext runs.
        /// </summary>
        private GameObject _tempGameObject;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string object_id = parameters.GetSocketData(OBJECT);
            _originGameObject = LogicUtilities.GetValidObjects(parentCondition, object_id);

            Vector3 offset   = Expressions.StringToVector3(parameters.GetSocketData(OFFSET));
            float   distance = Expressions.StringToFloat(parameters.GetSocketData(DISTANCE));

            // If we found a valid object
            if (_originGameObject != null && _originGameObject.Length > 0)
            {
                // Offset is added to the world position as is and is not rotated with the object.
                // Position (0,0,0), offset (0,1,0), forward (0,0,1) and distance 5 give a start at
                // (0,1,0) and an end at (0,1,5).
                Vector3 startPoint = _originGameObject[0].transform.position + 
                    offset;

                Vector3 endPoint = startPoint + 
                    _originGameObject[0].transform.forward * distance;

                float   startWidth = Expressions.StringToFloat(parameters.GetSocketData(START_WIDTH));
                float   endWidth   = Expressions.StringToFloat(parameters.GetSocketData(END_WIDTH));

                Color startColor   = Expressions.StringToColor(parameters.GetSocketData(START_COLOR));
                Color endColor     = Expressions.StringToColor(parameters.GetSocketData(END_COLOR));
               
                _tempGameObject = new GameObject(LINE);
                // Zeroing the local transform right after parenting places the host at the
                // manager's origin with no extra scale or rotation.
                _tempGameObject.transform.SetParent(OMap.Get<PlatformManager>().transform);
                _tempGameObject.transform.localPosition = Vector3.zero;
                _tempGameObject.transform.localScale    = Vector3.one;
                _tempGameObject.transform.localRotation = Quaternion.identity;
                BasicObject bo = _tempGameObject.AddComponent<BasicObject>();
                bo.objectId        = Guid.NewGuid().ToString();
                bo.objectInstanceId = _tempGameObject.GetInstanceID();
                bo.isPrototype     = false;
                bo.isDoneLoading   = true;
                SceneUtilities.AddObject(bo);

                LineRenderer lineRenderer = _tempGameObject.AddComponent<LineRenderer>();
                // A new Material is built from the shared alpha-blended one, so each line gets its
                // own material instance.
                lineRenderer.sharedMaterial = new Material(ResourcesUtilities.alphaBlendedMaterial);
                Vector3[] points = new Vector3[] { startPoint, endPoint };
                lineRenderer.SetPositions(points);
                lineRenderer.SetWidth(startWidth, endWidth);
                Console.Log("Start color " + parameters.GetSocketData(START_COLOR), this);
                lineRenderer.SetColors(startColor, endColor);

                GameObject delayObject = new GameObject("delay");
                ActionDelayObject action = delayObject.AddComponent<ActionDelayObject>();
                action.sender = this;
                action.sourceObject = _tempGameObject;
                action.Delay();
            } 
            else
            {
                // Clears the Line socket so later nodes don't read the id of a previously drawn
                // line.
                parameters.SetSocketData(LINE, string.Empty);
                DoNext(parentCondition);
            }
        }

        public override void BeforeDoNext(BasicCondition parentCondition)
        {
            LogicUtilities.AddReferencedObject(parentCondition, _tempGameObject);
            parameters.SetSocketData(LINE, _tempGameObject.GetComponent<BasicObject>().objectId, parentCondition);
            DoNext(parentCondition);
        }
    }
}
