/*
 * Holds one undoable change to a socket's asset value, or to a node's name when there is no
 * socket. It stores the value before and after the change, so Undo writes the old string and Redo
 * writes the new one through the same SetAsset path. For sockets on custom nodes, it also writes
 * the value into the matching NodeData of the project's custom flow definition. This keeps the
 * stored definition in step with the socket. When the record is cleared from history, it drops its
 * socket reference before base cleanup.
 */
using UnityEngine;
using ZenneTra.Logic;

public class HistoryRecSetAsset : HistoryRecBase
{
    #region variables

    /// <summary>
    /// Null when the record targets the node name; it is also set to null when the record is
    /// cleared from history.
    /// </summary>
    protected ZenneTra.Logic.Socket _socket;
    protected string _sFrom;
    protected string _sTo;

    #endregion //variables

    #region methods

    public HistoryRecSetAsset(Node node, ZenneTra.Logic.Socket socket, string sFrom, string sTo)
    {
        _target = node;
        _socket = socket;
        _sFrom = sFrom;
        _sTo = sTo;
    }
    public override void Undo()
    {
        SetAsset(_sFrom);
    }
    public override void Redo()
    {
        SetAsset(_sTo);
    }
    /// <summary>
    /// For a custom node, the first NodeData whose variableName equals the socket name gets the
    /// value in its first attribute. If the custom definition is not found, the method returns
    /// before touching the socket, so the socket keeps its current value.
    /// </summary>
    protected void SetAsset(string value)
    {
        if (_socket != null)
        {
            if (_socket.GetNode().custom)
            {
                FlowData customNode = OMap.Get<ProjectManager>().fullProjectData.FindCustomNode(_socket.GetNode().info.nodeName);
                if (customNode == null)
                {
                    Debug.Log("SetInputValue - Can't find the custom node's contents .");
                    return;
                }
                for (int i = 0; i < customNode.nodeList.Count; i++)
                {
                    NodeData nodeData = customNode.nodeList[i];
                    if (nodeData.variableName == _socket.info.name)
                    {
                        nodeData.attributes[0].data = value;
                        break;
                    }
                }
            }
            _socket.data.SetValue(value);
            _socket.SetLabelText();
        }
        else if (_target != null)
        {
            // With no socket, the stored string is applied as the node's name.
            _target.SetName(value, false);
        }
    }
    /// <summary>
    /// Releases the socket reference before the base record clears its own state.
    /// </summary>
    public override void ClearAsRedo()
    {
        _socket = null;
        base.ClearAsRedo();
    }
    public override void ClearAsUndo()
    {
        _socket = null;
        base.ClearAsUndo();
    }
    #endregion //methods
}
