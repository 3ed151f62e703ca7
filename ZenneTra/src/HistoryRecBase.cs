/// <summary>
/// Base history record that stores the affected node. Undo and Redo do nothing, and both clear
/// methods only drop the node reference.
/// </summary>
public class HistoryRecBase
{
    protected Node _target;

    public virtual void Undo()
    {
    }

    public virtual void Redo()
    {
    }

    public virtual void ClearAsRedo()
    {
        _target = null;
    }

    public virtual void ClearAsUndo()
    {
        _target = null;
    }


}
