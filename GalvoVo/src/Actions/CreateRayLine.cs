/*
 * Draws a line between two explicit points taken from the StartPoint and EndPoint sockets, with
 * widths and colours from their own sockets. It needs no source object, so a line is created on
 * every run. The host GameObject sits under the PlatformManager and carries a BasicObject with a
 * new GUID, registered through SceneUtilities. DoAction then hands the host to an
 * ActionDelayObject without continuing. BeforeDoNext references the line in the condition, writes
 * its id to the Line socket and calls DoNext.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions
{
    public class CreateRayLine : BasicAction
    {
        private const string START_POINT = "StartPoint";
        private const string END_POINT   = "EndPoint";
        private const string START_WIDTH = "StartWidth";
        private const string END_WIDTH   = "EndWidth";
        private const string START_COLOR = "StartColor";
        private const string END_COLOR   = "EndColor";
        private const string LINE        = "Line";
        /// <summary>
        /// Host of the line made by the latest DoAction. BeforeDoNext reads its BasicObject id, so
        /// it must still point at that host.
        /// </summary>
        private GameObject _tempGameObject;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            Vector3 startPoint = Expressions.StringToVector3(parameters.GetSocketData(START_POINT));
            Vector3 endPoint   = Expressions.StringToVector3(parameters.GetSocketData(END_POINT));

            float start_width = Expressions.StringToFloat(parameters.GetSocketData(START_WIDTH));
            float end_width   = Expressions.StringToFloat(parameters.GetSocketData(END_WIDTH));

            Color start_color = Expressions.StringToColor(parameters.GetSocketData(START_COLOR));
            Color end_color   = Expressions.StringToColor(parameters.GetSocketData(END_COLOR));

            _tempGameObject = new GameObject(LINE);
            _tempGameObject.transform.SetParent(OMap.Get<PlatformManager>().transform);
            // An identity local transform places the host exactly at the manager's origin with no
            // extra scale or rotation.
            _tempGameObject.transform.localPosition = Vector3.zero;
            _tempGameObject.transform.localScale    = Vector3.one;
            _tempGameObject.transform.localRotation = Quaternion.identity;
            BasicObject bo = _tempGameObject.AddComponent<BasicObject>();
            // A fresh GUID per run gives each line a distinct id, and BeforeDoNext later writes
            // that id to the Line socket.
            bo.objectId         = Guid.NewGuid().ToString();
            bo.objectInstanceId = _tempGameObject.GetInstanceID();
            bo.isPrototype      = false;
            bo.isDoneLoading    = true;
            SceneUtilities.AddObject(bo);

            // Add a line renderer component
            LineRenderer lineRenderer = _tempGameObject.AddComponent<LineRenderer>();

            // Set the line material
            lineRenderer.sharedMaterial = new Material(ResourcesUtilities.alphaBlendedMaterial);

            // Set the positions of the line
            Vector3[] points = new Vector3[] { startPoint, endPoint };
            lineRenderer.SetPositions(points);

            // Set the width of the lines
            lineRenderer.SetWidth(start_width, end_width);

            // Set the colours of the line
            lineRenderer.SetColors(start_color, end_color);

            GameObject delayObject = new GameObject("delay");
            ActionDelayObject action = delayObject.AddComponent<ActionDelayObject>();
            action.sender = this;
            action.sourceObject = _tempGameObject;
            action.Delay();
        }

        public override void BeforeDoNext(BasicCondition parentCondition)
        {
            LogicUtilities.AddReferencedObject(parentCondition, _tempGameObject);
            parameters.SetSocketData(LINE, _tempGameObject.GetComponent<BasicObject>().objectId, parentCondition);
            DoNext(parentCondition);
        }
    }
}
