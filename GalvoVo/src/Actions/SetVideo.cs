/*
 * Loads the video asset named by the AssetId socket into the VideoObject of each object resolved
 * from the Target socket. Objects without that component get an error dialog.
 */
using UnityEngine;

namespace GalvoVo.Actions {
    public class SetVideo : BasicAction {
        private const string OBJECT = "Target";
        private const string ASSET = "AssetId";
        private GameObject[] _targetObjects;

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);
            var data = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, data);
            // The asset id is read with no condition context, unlike Target.
            var assetId = parameters.GetSocketData(ASSET, null);

            // A missing or empty id is logged and the chain continues without touching any target,
            // so a bad id never stalls the flow.
            if (string.IsNullOrEmpty(assetId)) {
                Console.Log("invalid assetID", this);
                DoNext(mainEvent);
                return;
            }
            if (_targetObjects != null) {
                for (var i = 0; i < _targetObjects.Length; i++) {
                    if (_targetObjects[i].GetComponent<VideoObject>() != null) {
                        _targetObjects[i].GetComponent<VideoObject>().SetVideo(assetId);
                    }
                    else {
                        SystemDialogUtility.SetDialogBox("Error", "Trying to set video on an invalid object. (" + _targetObjects[i].name + ")", null, "OK");
                    }
                }
            }
            DoNext(mainEvent);
        }
    }
}
