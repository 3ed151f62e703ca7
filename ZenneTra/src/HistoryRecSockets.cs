/*
 * Undo records for socket edits: making and removing a connection, a socket's angle, and vector,
 * colour and text attribute values. Connections are not kept as objects; each step looks up or
 * creates the cone between the stored pair of sockets. Attribute records write into the socket's
 * data and, on Variable nodes, copy the composite value into the component number sockets.
 */
using UnityEngine;
using ZenneTra.Logic;

public class HistoryRecSocketConnect : HistoryRecBase
{
    protected Socket _socketFrom;
    protected Socket _socketTo;
    public HistoryRecSocketConnect(Socket socketFrom, Socket socketTo)
    {
        _target = null;
        _socketFrom = socketFrom;
        _socketTo = socketTo;
    }

    public override void Undo()
    {
        // The cone is looked up by its two sockets; if it no longer exists, Undo does nothing.
        Cone cFind = Cone.FindConeBetweenSockets(_socketFrom, _socketTo);
        if (cFind != null)
        {
            cFind.DeleteConnection();
        }
    }

    public override void Redo()
    {
        // Redo creates a new connection from the stored from socket to the to socket.
        _socketFrom.ConnectTo(_socketTo);
    }

    public override void ClearAsRedo()
    {
        _socketFrom = null;
        _socketTo = null;
        base.ClearAsRedo();
    }

    public override void ClearAsUndo()
    {
        _socketFrom = null;
        _socketTo = null;
        base.ClearAsUndo();
    }
}

public class HistoryRecSocketDisconnect : HistoryRecBase
{
    protected Socket _socketFrom;
    protected Socket _socketTo;
    /// <summary>
    /// The constructor performs the disconnect itself, after deselecting the cone. The cone's
    /// in-socket is stored as from and its out-socket as to, so Undo reconnects in that direction.
    /// </summary>
    public HistoryRecSocketDisconnect(Cone cone)
    {
        _target = null;
        _socketFrom = cone.inSocket;
        _socketTo = cone.outSocket;
        cone.isSelect = false;
        cone.DeleteConnection();
    }

    public override void Undo()
    {
        _socketFrom.ConnectTo(_socketTo);
    }

    public override void Redo()
    {
        Cone cFind = Cone.FindConeBetweenSockets(_socketFrom, _socketTo);
        if (cFind != null && !ReferenceEquals(cFind, null))
        {
            cFind.DeleteConnection();
        }
    }

    public override void ClearAsUndo()
    {
        _socketFrom = null;
        _socketTo = null;
        base.ClearAsUndo();
    }
}

public class HistoryRecSocketAngle : HistoryRecBase
{
    protected Socket _socket;
    protected float _angleFrom;
    protected float _angleTo;

    public HistoryRecSocketAngle(Socket socket, float angleFrom, float angleTo)
    {
        _socket = socket;
        _angleFrom = angleFrom;
        _angleTo = angleTo;
    }

    public override void Undo()
    {
        // The angle is applied first, and connections are redrawn on the next frame to follow it.
        _socket.UpdateAngle(_angleFrom);
        _socket.GetNode().UpdateConnectionsAtNextFrame();
    }

    public override void Redo()
    {
        _socket.UpdateAngle(_angleTo);
        _socket.GetNode().UpdateConnectionsAtNextFrame();
    }

    public override void ClearAsRedo()
    {
        base.ClearAsRedo();
        _socket = null;
    }

    public override void ClearAsUndo()
    {
        base.ClearAsUndo();
        _socket = null;
    }
}

public class HistoryRecSocketAttrVector : HistoryRecBase
{
    protected Socket _socket;
    protected Vector3 _vFrom;
    protected Vector3 _vTo;

    public HistoryRecSocketAttrVector(Socket socket, Vector3 vFrom, Vector3 vTo)
    {
        _socket = socket;
        _vFrom = vFrom;
        _vTo = vTo;
    }

    public override void Undo()
    {
        // Precondition: the socket's data must be a VectorData, otherwise the cast throws.
        Socket.VectorData data = (Socket.VectorData)_socket.data;
        data.vector = _vFrom;
        SyncVector();
    }

    public override void Redo()
    {
        Socket.VectorData data = (Socket.VectorData)_socket.data;
        data.vector = _vTo;
        SyncVector();
    }

