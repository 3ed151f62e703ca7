/*
 * Undo record for the widget referenced by a node, switching between two WidgetBase values.
 */
using UnityEngine;
using ZenneTra.Logic;

public class HistoryRecSetObjectRef : HistoryRecBase
{
    protected Socket _socket;
    protected WidgetBase _widgetFrom;
    protected WidgetBase _widgetTo;

    public HistoryRecSetObjectRef(Node node, Socket socket, WidgetBase widgetFrom, WidgetBase widgetTo)
    {
        _target = node;
        _socket = socket;
        _widgetFrom = widgetFrom;
        _widgetTo = widgetTo;
    }

    public override void Undo()
    {
        SetWidget(_widgetFrom);
    }

    public override void Redo()
    {
        SetWidget(_widgetTo);
    }

    /// <summary>
    /// A non-null widget also renames a Variable node to the widget's name, and a null widget
    /// stores Guid.Empty. Duplicate variables are then synced. When a socket is given, its label is
    /// redrawn and, if attribute values are shown, the nodes on its out-connections are refreshed.
    /// </summary>
    protected void SetWidget(WidgetBase widget)
    {
        if (_target.info.nodeType == NodeType.Variable && widget != null)
        {
            _target.SetName(widget.widgetName, true);
        }
        _target.SetSocketObjectReference(widget == null ? System.Guid.Empty : widget.guid, _socket);
        LogicModule.inst.flowCreator.SyncDuplicateVariables(_target);

        if(_socket != null)
        {
            _socket.SetLabelText();
            if (Toolbox.showAttributeValues)
            {
                foreach (Socket s in _socket.outConnections)
                {
                    s.GetNode().UpdateAttributeValues();
                }
            }
        }
    }

    public override void ClearAsRedo()
    {
        _socket = null;
        _widgetFrom = null;
        _widgetTo = null;
        base.ClearAsRedo();
    }

    public override void ClearAsUndo()
    {
        _socket = null;
        _widgetFrom = null;
        _widgetTo = null;
        base.ClearAsUndo();
    }
}
