/*
 * Starts playback on each object resolved from the Target socket that has a VideoObject component.
 * Unlike pause, stop and set, objects without one are passed over with no dialog.
 */
using UnityEngine;

namespace GalvoVo.Actions {
    public class PlayVideo : BasicAction {
        private const string OBJECT = "Target";
        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);
            var data = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, data);
            Console.Log("Trying to play video on " + data + " objects", this);
            // With null targets the loop is skipped, and DoNext still runs.
            if (_targetObjects != null) {
                for (var i = 0; i < _targetObjects.Length; i++) {
                    if (_targetObjects[i].GetComponent<VideoObject>() != null) {
                        _targetObjects[i].GetComponent<VideoObject>().Play();
                    }
                }
            }
            DoNext(mainEvent);
        }
    }
}
