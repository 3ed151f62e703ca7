/*
 * Undo record for a node's name together with one boolean flag, whose meaning depends on the node
 * kind.
 */
using UnityEngine;
using ZenneTra.Logic;

public class HistoryRecNodeRename : HistoryRecBase
{
    protected string _sFrom;
    protected string _sTo;
    protected bool _tFrom;
    protected bool _tTo;

    public HistoryRecNodeRename(Node node, string sFrom, string sTo, bool tFrom, bool tTo)
    {
        _target = node;
        _sFrom = sFrom;
        _tFrom = tFrom;
        _tTo = tTo;
        _sTo = sTo;
    }

    public override void Undo()
    {
        SetName(_sFrom, _tFrom);
    }

    public override void Redo()
    {
        SetName(_sTo, _tTo);
    }

    /// <summary>
    /// toggle sets delay on Selector nodes and expose on Comment nodes, and also on Variable nodes
    /// inside a custom node. An exposed comment is wrapped in &lt;b&gt; tags unless it already
    /// contains one, so "Note" becomes "&lt;b&gt;Note&lt;/b&gt;". Comments and variables are then
    /// refreshed in search.
    /// </summary>
    protected void SetName(string name, bool toggle)
    {
        if (_target.info.nodeName == Node.Selector)
        {
            _target.delay = toggle;
        }
        if (_target.info.nodeType == NodeType.Comment)
        {
            _target.expose = toggle;
            if (_target.expose && !name.Contains(@"<b>"))
            {
                name = @"<b>" + name + @"</b>";
            }
        }
        _target.SetName(name, true);
        if (LogicModule.inst.toolbox.IsCustomNode() && _target.info.nodeType == NodeType.Variable)
            _target.expose = toggle;

        if (_target.info.nodeType == NodeType.Comment || _target.info.nodeType == NodeType.Variable)
        {
            Node.RefreshNodeInSearch(_target);
        }
    }
}
