/*
 * Base type for graph nodes. DoAction records the running condition as mainEvent. A subclass does
 * its work and then calls DoNext, which either stops at a breakpoint or finds the next node and
 * runs its action with the same condition. The next node comes from the chosen selector or, when
 * the node has no selectors, from its single out-connection. When no next node is found, the
 * condition's referenced objects are cleared and the chain ends.
 */
namespace GalvoVo
{
  using UnityEngine;
  using System;

  [Serializable]
  public class BasicAction
  {
    public string myName = string.Empty;
    public string actionId;
    public int indexInPack;
    public NodeData parameters;
    /// <summary>
    /// The out-selector to follow, matched without regard to case by FindSelectorIndexByName. Empty
    /// means none has been chosen. Subclasses set it before calling DoNext.
    /// </summary>
    public string chosenSelector = string.Empty;
    public bool breakPoint;
    /// <summary>
    /// Not serialized, so it holds a value only after DoAction has run.
    /// </summary>
    [NonSerialized]
    public BasicCondition mainEvent;

    /// <summary>
    /// Subclasses call this first so mainEvent is set before they use it or pass it to DoNext.
    /// </summary>
    public virtual void DoAction(BasicCondition parentCondition)
    {
      this.mainEvent = parentCondition;
    }

    public virtual void SetParameter(object data)
    {
    }

    /// <summary>
    /// With breakPoint set, this node's guid is recorded and control goes to PlatformManager
    /// instead of the next node. DoNextNoBreakpoint continues past the breakpoint.
    /// </summary>
    public void DoNext(BasicCondition parentCondition)
    {
      if (breakPoint)
      {
        PlatformManager.breakPoint = this.parameters.nodeGuid;
        PlatformManager.instance.BreakpointReached();
        return;
      }

      DoNextNoBreakpoint(parentCondition);
    }

    public virtual void BeforeDoNext(BasicCondition parentCondition)
    {
      DoNext(parentCondition);
    }

    /// <summary>
    /// When the node has selectors, only the chosen one is followed and connectionOut is ignored.
    /// In either case, only the first out guid is used.
    /// </summary>
    public void DoNextNoBreakpoint(BasicCondition parentCondition)
    {
      string nextNodeGuid = string.Empty;

      // Follow the chosen selector if there are any
      if (parameters.selectors != null && parameters.selectors.Count > 0)
      {
        if (string.IsNullOrEmpty(chosenSelector))
        {
          Console.Log("No Selector was chosen", this, LogLevel.Everything);
        }
        else
        {
          int selectorIndex = FindSelectorIndexByName(chosenSelector);

          if (selectorIndex < 0)
          {
            Console.Log("Selector " + chosenSelector + " not found.", this, LogLevel.Everything);
          }
          else if (parameters.selectors[selectorIndex].outGuids.Count > 0)
          {
            nextNodeGuid = parameters.selectors[selectorIndex].outGuids[0];
          }
        }
      }

      // No selectors, see if we can find the connectionOut node
      else if (parameters.connectionOut != null && parameters.connectionOut.outGuids.Count > 0)
      {
        nextNodeGuid = parameters.connectionOut.outGuids[0];
      }

      // Find the proper action in the chain
      if (!string.IsNullOrEmpty(nextNodeGuid))
      {
        // The out guid names a socket. The socket's guid finds the node that owns it, and that
        // node's nodeGuid finds the action to run.
        if (PlatformManager.sockets.ContainsKey(nextNodeGuid))
        {
          SocketData socketData = PlatformManager.sockets[nextNodeGuid];
          string nextNodeId = PlatformManager.nodes[socketData.guid].nodeGuid;
          LogicUtilities.FindAction(nextNodeId).DoAction(parentCondition);
          // Returning here skips the clear below, so referenced objects carry into the next
          // action.
          return;
        }

        Console.LogWarning("Socket NOT found " + nextNodeGuid, this);
      }

      // Reached when there is no chosen selector, the selector isn't found or has no out guids,
      // there is no connection, or the socket is missing.
      LogicUtilities.ClearReferencedObjects(parentCondition);
    }

    /// <summary>
    /// Indexes come from the node definition in NodeLibrary, looked up by nodeName, and are then
    /// used on parameters.selectors, so both lists must share one order. For example, with
    /// selectors y and n, the name N returns 1.
    /// </summary>
    public int FindSelectorIndexByName(string selectorName)
    {
      NodeInfo node = NodeLibrary.instance.GetNodeInfo(parameters.nodeName);

      if (node == null)
      {
        // An unknown node type gives -1, which DoNextNoBreakpoint reports as a selector that
        // wasn't found.
        return -1;
      }
      else
      {
        for (int index = 0; index < node.connectionOutSelectors.Count; index++)
        {
          if (node.connectionOutSelectors[index].name.ToLower() == selectorName.ToLower())
          {
            return index;
          }
        }
      }

      return -1;
    }
  }
}
