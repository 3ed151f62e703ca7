/*
 * Starts a linear iTween move of every object from the Object socket toward the world position of
 * the first object from the Target socket, at the Speed socket's rate. DoAction gathers the inputs
 * into fields and, when everything is present, hands off through ActionDelayObject.Create.
 * BeforeDoNext then reads those fields to start the tweens and continue the chain. A null object
 * list, a missing destination or zero speed skips the tween and continues at once.
 */
using System;
using UnityEngine;

namespace GalvoVo.Actions {

    public class MoveTowardsObject : BasicAction {

        private const string OBJECT = "Object";
        private const string TARGET = "Target";
        private const string SPEED = "Speed";

        private GameObject[] _targetObjects;
        private GameObject _sourceObject;
        private float _speed = 1;

        public override void DoAction(BasicCondition parentCondition) {

            base.DoAction(parentCondition);

            _speed = Expressions.StringToFloat(parameters.GetSocketData(SPEED, null));

            string targetValue = parameters.GetSocketData(TARGET, parentCondition);
            GameObject[] targetObjects = LogicUtilities.GetValidObjects(parentCondition, targetValue);

            // Only the first resolved object is used as the destination.
            _sourceObject = targetObjects != null ? targetObjects[0] : null;

            string objectValue = parameters.GetSocketData(OBJECT, parentCondition);
            _targetObjects = LogicUtilities.GetValidObjects(parentCondition, objectValue);

            if (_targetObjects != null
                && _sourceObject != null
                && _speed != 0) {
                ActionDelayObject.Create(this, 0f, null);
            } else {
                // This branch passes parentCondition to DoNext, where the other path passes
                // mainEvent.
                DoNext(parentCondition);
            }
        }

        /// <summary>
        /// Relies on DoAction having taken the tween branch, because it reads the fields stored
        /// there without checking them.
        /// </summary>
        public override void BeforeDoNext(BasicCondition parentCondition) {
            for (int i = 0; i < _targetObjects.Length; i++) {
                // The destination is sampled once here, so the tween does not follow the target if
                // it moves afterwards. Because the tween is driven by "speed", its duration grows
                // with the distance.
                iTween.MoveTo(_targetObjects[i], iTween.Hash("position", _sourceObject.transform.position, "speed", _speed, "easetype", iTween.EaseType.linear));
            }
            DoNext(mainEvent);
        }
    }
}
