/*
 * Turns touch handling off or on for the objects in the Object socket, using the State flag. Every
 * target gets its BasicObject flag set. UI objects, recognised by having a RectTransform, also get
 * a CanvasGroup whose raycast blocking and interactivity are set to the opposite of the flag.
 */
using UnityEngine;

namespace GalvoVo.Actions {

    public class IgnoreTouch : BasicAction {

        private const string OBJECT = "Object";
        private const string FLAG = "State";

        private GameObject [] _targetObjects;

        public override void DoAction(BasicCondition parentCondition) {
            base.DoAction(parentCondition);

            string objectValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectValue);

            bool flag = Expressions.StringToBool(parameters.GetSocketData(FLAG, null));

            if (_targetObjects != null) {
                for (int i = 0; i < _targetObjects.Length; i++) {
                    // Assumes each target carries a BasicObject component.
                    _targetObjects[i].GetComponent<BasicObject>().ignoreRaycast = flag;

                    if (_targetObjects[i].GetComponent<RectTransform>() != null) {

                        // A CanvasGroup is added on first use and stays on the object when the
                        // flag is later cleared.
                        if(_targetObjects[i].GetComponent<CanvasGroup>() == null) {
                            _targetObjects[i].AddComponent<CanvasGroup>();
                        }

                        // State true means touches are ignored, so blocksRaycasts and interactable
                        // both become false.
                        _targetObjects[i].GetComponent<CanvasGroup>().blocksRaycasts = !flag;
                        _targetObjects[i].GetComponent<CanvasGroup>().interactable = !flag;
                    }
                }
            }

            DoNext(mainEvent);
        }
    }

}
