/*
 * Keeps undo and redo as stacks of entries, each entry a list of widget changes with before and
 * after states. SaveWidgetHistory records at once or queues the history for LateUpdate. Recording
 * takes the widget's last savedState as before, calls SaveState and takes the new one as after,
 * then clears the redo stack. Undo and Redo pop an entry, apply before or after to each widget
 * through StageManager, and push it onto the other stack. Shortcuts are read only while the scene
 * editor is active and no popup is open.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Undo and redo of the scene editor's widgets. Each history entry holds, for every widget it names, the widget's state
/// before the change (its last saved state) and after it; a removed widget waits in the stage's graveyard.
/// </summary>
public class HistoryManager : MonoBehaviour
{
    public static HistoryManager instance;

    private class WidgetChange
    {
        public WidgetBase widget;
        public WidgetState before;
        public WidgetState after;
    }

    /// <summary>
    /// The last element of each list is the top of its stack.
    /// </summary>
    private List<List<WidgetChange>> _undoStack = new List<List<WidgetChange>>();
    private List<List<WidgetChange>> _redoStack = new List<List<WidgetChange>>();
    /// <summary>
    /// Histories queued here are recorded in LateUpdate, after the frame's Update calls have
    /// changed the widgets.
    /// </summary>
    private List<WidgetHistory> _pending = new List<WidgetHistory>();

    public void Initialize()
    {
        instance = this;
        Clear();
    }

    /// <summary>
    /// Records the widgets' change; unless saveImmediately, their new state is taken at the end of the frame,
    /// once the caller has finished changing them.
    /// </summary>
    public void SaveWidgetHistory(WidgetHistory history, bool saveImmediately)
    {
        if (saveImmediately)
        {
            _Record(history);
        }
        else
        {
            _pending.Add(history);
        }
    }

    public void Clear()
    {
        _undoStack.Clear();
        _redoStack.Clear();
        _pending.Clear();
    }

    public void Undo()
    {
        _Step(_undoStack, _redoStack, true);
    }

    public void Redo()
    {
        _Step(_redoStack, _undoStack, false);
    }

    private void Update()
    {
        if (PopupManager.instance.isAnyPopupOpen || !MainManager.instance.sceneEditorModule.IsCurrentActiveState())
        {
            return;
        }

        // Undo and redo are checked separately, so a frame with both keys pressed does both.
        bool isModifier = Input.GetKey(InputManager.optionsHold) || Input.GetKey(KeyCode.LeftShift);

        if (isModifier && Input.GetKeyDown(InputManager.undoTap))
        {
            Undo();
        }
        if (isModifier && Input.GetKeyDown(InputManager.redoTap))
        {
            Redo();
        }
    }

    private void LateUpdate()
    {
        // The pending list is cleared only after every queued history has been recorded.
        foreach (WidgetHistory history in _pending.ToArray())
        {
            _Record(history);
        }
        _pending.Clear();
    }

    private void _Record(WidgetHistory history)
    {
        List<WidgetChange> entry = new List<WidgetChange>();

        foreach (WidgetBase widget in history.widgets)
        {
            // Missing widgets are skipped; if none are left, no entry is pushed and the redo stack
            // is kept.
            if (widget == null)
            {
                continue;
            }

            // before is whatever the widget last saved, which after a previous record or apply is
            // its state at that point.
            WidgetState before = widget.savedState;
            widget.SaveState();
            entry.Add(new WidgetChange { widget = widget, before = before, after = widget.savedState });
        }

        if (entry.Count > 0)
        {
            _undoStack.Add(entry);
            // Any new change drops every redo entry.
            _redoStack.Clear();
        }
    }

    private void _Step(List<List<WidgetChange>> from, List<List<WidgetChange>> to, bool back)
    {
        if (from.Count == 0)
        {
            return;
        }

        List<WidgetChange> entry = from[from.Count - 1];
        from.RemoveAt(from.Count - 1);

        foreach (WidgetChange change in entry)
        {
            // Each widget gets the state of the chosen side; undoing an entry whose before is null
            // removes the widget.
            _Apply(change.widget, back ? change.before : change.after);
        }

        to.Add(entry);
    }

    private void _Apply(WidgetBase widget, WidgetState state)
    {
        StageManager stageManager = StageManager.instance;

        // A null or dead state means the widget did not exist on that side. It is taken off the
        // stage, and its saved state is refreshed so the next record starts from there.
        if (state == null || !state.isAlive)
        {
            if (widget.isAlive)
            {
                stageManager.RemoveWidget(widget, false);
            }
            widget.SaveState();
            return;
        }

        // A dead widget is put back on the stage before its data is loaded.
        if (!widget.isAlive)
        {
            stageManager.AssignWidgetToStage(widget, true);
            widget.isAlive = true;
        }

        widget.Load(state.dataState);

        // Selection is part of the state: the widget becomes selected, or gives up the selection
        // only if it holds it, leaving any other widget's selection alone.
        if (state.isSelected)
        {
            stageManager.selectedWidget = widget;
        }
        else if (stageManager.selectedWidget == widget)
        {
            stageManager.selectedWidget = null;
        }

        // Saving after applying keeps savedState equal to what is shown, so the next record's
        // before is this state.
        widget.SaveState();
    }
}
