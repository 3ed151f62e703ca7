/*
 * Builds the runtime logic from a list of node records and then answers queries against it.
 * LoadLogic clears the shared socket and node maps in PlatformManager and loads a copy of each
 * node in list order. Each node and each of its sockets is registered by guid, and an action or
 * condition class is created by reflection from the node's library name. InitCondition then runs
 * on every registered condition. The remaining helpers find conditions and actions by exact type
 * or id, send events to conditions, and manage each condition's list of referenced scene objects.
 */
using System.Collections.Generic;

namespace GalvoVo
{
    public static class LogicUtilities
    {
        public static void LoadLogic(List<NodeData> nodeList)
        {
            Console.Log("Loading flow from node list, node count: " + nodeList.Count, "[LogicUtilities]", LogLevel.Engine);
            // Both maps are cleared first because LoadNodeData registers most keys with
            // Dictionary.Add, which throws when a guid is already present.
            PlatformManager.sockets.Clear();
            PlatformManager.nodes.Clear();
            LoadFlow(nodeList);
            // Runs only after the whole node list has been loaded, and it covers every condition
            // in the list, including any that were added before this call.
            for (int i = 0; i < PlatformManager.instance.conditions.Count; i++)
            {
                PlatformManager.instance.conditions[i].InitCondition();
            }
        }

