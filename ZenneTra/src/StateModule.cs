using UnityEngine;

/// <summary>
/// One of the editor's modules (scene editor, library, logic) that MainManager switches between through the top tabs.
/// </summary>
public abstract class StateModule : MonoBehaviour
{
    [SerializeField]
    protected RectTransform _uiObject;

    /// <summary>
    /// Every hook does nothing by default, so subclasses override only the ones they need.
    /// </summary>
    public virtual void Initialize()
    {
    }

    public virtual void OnStateModuleEnter()
    {
    }

    public virtual void OnStateModuleExit()
    {
    }

    public virtual void Unload()
    {
    }

    public RectTransform GetUIObject()
    {
        return _uiObject;
    }

    public bool IsCurrentActiveState()
    {
        // Returns false instead of throwing while MainManager.instance is not set yet.
        return MainManager.instance != null && MainManager.instance.currentActiveState() == this;
    }
}
