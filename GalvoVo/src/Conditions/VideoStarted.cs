/*
 * When RunEvent is pushed, writes the sender's objectId to EngineObject, the passed name to Object
 * and the pause flag as "True" or "False" to Frompause. Then it fires the linked action, logging
 * nothing.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class VideoStarted : BasicCondition {
        private const string OBJECT = "Object";
        private const string FROMPAUSE = "Frompause";
        private const string ENGINEOBJECT = "EngineObject";

        public override void InitCondition() {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object gameObjectName, bool fromPause) {
            parameters.SetSocketData(ENGINEOBJECT, sender.objectId, null);
            parameters.SetSocketData(OBJECT, gameObjectName.ToString(), null);
            parameters.SetSocketData(FROMPAUSE, fromPause.ToString(), null);
            return DoAction();
        }
    }
}
