/*
 * Routes undo and redo shortcuts to the shared HistoryEngine and tracks the last saved flow state.
 * SaveFlowState drops a snapshot equal to the stored one. Otherwise it stores the snapshot and,
 * outside any custom node dive, mirrors it into the scene's current flow. History steps are
 * refused while a flow map is loading.
 */
using UnityEngine;
using ZenneTra.Logic;

public class FlowHistory : MonoBehaviour
{
    private FlowData _currentHistory;

    private void Update()
    {
        // Shortcuts are ignored while any popup is open.
        if (PopupManager.instance.isAnyPopupOpen) { return; }
        bool isModifier = false;

        // Either the options hold key or left Shift counts as the modifier.
        if (Input.GetKey(InputManager.optionsHold) || Input.GetKey(KeyCode.LeftShift))
        {
            isModifier = true;
        }

        if (isModifier && Input.GetKeyDown(InputManager.undoTap))
        {
            GoBack();
        }
        if (isModifier && Input.GetKeyDown(InputManager.redoTap))
        {
            GoForward();
        }
    }

    public void SaveFlowState(FlowData flowState)
    {
        if (CompareStateToCurrentState(flowState))
        {
            return;
        }
        _currentHistory = flowState;

        // The copy is shallow, so the current flow and the stored state share the same NodeData
        // objects.
        if(LogicModule.inst.toolbox.GetCustomNodeDiveStackCount() == 0 && OMap.Get<GUISceneSelector>().GetCurrentFlow() != null)
        {
            OMap.Get<GUISceneSelector>().GetCurrentFlow().SetDataShallowCopy(flowState);
        }
    }

    private bool CompareStateToCurrentState(FlowData stateToCompare)
    {
        if (_currentHistory == null)
        {
            return false;
        }

        // Differing node counts settle the comparison cheaply, before both states go through
        // FileUtility.GetFlowData for the full check.
        if (stateToCompare.nodeList.Count != _currentHistory.nodeList.Count)
        {
            return false;
        }

        if (FileUtility.GetFlowData(stateToCompare) != FileUtility.GetFlowData(_currentHistory))
        {
            return false;
        }
        return true;
    }

    public void GoForward()
    {
        if (FlowCreator.IsLoading)
        {
            Debug.Log("Canceled Logic history GoForward - a flow map is being loaded");
            return;
        }
        HistoryEngine.inst.GoForward();
    }

    public void GoBack()
    {
        if (FlowCreator.IsLoading)
        {
            Debug.Log("Canceled Logic history GoBack - a flow map is being loaded");
            return;
        }
        HistoryEngine.inst.GoBack();
    }
}
