/*
 * Branches on whether any object from the Video socket is a playing VideoObject, choosing "y" if
 * at least one is and "n" otherwise. Each playing video is added as a referenced object of the
 * parent condition. If GetValidObjects returns null, an error dialog is shown and DoNext is never
 * called, so the chain halts here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions {

    public class IsVideoPlaying : BasicAction {

        private const string VIDEO = "Video";
        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            string videoValue = parameters.GetSocketData(VIDEO, parentCondition);

            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, videoValue);
            // The default answer is set before the scan so that it holds when nothing is playing.
            chosenSelector = "n";
            if (_targetObjects != null) {

                for (int i = 0; i < _targetObjects.Length; i++) {
                    // Objects without a VideoObject are passed over without any message.
                    if(_targetObjects[i].GetComponent<VideoObject>() != null) {
                        if(_targetObjects[i].GetComponent<VideoObject>().status == VideoStatus.Playing) {
                            chosenSelector = "y";
                            LogicUtilities.AddReferencedObject(parentCondition, _targetObjects[i].gameObject);
                        }
                    }
                }

                DoNext(mainEvent);

            } else {
                SystemDialogUtility.SetDialogBox("Error", "Video Object Not Found.", null, "OK");
            }
        }
    }
}
