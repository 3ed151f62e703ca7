/*
 * Serializable snapshot types for a flow: FlowData holds NodeData entries, and each NodeData holds
 * SocketData for its connections, selectors and attributes. Links between sockets are held as Guid
 * lists rather than object references. Each type has a deep copy that builds new objects level by
 * level, while FlowData also has a shallow copy that shares the NodeData instances.
 */
using System;
using ZenneTra.Logic;
using UnityEngine;
using System.Collections.Generic;

namespace ZenneTra.Logic
{
    [Serializable]
    public class SocketData
    {
        public System.Guid socketInfoId;
        public string data;
        public Guid guid;
        public List<Guid> outGuids = new List<Guid>();
        public List<Guid> inGuids = new List<Guid>();
        public float angle;
        public string attributeName;

        public SocketData()
        {
        }

        /// <summary>
        /// Scalars are copied and the Guid lists are appended to this object's own lists. On a new
        /// SocketData those lists start empty, so the result matches other. Null input logs an
        /// error and changes nothing.
        /// </summary>
        public void SetDataDeepCopy(SocketData other)
        {
            if(other != null)
            {
                this.socketInfoId = other.socketInfoId;
                this.data = other.data;

                this.guid = other.guid;
                this.outGuids.AddRange(other.outGuids);
                this.inGuids.AddRange(other.inGuids);
                this.angle = other.angle;
                this.attributeName = other.attributeName;
            }
            else
            {
                Debug.LogError("SocketData SetData data null");
            }
        }
    }

    [System.Serializable]
    public class NodeData
    {
        public Guid nodeInfoId;
        public string nodeName;
        public string variableName;
        public Guid nodeGuid;
        public List<SocketData> attributes = new List<SocketData>();
        public List<SocketData> selectors = new List<SocketData>();
        public SocketData connectionIn;
        public SocketData connectionOut;

        public Vector3 position;

        public bool expose;
        public bool delay;
        public bool custom;

        public NodeData() 
        {
        }

        /// <summary>
        /// Null in and out sockets stay null, and every other socket gets a new SocketData.
        /// Attributes and selectors are appended, which matches other when this object is newly
        /// constructed, as in FlowData.SetDataDeepCopy.
        /// </summary>
        public void SetDataDeepCopy(NodeData other)
        {
            if(other != null)
            {
                this.nodeInfoId = other.nodeInfoId;
                this.nodeName = other.nodeName;
                this.variableName = other.variableName;
                this.nodeGuid = other.nodeGuid;
                if(other.connectionIn == null)
                {
                    connectionIn = null;
                }
                else
                {
                    connectionIn = new SocketData();
                    connectionIn.SetDataDeepCopy(other.connectionIn);
                }

                if (other.connectionOut == null)
                {
                    connectionOut = null;
                }
                else
                {
                    connectionOut = new SocketData();
                    connectionOut.SetDataDeepCopy(other.connectionOut);
                }

                foreach (SocketData attribute in other.attributes)
                {
                    SocketData newSocketDataAttribute = new SocketData();
                    newSocketDataAttribute.SetDataDeepCopy(attribute);
                    this.attributes.Add(newSocketDataAttribute);
                }

                foreach(SocketData selector in other.selectors)
                {
                    SocketData newSelector = new SocketData();
                    newSelector.SetDataDeepCopy(selector);
                    this.selectors.Add(newSelector);
                }

                this.position = other.position;
                this.expose = other.expose;
                this.delay = other.delay;
                this.custom = other.custom;
            }
            else
            {
                Debug.LogError("NodeData SetData data null");
            }
        }
    }

    [Serializable]
    public class FlowData
    {
        public string version = "0.002f";
        public string fileName = "newFlow";
        public List<NodeData> nodeList = new List<NodeData>();

        public FlowData()
        {
        }

        /// <summary>
        /// nodeList is refilled with the same NodeData objects as other's, so a change to a node is
        /// seen through both flows. Nodes added to or removed from either list later are not,
        /// because the lists themselves are separate.
        /// </summary>
        public void SetDataShallowCopy(FlowData other)
        {
            if(other != null)
            {
                this.version = other.version;
                this.fileName = other.fileName;
                nodeList.Clear();
                nodeList.AddRange(other.nodeList);
            }
            else
            {
                Debug.LogError("FlowData SetData data null");
            }
        }

        /// <summary>
        /// Every node is copied into a fresh NodeData, so the result shares no node or socket
        /// objects with other. Null input logs an error and leaves this unchanged.
        /// </summary>
        public void SetDataDeepCopy(FlowData other)
        {
            if (other != null)
            {
                this.version = other.version;
                this.fileName = other.fileName;
                nodeList.Clear();

                foreach(NodeData nodeData in other.nodeList)
                {
                    NodeData newNodeData = new NodeData();
                    newNodeData.SetDataDeepCopy(nodeData);
                    nodeList.Add(newNodeData);
                }
            }
            else
            {
                Debug.LogError("FlowData SetData data null");
            }
        }
    }
}
