/*
 * When RunEvent is pushed, writes the sender's objectId to the EngineObject socket and the passed
 * name to the Object socket, then fires the linked action.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class AudioEnded : BasicCondition {
        private const string OBJECT = "Object";
        private const string ENGINEOBJECT = "EngineObject";

        public override void InitCondition() {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object gameObjectName, bool fromBool) {
            parameters.SetSocketData(ENGINEOBJECT, sender.objectId, null);
            // gameObjectName must not be null, because ToString is called on it directly.
            parameters.SetSocketData(OBJECT, gameObjectName.ToString(), null);
            Console.Log(gameObjectName.ToString(), this);
            return DoAction();
        }
    }
}
