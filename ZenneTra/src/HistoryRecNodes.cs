/*
 * Undo records for moving, creating and deleting nodes. Removal works by hiding the node, so undo
 * can show the same object again; the node is destroyed only when its record is dropped while the
 * node is hidden. Comment and custom nodes are also kept in the search index, so hiding or showing
 * them updates the index and sets HistoryState.isNeedResearchAfterStep.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenneTra.Logic;

public class HistoryRecPosition : HistoryRecBase
{
    protected Vector3 _vPosOld;
    protected Vector3 _vPosNew;
    public HistoryRecPosition(Node target, Vector3 vPosOld, Vector3 vPosNew)
    {
        _target = target;
        _vPosNew = vPosNew;
        _vPosOld = vPosOld;
    }

    public override void Undo()
    {
        _target.position = _vPosOld;
        // Connection splines are rebuilt a frame later to follow the restored position.
        _target.UpdateConnectionsAtNextFrame();
    }

    public override void Redo()
    {
        _target.position = _vPosNew;
        _target.UpdateConnectionsAtNextFrame();
    }
}

public class HistoryRecCreate : HistoryRecBase
{
    public HistoryRecCreate(Node target)
    {
        _target = target;
    }

    public override void Undo()
    {
        // Undoing a creation hides the node instead of deleting it, so Redo can show the same
        // object again.
        _target.isHidden = true;
        if (_target.info.nodeType == NodeType.Comment || _target.custom)
        {
            Node.RemoveNodeFromSearch(_target);
            HistoryState.isNeedResearchAfterStep = true;
        }
    }

    public override void Redo()
    {
        _target.isHidden = false;
        if (_target.info.nodeType == NodeType.Comment || _target.custom)
        {
            Node.AddNodeToSearch(_target);
            HistoryState.isNeedResearchAfterStep = true;
        }
    }

    /// <summary>
    /// When dropped while undone, the created node is still hidden, so it is deleted here.
    /// </summary>
    public override void ClearAsRedo()
    {
        if (_target != null && !ReferenceEquals(_target, null))
        {
            _target.DeleteNode();
        }
        base.ClearAsRedo();
    }
}

public class HistoryRecDelete : HistoryRecBase
{
    /// <summary>
    /// Remembers one socket of the deleted node and the socket at the far end of each of its cones.
    /// This lets the links be rebuilt with ConnectTo and removed again by lookup.
    /// </summary>
    protected class SocketGraph
    {
        private Socket socket;
        List<Socket> connectList;

        public SocketGraph(Socket s, List<Cone> findCones)
        {
            connectList = new List<Socket>();
            socket = s;
            if (s == null)
            {
                return;
            }
            // Both cone lists are scanned and the end that is not s is recorded. A null socket
            // gives an empty graph.
            if (s.inCones != null && s.inCones.Count > 0)
            {
                foreach (Cone c in s.inCones)
                {
                    if (c.inSocket == s)
                    {
                        connectList.Add(c.outSocket);
                        findCones.Add(c);
                    }
                    if (c.outSocket == s)
                    {
                        connectList.Add(c.inSocket);
                        findCones.Add(c);
                    }
                }
            }
            if (s.outCones != null && s.outCones.Count > 0)
            {
                foreach (Cone c in s.outCones)
                {
                    if (c.inSocket == s)
                    {
                        connectList.Add(c.outSocket);
                        findCones.Add(c);
                    }
                    if (c.outSocket == s)
                    {
                        connectList.Add(c.inSocket);
                        findCones.Add(c);
                    }
                }
            }
        }

        public void Connect()
        {
            foreach (Socket s in connectList)
            {
                socket.ConnectTo(s);
            }
        }

        public void Disconnect()
        {
            Cone findCone = null;
            foreach (Socket s in connectList)
            {
                // Cones are looked up by socket pair each time rather than stored, and a pair with
                // no cone is skipped.
                findCone = Cone.FindConeBetweenSockets(socket, s);
                if (findCone != null)
                {
                    findCone.DeleteConnection();
                }
            }
        }

        public void Clear()
        {
            connectList.Clear();
        }
    }

    protected List<SocketGraph> graphs;

    /// <summary>
    /// The constructor performs the deletion itself: it captures every socket's links, then removes
    /// all collected cones and hides the node.
    /// </summary>
    public HistoryRecDelete(Node target)
    {
        _target = target;
        _target.isSelect = false;
        List<Cone> findCones = new List<Cone>();
        graphs = new List<SocketGraph>();
        graphs.Add(new SocketGraph(_target.connectionIn, findCones));
        graphs.Add(new SocketGraph(_target.connectionOut, findCones));
        if (_target.connectionOutSelectors != null)
        {
            foreach (Socket s in _target.connectionOutSelectors)
            {
                graphs.Add(new SocketGraph(s, findCones));
            }
        }
        if (_target.attributes != null)
        {
            foreach (Socket s in _target.attributes)
            {
                graphs.Add(new SocketGraph(s, findCones));
            }
        }
        // Cones are deleted only after all sockets have been scanned, so each graph records the
        // links as they were before deletion.
        foreach (Cone c in findCones)
        {
            c.DeleteConnection();
        }
        findCones.Clear();
        _target.isHidden = true;
    }

    public override void Undo()
    {
        _target.isHidden = false;
        foreach (SocketGraph g in graphs)
        {
            g.Connect();
        }
        if (_target.info.nodeType == NodeType.Comment || _target.custom)
        {
            Node.AddNodeToSearch(_target);
            HistoryState.isNeedResearchAfterStep = true;
        }
    }

    public override void Redo()
    {
        // Redo repeats the constructor's work from the stored graphs: links are removed first,
        // then the node is hidden.
        foreach (SocketGraph g in graphs)
        {
            g.Disconnect();
        }
        _target.isHidden = true;
        if (_target.info.nodeType == NodeType.Comment || _target.custom)
        {
            Node.RemoveNodeFromSearch(_target);
            HistoryState.isNeedResearchAfterStep = true;
        }
    }


    /// <summary>
    /// When dropped while undone, the node is visible and linked again, so only the graphs are
    /// released.
    /// </summary>
    public override void ClearAsRedo()
    {
        foreach (SocketGraph g in graphs)
        {
            g.Clear();
        }
        graphs.Clear();
        base.ClearAsRedo();
    }

    /// <summary>
    /// When dropped while the deletion stands, the hidden node is deleted for real along with the
    /// graphs.
    /// </summary>
    public override void ClearAsUndo()
    {
        foreach (SocketGraph g in graphs)
        {
            g.Clear();
        }
        graphs.Clear();

        if (_target != null && !ReferenceEquals(_target, null))
        {
            _target.DeleteNode();
        }
        base.ClearAsUndo();
    }


}