        public static void LoadFlow(List<NodeData> nodeList)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                // Nodes load in list order, which matters for variables: a variable node can only
                // reuse a variable record that an earlier entry has already registered.
                LoadNodeData(NodeData.Copy(nodeList[i]));
            }
        }

        public static void LoadNodeData(NodeData nodeToLoad)
        {
            NodeInfo nodeInfo = NodeLibrary.instance.GetNodeInfo(nodeToLoad.nodeName);
            // A node whose name is not in the NodeLibrary is logged and skipped, so none of its
            // guids are registered.
            if (nodeInfo == null)
            {
                Console.Log("Failed to load node " + nodeToLoad.nodeName + " with guid " + nodeToLoad.nodeGuid + " no node info for this node.", "[LogicUtilities]", LogLevel.Engine);
                return;
            }
            Console.Log("Adding Node, type: " + nodeInfo.nodeType + " with name: " + TrimSpaces(nodeInfo.nodeName), "[LogicUtilities]", LogLevel.Engine);
            if (nodeInfo.nodeType == NodeType.Variable)
            {
                // Searches every registered node for a matching variableName, so the first node
                // loaded with a given name becomes the shared record for that variable.
                NodeData displayedVariable = FindNodeByName(nodeToLoad.variableName);
                if (displayedVariable != null)
                {
                    // referenced variable exists
                    PlatformManager.nodes.Add(nodeToLoad.nodeGuid, displayedVariable);
                    // Each attribute guid of the new node is mapped, by position, to the existing
                    // variable's attribute. This requires the existing variable to have at least
                    // as many attributes. The indexer overwrites an existing key instead of
                    // throwing.
                    for (int i = 0; i < nodeToLoad.attributes.Count; i++)
                    {
                        var socket = displayedVariable.attributes[i];
                        PlatformManager.sockets[nodeToLoad.attributes[i].guid] = socket;
                        PlatformManager.nodes[nodeToLoad.attributes[i].guid] = displayedVariable;
                    }
                    return;
                }
                else
                {
                    // variable doesnt exist
                    Console.Log("Creating Variable " + nodeToLoad.variableName, "[LogicUtilities]", LogLevel.Engine);
                    // The first node with this name is recorded as a variable and then falls
                    // through to the normal registration below.
                    PlatformManager.instance.variables.Add(nodeToLoad);
                }
            }
            // Every node guid and socket guid must be unique across the whole flow, because a
            // repeated key makes Add throw and stops the load.
            PlatformManager.nodes.Add(nodeToLoad.nodeGuid, nodeToLoad);
            // An in or out connection with a null or empty guid is skipped. Selectors and
            // attributes get no such check.
            if (nodeToLoad.connectionIn != null && !string.IsNullOrEmpty(nodeToLoad.connectionIn.guid))
            {
                PlatformManager.sockets.Add(nodeToLoad.connectionIn.guid, nodeToLoad.connectionIn);
                PlatformManager.nodes.Add(nodeToLoad.connectionIn.guid, nodeToLoad);
            }
            if (nodeToLoad.connectionOut != null && !string.IsNullOrEmpty(nodeToLoad.connectionOut.guid))
            {
                PlatformManager.sockets.Add(nodeToLoad.connectionOut.guid, nodeToLoad.connectionOut);
                PlatformManager.nodes.Add(nodeToLoad.connectionOut.guid, nodeToLoad);
            }
            for (int i = 0; i < nodeToLoad.selectors.Count; i++)
            {
                var socket = nodeToLoad.selectors[i];
                PlatformManager.sockets.Add(socket.guid, socket);
                PlatformManager.nodes.Add(socket.guid, nodeToLoad);
            }
            for (int i = 0; i < nodeToLoad.attributes.Count; i++)
            {
                var socket = nodeToLoad.attributes[i];
                PlatformManager.sockets.Add(socket.guid, socket);
                PlatformManager.nodes.Add(socket.guid, nodeToLoad);
            }
            // Action and Getter nodes both map to classes in GalvoVo.Actions. For example, the
            // name "Play Sound" becomes "PlaySound", is passed through ParseClassString, and gets
            // the namespace prefix before Type.GetType looks it up.
            if (nodeInfo.nodeType == NodeType.Action || nodeInfo.nodeType == NodeType.Getter)
            {
                string idName = Expressions.ParseClassString(TrimSpaces(nodeInfo.nodeName));
                var TargetType = System.Type.GetType("GalvoVo.Actions." + idName);
                // If the type is not found, the error is logged, but the node and its sockets stay
                // registered in the maps.
                if (TargetType == null)
                {
                    Console.LogError("Error : Type nor found - " + "GalvoVo.Actions." + idName, "[LogicUtilities]");
                    return;
                }

                BasicAction action = (BasicAction)System.Activator.CreateInstance(TargetType);
                // The node guid becomes actionId, which is the key FindAction searches for.
                action.actionId = nodeToLoad.nodeGuid;
                action.parameters = nodeToLoad;
                action.myName = nodeInfo.nodeName;
                Console.Log("Successfuly added logic of node: " + action.ToString(), "[LogicUtilities]", LogLevel.Engine);
                AddAction(action);
            }
            else if (nodeInfo.nodeType == NodeType.Event)
            {
                // Event nodes map to classes in GalvoVo.Conditions. Unlike actions, no id is
                // assigned to them.
                string idName = Expressions.ParseClassString(TrimSpaces(nodeInfo.nodeName));
                var TargetType = System.Type.GetType("GalvoVo.Conditions." + idName);
                if (TargetType == null)
                {
                    Console.LogError("Error : Type nor found - " + "GalvoVo.Conditions." + idName, "[LogicUtilities]");
                    return;
                }
                BasicCondition e = (BasicCondition)System.Activator.CreateInstance(TargetType);
                e.parameters = nodeToLoad;
                e.myName = nodeInfo.nodeName;
                Console.Log("Successfuly added logic of node: " + e.ToString(), "[LogicUtilities]", LogLevel.Engine);
                AddCondition(e);
            }
        }

        /// <summary>
        /// Scans the values linearly. A node stored under several guids is visited once per key,
        /// and the first match in enumeration order is returned, or null if nothing matches.
        /// </summary>
        public static NodeData FindNodeByName(string inName)
        {
            foreach (var node in PlatformManager.nodes.Values)
            {
                if (node.variableName == inName)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the ' ' character, so "Play  Sound" becomes "PlaySound" while tabs are
        /// kept. An empty string returns empty.
        /// </summary>
        public static string TrimSpaces(string text)
        {
            string[] texts = text.Split(' ');
            string returnString = string.Empty;
            for (int i = 0; i < texts.Length; i++)
            {
                returnString += texts[i];
            }
            return returnString;
        }

        /// <summary>
        /// Null entries are skipped. The result is null rather than an empty array when no
        /// referenced object has a matching objectId.
        /// </summary>
        public static UnityEngine.GameObject[] GetReferencedObjectsOfType(BasicCondition eventParent, string objectId)
        {
            List<UnityEngine.GameObject> valid = new List<UnityEngine.GameObject>();
            for (int i = 0; i < eventParent.referencedObjects.Count; i++)
            {
                if (eventParent.referencedObjects[i] != null && eventParent.referencedObjects[i].GetComponent<BasicObject>().objectId == objectId)
                {
                    valid.Add(eventParent.referencedObjects[i]);
                }
            }
            if (valid.Count > 0)
            {
                return valid.ToArray();
            }
            return null;
        }

        public static UnityEngine.GameObject[] GetValidObjects(BasicCondition eventParent, string objectId)
        {
            // Falls back to searching the scene through SceneUtilities only when the condition
            // holds no matching reference.
            UnityEngine.GameObject[] objects = GetReferencedObjectsOfType(eventParent, objectId);
            if (objects == null || objects.Length <= 0)
            {
                objects = SceneUtilities.GetObjectsOfType(objectId);
            }
            return objects;
        }

        /// <summary>
        /// Keeps at most one referenced object per objectId. Any earlier object with the same id is
        /// replaced by obj.
        /// </summary>
        public static void AddReferencedObject(BasicCondition parentCondition, UnityEngine.GameObject obj)
        {
            string key = obj.GetComponent<BasicObject>().objectId;
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = parentCondition.referencedObjects.Count - 1; i >= 0; i--)
            {
                if (parentCondition.referencedObjects[i] != null && parentCondition.referencedObjects[i].GetComponent<BasicObject>().objectId == key)
                {
                    parentCondition.referencedObjects.RemoveAt(i);
                }
            }
            if (!parentCondition.referencedObjects.Contains(obj))
            {
                parentCondition.referencedObjects.Add(obj);
            }
        }

        /// <summary>
        /// Removes every occurrence of obj, iterating backwards for the same reason as in
        /// AddReferencedObject.
        /// </summary>
        public static void RemoveReferencedObject(BasicCondition parentCondition, UnityEngine.GameObject obj)
        {
            for (int i = parentCondition.referencedObjects.Count - 1; i >= 0; i--)
            {
                if (obj.Equals(parentCondition.referencedObjects[i]))
                {
                    parentCondition.referencedObjects.RemoveAt(i);
                }
            }
        }

        public static void ClearReferencedObjects(BasicCondition parentCondition)
        {
            // A null condition is ignored.
            if (parentCondition != null)
            {
                parentCondition.referencedObjects.Clear();
            }
        }

        // logic maintenance

        public static void AddCondition(BasicCondition condition)
        {
            PlatformManager.instance.conditions.Add(condition);
            // indexInPack is the condition's position right after the append; for example, the
            // third condition added to an empty list gets 2.
            condition.indexInPack = PlatformManager.instance.conditions.Count - 1;
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of T are excluded. An empty array is
        /// returned when nothing matches.
        /// </summary>
        public static T[] FindConditionsOfType<T>() where T : BasicCondition
        {
            List<T> tlist = new List<T>();
            foreach (var conditions in PlatformManager.instance.conditions)
            {
                if (conditions.GetType() == typeof(T))
                {
                    tlist.Add(conditions as T);
                }
            }
            return tlist.ToArray();
        }

        public static void RunConditionsOfType<T>(object data = null, bool data2 = false) where T : BasicCondition
        {
            // Forwards with a null sender to the overload that takes a BasicObject.
            RunConditionsOfType<T>(null, data, data2);
        }

        public static void RunConditionsOfType<T>(BasicObject sender, object data = null, bool data2 = false) where T : BasicCondition
        {
            BasicCondition[] conditionsToRun = FindConditionsOfType<T>();
            if (conditionsToRun != null && conditionsToRun.Length > 0)
            {
                foreach (var eventCondition in conditionsToRun)
                {
                    // send the event to all instances of conditions of the specified type
                    eventCondition.RunEvent(sender, data, data2);
                }
            }
        }

        /// <summary>
        /// Selects actions of exactly type T and passes the same data to each one through
        /// SetParameter.
        /// </summary>
        public static void SetActionParameterOfType<T>(object data) where T : BasicAction
        {
            List<BasicAction> actionsFound = new List<BasicAction>();
            foreach (var conditions in PlatformManager.instance.actions)
            {
                if (conditions.GetType() == typeof(T))
                {
                    actionsFound.Add(conditions as T);
                }
            }
            if (actionsFound != null && actionsFound.Count > 0)
            {
                foreach (var action in actionsFound)
                {
                    action.SetParameter(data);
                }
            }
        }

        public static void AddAction(BasicAction action)
        {
            PlatformManager.instance.actions.Add(action);
            action.indexInPack = PlatformManager.instance.actions.Count - 1;
        }

        public static BasicAction FindAction(string actionId)
        {
            // A linear search by node guid that returns the first match, or null.
            for (int i = 0; i < PlatformManager.instance.actions.Count; i++)
            {
                if (PlatformManager.instance.actions[i].actionId == actionId)
                {
                    return PlatformManager.instance.actions[i];
                }
            }
            return null;
        }
    }
}
