/*
 * Holds a logic node's data and, at init, links the action on its first outgoing connection.
 * Subclasses are triggered either by polling through MonitorCondition or by events pushed through
 * RunEvent, and both paths end in DoAction. Delay runs MonitorDelayCondition one frame later
 * through a temporary ConditionDelayObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GalvoVo {
    [Serializable]
    public class BasicCondition {
        public int indexInPack;
        public NodeData parameters;
        public List<GameObject> referencedObjects;
        public bool breakPoint;
        public string myName = string.Empty;
        /// <summary>
        /// Action that DoAction runs; null means nothing is linked, and DoAction then returns
        /// false.
        /// </summary>
        public BasicAction _action;

        public virtual bool MonitorCondition() {
            return false;
        }

        public virtual bool MonitorDelayCondition() {
            return false;
        }

        public virtual void InitCondition() {
            // Each init starts with an empty list of referenced objects.
            referencedObjects = new List<GameObject>();
            // Only the first outgoing connection counts. With none, or with a guid missing from
            // PlatformManager.nodes, _action keeps its current value.
            if (parameters.connectionOut.outGuids.Count > 0) {
                if (PlatformManager.nodes.ContainsKey(parameters.connectionOut.outGuids[0]))
                    _action = LogicUtilities.FindAction(PlatformManager.nodes[parameters.connectionOut.outGuids[0]].nodeGuid);
            }
        }

        public virtual bool RunEvent(BasicObject sender, object data1 = null, bool data2 = false) {
            return DoAction();
        }

        public bool DoAction() {
            // A breakpoint records this node's guid, tells the manager, and returns false without
            // running the action.
            if (breakPoint) {
                PlatformManager.breakPoint = parameters.nodeGuid;
                PlatformManager.instance.BreakpointReached();
                return false;
            }
            if (_action != null) {
                _action.DoAction(this);
                return true;
            }
            return false;
        }

        public void Delay() {
            var go = new GameObject("ConditionDelayObject");
            var delayHelper = go.AddComponent<ConditionDelayObject>();
            delayHelper.sender = this;
            delayHelper.Delay();
        }
    }
}
