using System;
using System.Collections.Generic;

namespace ZenneTra.Logic
{
    // A node's entry in the node library: its name, kind, sockets and named flow-out branches.
    [Serializable]
    public class NodeInfo
    {
        public string nodeName;
        public string displayName;
        public string nodeToolTip;
        public string category;
        public string[] tags;
        public NodeType nodeType;
        public bool connectionIn;
        public bool connectionOut;
        public bool custom;
        public bool showWarning;
        public int uniqueId;
        /// <summary>
        /// Empty by default, never null.
        /// </summary>
        public string ProjectTypeFilter = string.Empty;
        public List<AttributeInfo> attributes = new List<AttributeInfo>();
        public List<SelectorInfo> connectionOutSelectors = new List<SelectorInfo>();

        public NodeInfo()
        {
        }

        /// <summary>
        /// The copy gets its own attribute and selector lists. It shares the AttributeInfo and
        /// SelectorInfo objects and the tags array with other.
        /// </summary>
        public NodeInfo(NodeInfo other)
        {
            nodeName = other.nodeName;
            displayName = other.displayName;
            nodeToolTip = other.nodeToolTip;
            category = other.category;
            tags = other.tags;
            nodeType = other.nodeType;
            connectionIn = other.connectionIn;
            connectionOut = other.connectionOut;
            custom = other.custom;
            showWarning = other.showWarning;
            uniqueId = other.uniqueId;
            ProjectTypeFilter = other.ProjectTypeFilter;
            attributes = new List<AttributeInfo>(other.attributes);
            connectionOutSelectors = new List<SelectorInfo>(other.connectionOutSelectors);
        }

        // A node can be saved when it, each socket and each selector have a name, and each asset or options socket names its list.
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(nodeName) || string.IsNullOrEmpty(category))
            {
                return false;
            }

            foreach (AttributeInfo attribute in attributes)
            {
                if (string.IsNullOrEmpty(attribute.name))
                {
                    return false;
                }

                // Socket also joins two asset sockets only when their parameter is equal.
                if ((attribute.type == SocketType.Attribute_Asset || attribute.type == SocketType.Attribute_Options) && string.IsNullOrEmpty(attribute.parameter))
                {
                    return false;
                }
            }

            foreach (SelectorInfo selector in connectionOutSelectors)
            {
                if (string.IsNullOrEmpty(selector.name))
                {
                    return false;
                }
            }

            return true;
        }
    }

    // A node's attribute socket: its data type, direction, default value, and the socket whose value shows or hides it.
    [Serializable]
    public class AttributeInfo
    {
        /// <summary>
        /// Every text field starts empty, so a new AttributeInfo holds no null strings.
        /// </summary>
        public string name = string.Empty;
        public string DisplayName = string.Empty;
        public string toolTip = string.Empty;
        public SocketType type;
        public SocketDirection direction;
        public string defaultValue = string.Empty;
        public string parameter = string.Empty;
        public string dependantSocketName = string.Empty;
        public string dependantSocketValue = string.Empty;
    }

    // A named flow-out branch of a node, e.g. "y"/"n" or "done".
    [Serializable]
    public class SelectorInfo
    {
        public string name;
        public string toolTip;
        public bool delay;
    }
}
