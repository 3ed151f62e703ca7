using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZenneTra.Logic
{
    // The node library file (NodeLibrary.nib): every node's info, the option lists that options sockets name, and the editor's value lists.
    [Serializable]
    public class NodeLibraryData
    {
        public string libraryName;
        public string version;
        public List<NodeInfo> nodes = new List<NodeInfo>();
        public List<NodeLibraryEnumerable> options = new List<NodeLibraryEnumerable>();
        public NodeLibraryEnumerable categories = new NodeLibraryEnumerable();
        public NodeLibraryEnumerable nodeTypes = new NodeLibraryEnumerable();
        public NodeLibraryEnumerable socketDirections = new NodeLibraryEnumerable();
        public NodeLibraryEnumerable socketDataTypes = new NodeLibraryEnumerable();
        public NodeLibraryEnumerable projectTypes = new NodeLibraryEnumerable();

        public NodeLibraryData()
        {
        }

        public NodeLibraryData(string json)
        {
            // PopulateObject fills this instance, adding the file's entries to the empty lists the
            // fields start with.
            JsonConvert.PopulateObject(json, this);
        }

        // A deep copy, sharing no node, socket or list with the original.
        public NodeLibraryData(NodeLibraryData other) : this(JsonConvert.SerializeObject(other))
        {
        }
    }

    // A named list of values, kept as comma-separated text.
    [Serializable]
    public class NodeLibraryEnumerable
    {
        public string name;
        public string values;

        /// <summary>
        /// Returns a new list on each call. Changing that list leaves values as it is.
        /// </summary>
        public List<string> GetValues()
        {
            if (string.IsNullOrEmpty(values))
            {
                return new List<string>();
            }

            // Nothing is trimmed, so "a, b" gives "a" and " b". A value containing a comma reads
            // back as two values.
            return new List<string>(values.Split(','));
        }

        public List<string> GetValuesSorted()
        {
            List<string> sorted = GetValues();
            sorted.Sort();
            return sorted;
        }

        public void AddValue(string value)
        {
            // There is no duplicate check, so adding a value already present lists it twice.
            values = string.IsNullOrEmpty(values) ? value : values + "," + value;
        }
    }
}
