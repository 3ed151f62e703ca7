/*
 * Keeps undo and redo history as two stacks of HistoryState groups, each group being one user
 * step. AddRecord appends records to an open group, which it creates when needed and pushes onto
 * undoList at once. SaveState closes that group, so the next record starts a new step. GoBack and
 * GoForward each move the top group from one stack to the other and replay it, and any new record
 * discards the redo stack. Clearing runs as coroutines on MainManager that yield after each
 * record, so large histories are released across frames. Init must run before inst is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HistoryEngine
{
    #region variables

    /// <summary>
    /// Assigned only by Init and null until then.
    /// </summary>
    public static HistoryEngine inst = null;
    /// <summary>
    /// The group that AddRecord is filling, or null between steps; it is already the last item of
    /// undoList while open.
    /// </summary>
    protected HistoryState stateCurrent = null;
    /// <summary>
    /// The last item is the step that GoBack undoes next.
    /// </summary>
    protected List<HistoryState> undoList = new List<HistoryState>();
    /// <summary>
    /// The last item is the step that GoForward redoes next; it is emptied whenever a new record
    /// arrives.
    /// </summary>
    protected List<HistoryState> redoList = new List<HistoryState>();
    #endregion //variables

    #region methods
    public HistoryEngine()
    {
    }
    #region static
    public static void Init()
    {
        inst = new HistoryEngine();
    }
    #endregion //static

    /// <summary>
    /// Records added before the next SaveState share one group and undo together: two AddRecord
    /// calls and then SaveState give one undo step holding both records.
    /// </summary>
    public void AddRecord(HistoryRecBase rec)
    {
        if (redoList.Count > 0)
        {
            MainManager.instance.StartCoroutine(ClearRedo());
        }
        if (stateCurrent == null)
        {
            stateCurrent = new HistoryState();
            undoList.Add(stateCurrent);
        }
        stateCurrent.AddRecord(rec);
    }
    /// <summary>
    /// The list is swapped before the first yield, and Unity runs a coroutine up to its first yield
    /// inside StartCoroutine, so redoList is already empty when the caller continues; a group of
    /// three records then takes three frames to release.
    /// </summary>
    protected IEnumerator ClearRedo()
    {
        List<HistoryState> redoListOld = redoList;
        redoList = new List<HistoryState>();
        foreach (HistoryState st in redoListOld)
        {
            foreach (HistoryRecBase rec in st.nodes)
            {
                rec.ClearAsRedo();
                yield return null;
            }
            st.nodes.Clear();
            st.nodes = null;
        }
        redoListOld.Clear();
    }
    protected IEnumerator ClearUndo()
    {
        List<HistoryState> undoListOld = undoList;
        undoList = new List<HistoryState>();
        foreach (HistoryState st in undoListOld)
        {
            foreach (HistoryRecBase rec in st.nodes)
            {
                rec.ClearAsUndo();
                yield return null;
            }
            st.nodes.Clear();
            st.nodes = null;
        }
        undoListOld.Clear();
    }
    /// <summary>
    /// An empty open group is dropped so it never becomes an undo step; the toolbox flags are then
    /// refreshed.
    /// </summary>
    public void SaveState()
    {
        if (stateCurrent != null && stateCurrent.isEmpty)
        {
            Log.LogT("HistoryEngine.SaveState  - state is empty!");
            undoList.Remove(stateCurrent);
        }
        stateCurrent = null;
        UpdateState();
    }
    /// <summary>
    /// SaveState runs first so that pending records form a group and are undone with it. The group
    /// goes onto the redo stack before it is replayed, and empty groups are skipped by recursing
    /// until a non-empty one is found or the undo stack runs out.
    /// </summary>
    public void GoBack()
    {
        SaveState();
        if (undoList.Count == 0)
        {
            Log.LogW("HistoryEngine.GoBack - skip: 'Undo' steps list is empty");
            return;
        }
        HistoryState state = undoList[undoList.Count - 1];
        redoList.Add(state);
        undoList.Remove(state);

        if (state.isEmpty)
        {
            Log.LogW("HistoryEngine.GoForward - state is empty, get next");
            GoBack();
        }
        else { 
            state.Undo();
            UpdateState();
        }
    }
    /// <summary>
    /// Mirror of GoBack: the top redo group moves back to the undo stack, and empty groups are
    /// skipped by recursion.
    /// </summary>
    public void GoForward()
    {
        SaveState();
        if (redoList.Count == 0)
        {
            Log.LogW("HistoryEngine.GoForward - skip: 'Redo' steps list is empty");
            return;
        }
        HistoryState state = redoList[redoList.Count - 1];
        undoList.Add(state);
        redoList.Remove(state);

        if (state.isEmpty)
        {
            Log.LogW("HistoryEngine.GoForward - state is empty, get next");
            GoForward();
        }
        else
        {
            state.Redo();
            UpdateState();
        }
    }
    /// <summary>
    /// Because each clearing coroutine swaps its list before its first yield, UpdateState below
    /// already sees the emptied lists.
    /// </summary>
    public void Clear()
    {
        SaveState();
        if (redoList.Count > 0)
        {
            MainManager.instance.StartCoroutine(ClearRedo());
        }
        if (undoList.Count > 0)
        {
            MainManager.instance.StartCoroutine(ClearUndo());
        }
        UpdateState();
    }
    /// <summary>
    /// Passes two flags to the toolbox: whether any undo step exists and whether any redo step
    /// exists.
    /// </summary>
    private void UpdateState()
    {
        LogicModule.inst.toolbox.UndoRedoState(undoList.Count > 0, redoList.Count > 0);
    }
    #endregion
}
