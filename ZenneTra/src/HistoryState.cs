/*
 * Groups the records of one user step so that they are undone or redone together, in the order
 * they were added. A static flag lets the records ask for one node search after the whole group
 * has replayed, instead of one search per record.
 */
using System.Collections.Generic;
using UnityEngine;

public class HistoryState
{
    #region variables

    /// <summary>
    /// This flag is shared by every state and is reset after the search, so a request made during
    /// one replay triggers exactly one Search call.
    /// </summary>
    public static bool isNeedResearchAfterStep = false;
    /// <summary>
    /// Created on the first AddRecord; it is null before that and after ClearAsRedo, and isEmpty
    /// treats null the same as an empty list.
    /// </summary>
    public List<HistoryRecBase> nodes;
    public int index = 0;

    #endregion //variables

    #region methods

    public bool isEmpty
    {
        get
        {
            return nodes == null || nodes.Count == 0;
        }
    }
    public void AddRecord(HistoryRecBase node)
    {
        if (nodes == null)
            nodes = new List<HistoryRecBase>();
        nodes.Add(node);
    }
    /// <summary>
    /// Records are replayed in the order they were added, for Undo as well as for Redo.
    /// </summary>
    public void Undo()
    {
        foreach (HistoryRecBase rec in nodes)
        {
            rec.Undo();
        }
        if (isNeedResearchAfterStep)
        {
            LogicModule.inst.nodeSearch.Search();
            isNeedResearchAfterStep = false;
        }
    }
    public void Redo()
    {
        foreach (HistoryRecBase rec in nodes)
        {
            rec.Redo();
        }
        if (isNeedResearchAfterStep)
        {
            LogicModule.inst.nodeSearch.Search();
            isNeedResearchAfterStep = false;
        }
    }
    /// <summary>
    /// Leaves nodes null, so the state reports isEmpty afterwards.
    /// </summary>
    public void ClearAsRedo()
    {
        foreach (HistoryRecBase rec in nodes)
        {
            rec.ClearAsRedo();
        }
        nodes.Clear();
        nodes = null;
    }
    #endregion
}
