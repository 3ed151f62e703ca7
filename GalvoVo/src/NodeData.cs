using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // A logic node as the Creator saves it (ZenneTra.Logic.NodeData); attribute values are read and written by socket name.
    [Serializable]
    public class NodeData
    {
        public string nodeName;
        public string variableName;
        public string nodeGuid;
        public List<SocketData> attributes = new List<SocketData>();
        public List<SocketData> selectors = new List<SocketData>();
        public SocketData connectionIn;
        public SocketData connectionOut;

        /// <summary>
        /// A deep copy: each socket and its guid lists are rebuilt, so changing the copy leaves the
        /// original's sockets untouched. Guids are kept as they are.
        /// </summary>
        public static NodeData Copy(NodeData other)
        {
            NodeData node = new NodeData();
            node.nodeName = other.nodeName;
            node.variableName = other.variableName;
            node.nodeGuid = other.nodeGuid;
            node.connectionIn = CopySocket(other.connectionIn);
            node.connectionOut = CopySocket(other.connectionOut);

            for (int i = 0; i < other.attributes.Count; i++)
            {
                node.attributes.Add(CopySocket(other.attributes[i]));
            }

            for (int i = 0; i < other.selectors.Count; i++)
            {
                node.selectors.Add(CopySocket(other.selectors[i]));
            }

            return node;
        }

        /// <summary>
        /// Null stays null, so a node without a flow-in or flow-out socket copies as one without.
        /// </summary>
        private static SocketData CopySocket(SocketData other)
        {
            if (other == null)
            {
                return null;
            }

            SocketData socket = new SocketData();
            socket.guid = other.guid;
            socket.attributeName = other.attributeName;
            socket.data = other.data;
            socket.outGuids.AddRange(other.outGuids);
            socket.inGuids.AddRange(other.inGuids);
            return socket;
        }

        /// <summary>
        /// Searches attributes only, not selectors; the first socket with the name wins; null if
        /// none.
        /// </summary>
        public SocketData FindSocketByName(string name)
        {
            for (int i = 0; i < attributes.Count; i++)
            {
                if (attributes[i].attributeName == name)
                {
                    return attributes[i];
                }
            }

            return null;
        }

        // The value of an attribute: taken from the socket that feeds it when it is connected, else its own.
        public string GetSocketData(string name, BasicCondition parentCondition = null)
        {
            SocketData socket = FindSocketByName(name);

            if (socket == null)
            {
                Console.Log("Socket " + name + " not found in node " + nodeName, parentCondition, LogLevel.Everything);
                // A missing socket reads as an empty string rather than throwing.
                return string.Empty;
            }

            // Only the first incoming link is read; if its guid is not in PlatformManager.sockets,
            // the node's own value is used.
            if (socket.inGuids.Count > 0 && PlatformManager.sockets.ContainsKey(socket.inGuids[0]))
            {
                return PlatformManager.sockets[socket.inGuids[0]].data;
            }

            return socket.data;
        }

        // Sets an attribute's value and hands it on to the sockets it is connected to (e.g. a variable); an input written back
        // (Replace In Text's Source) reaches the socket that feeds it, the one that GetSocketData reads.
        public void SetSocketData(string name, string value, BasicCondition parentCondition = null)
        {
            SocketData socket = FindSocketByName(name);

            if (socket == null)
            {
                Console.Log("Socket " + name + " not found in node " + nodeName, parentCondition, LogLevel.Everything);
                return;
            }

            // The node's own value is always updated, even when the write is also passed on.
            socket.data = value;

            if (socket.inGuids.Count > 0 && PlatformManager.sockets.ContainsKey(socket.inGuids[0]))
            {
                PlatformManager.sockets[socket.inGuids[0]].data = value;
            }

            for (int i = 0; i < socket.outGuids.Count; i++)
            {
                // Linked guids not present in PlatformManager.sockets are skipped.
                if (PlatformManager.sockets.ContainsKey(socket.outGuids[i]))
                {
                    PlatformManager.sockets[socket.outGuids[i]].data = value;
                }
            }
        }
    }
}