    /// <summary>
    /// On Variable nodes, attribute 0 holds the vector and attributes 1 to 3 hold its x, y and z
    /// numbers, so (1, 2, 3) sets them to 1, 2 and 3. The values are read from attribute 0, not
    /// from _socket.
    /// </summary>
    void SyncVector()
    {
        if (_socket.GetNode().info.nodeType == NodeType.Variable)
        {
            Node node = _socket.GetNode();
            ((Socket.NumberData)node.attributes[1].data).number = ((Socket.VectorData)node.attributes[0].data).vector.x;
            ((Socket.NumberData)node.attributes[2].data).number = ((Socket.VectorData)node.attributes[0].data).vector.y;
            ((Socket.NumberData)node.attributes[3].data).number = ((Socket.VectorData)node.attributes[0].data).vector.z;
        }
    }

    public override void ClearAsRedo()
    {
        base.ClearAsRedo();
        _socket = null;
    }

    public override void ClearAsUndo()
    {
        base.ClearAsUndo();
        _socket = null;
    }
}

public class HistoryRecSocketAttrColor : HistoryRecBase
{
    protected Socket _socket;
    protected Color _cFrom;
    protected Color _cTo;

    public HistoryRecSocketAttrColor(Socket socket, Color cFrom, Color cTo)
    {
        _socket = socket;
        _cFrom = cFrom;
        _cTo = cTo;
    }

    public override void Undo()
    {
        // Precondition: the socket's data must be a ColorData, otherwise the cast throws.
        Socket.ColorData data = (Socket.ColorData)_socket.data;
        data.color = _cFrom;
        SyncColor();
    }

    public override void Redo()
    {
        Socket.ColorData data = (Socket.ColorData)_socket.data;
        data.color = _cTo;
        SyncColor();
    }

    /// <summary>
    /// Same layout as SyncVector with a fourth number socket: attributes 1 to 4 receive r, g, b and
    /// a of attribute 0's colour.
    /// </summary>
    void SyncColor()
    {
        if (_socket.GetNode().info.nodeType == NodeType.Variable)
        {
            Node node = _socket.GetNode();
            ((Socket.NumberData)node.attributes[1].data).number = ((Socket.ColorData)node.attributes[0].data).color.r;
            ((Socket.NumberData)node.attributes[2].data).number = ((Socket.ColorData)node.attributes[0].data).color.g;
            ((Socket.NumberData)node.attributes[3].data).number = ((Socket.ColorData)node.attributes[0].data).color.b;
            ((Socket.NumberData)node.attributes[4].data).number = ((Socket.ColorData)node.attributes[0].data).color.a;
        }
    }

    public override void ClearAsRedo()
    {
        base.ClearAsRedo();
        _socket = null;
    }

    public override void ClearAsUndo()
    {
        base.ClearAsUndo();
        _socket = null;
    }
}

public class HistoryRecSocketAttrValue : HistoryRecBase
{
    protected Socket _socket;
    protected string _sFrom;
    protected string _sTo;

    public HistoryRecSocketAttrValue(Socket socket, string sFrom, string sTo)
    {
        _socket = socket;
        _sFrom = sFrom;
        _sTo = sTo;
    }

    public override void Undo()
    {
        SetValue(_sFrom);
    }

    public override void Redo()
    {
        SetValue(_sTo);
    }

    public override void ClearAsRedo()
    {
        base.ClearAsRedo();
        _socket = null;
    }

    /// <summary>
    /// For a custom node the value is also written into its stored definition: the first NodeData
    /// whose variableName equals the socket's name gets the string in attributes[0]. If the
    /// definition is missing, an error is logged and the socket itself is left unchanged.
    /// </summary>
    protected void SetValue(string sValue)
    {
        if (_socket.GetNode().custom)
        {
            FlowData flowData = OMap.Get<ProjectManager>().fullProjectData.FindCustomNode(_socket.GetNode().info.nodeName);
            if (flowData == null)
            {
                Debug.LogError("HistoryRecSocketAttrValue >> UNDO: Can't find the custom node's contents .");
                return;
            }
            for (int i = 0; i < flowData.nodeList.Count; i++)
            {
                NodeData nodeData = flowData.nodeList[i];
                if (nodeData.variableName == _socket.info.name)
                {
                    nodeData.attributes[0].data = sValue;
                    break;
                }
            }
        }
        // The socket's label is redrawn and, when attribute values are shown, each node connected
        // from this socket's outputs updates its displayed values.
        _socket.data.SetValue(sValue);
        _socket.SetLabelText();
        if (Toolbox.showAttributeValues)
        {
            foreach (Socket s in _socket.outConnections)
            {
                s.GetNode().UpdateAttributeValues();
            }
        }
    }

    public override void ClearAsUndo()
    {
        base.ClearAsUndo();
        _socket = null;
    }
}
