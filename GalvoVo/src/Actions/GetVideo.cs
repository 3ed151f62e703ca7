/*
 * For each object resolved from the Target socket, reports the object's video through AssetId and
 * whether it has an asset ID through Result. Objects without a VideoObject raise an error dialog
 * and are skipped, and the chain continues either way. With several targets, each one overwrites
 * both sockets, so the last VideoObject in the array decides the output.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalvoVo.Actions {

    public class GetVideo : BasicAction {
        private const string OBJECT = "Target";
        private const string ASSET = "AssetId";
        private const string RESULT = "Result";

        private GameObject[] _targetObjects;
        /// <summary>
        /// Reset at the start of each call so a value from an earlier call is not carried over.
        /// </summary>
        private bool _result = false;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);
            _result = false;

            string objectValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectValue);

            if (_targetObjects != null) {
                for (int i = 0; i < _targetObjects.Length; i++) {

                    if (_targetObjects[i].GetComponent<VideoObject>() != null) {

                        // True only for a non-null, non-empty asset ID.
                        if(!string.IsNullOrEmpty(_targetObjects[i].GetComponent<VideoObject>().assetID)) {
                            _result = true;
                        } else {
                            _result = false;
                        }

                        parameters.SetSocketData(ASSET, _targetObjects[i].GetComponent<VideoObject>().GetVideo(), null);
                        parameters.SetSocketData(RESULT, _result.ToString(), null);
                    } else {
                        // The loop keeps going after this, so one bad object does not stop the
                        // others from being read.
                        SystemDialogUtility.SetDialogBox("Error", "Trying to get video from an invalid object. (" + _targetObjects[i].name + ")", null, "OK");
                    }
                }
            }
            DoNext(mainEvent);
        }
    }
}
