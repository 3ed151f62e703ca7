/*
 * Pauses the VideoObject on each object resolved from the Target socket, and shows an error dialog
 * naming any resolved object that lacks that component.
 */
using UnityEngine;

namespace GalvoVo.Actions {
    public class PauseVideo : BasicAction {
        private const string OBJECT = "Target";
        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);
            var data = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, data);

            // A null result from GetValidObjects skips the loop, but the chain still moves on.
            if (_targetObjects != null) {
                for (var i = 0; i < _targetObjects.Length; i++) {
                    if (_targetObjects[i].GetComponent<VideoObject>() != null) {
                        _targetObjects[i].GetComponent<VideoObject>().Pause();
                    }
                    else {
                        SystemDialogUtility.SetDialogBox("Error", "Trying to pause video on an invalid object. (" + _targetObjects[i].name + ")", null, "OK");
                    }
                }
            }
            // Runs whether or not any video was paused, so a bad target never stalls the logic
            // chain.
            DoNext(mainEvent);
        }
    }
}
