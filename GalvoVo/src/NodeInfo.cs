using System;
using System.Collections.Generic;

namespace GalvoVo
{
    // A node's entry in the node library (ZenneTra.Logic.NodeInfo): what kind of node it is and its named flow-out branches.
    [Serializable]
    public class NodeInfo
    {
        public string nodeName;
        public NodeType nodeType;
        /// <summary>
        /// The named branches along which this node's flow can continue.
        /// </summary>
        public List<SelectorInfo> connectionOutSelectors = new List<SelectorInfo>();
    }
}
