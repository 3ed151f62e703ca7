/*
 * Handles collision-end and trigger-exit events pushed through RunEvent, firing only when the
 * sender's objectId equals the Object socket. The sender and the other object are added to the
 * referenced objects, and the other object's id goes to the Other socket. Data that is neither
 * Collision nor Collider is logged as an error and returns false.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class CollisionEnded : BasicCondition {
        private const string OBJECT = "Object";
        private const string OTHER = "Other";

        public override void InitCondition() {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object data1, bool data2 = false) {
            var selectedObject = parameters.GetSocketData(OBJECT, null);
            if (sender.objectId != selectedObject) return false;

            LogicUtilities.AddReferencedObject(this, sender.gameObject);
            if (data1 is Collision) {
                Console.Log("Collision ended Happend by " + sender.name, this);
                var collision = (Collision)data1;
                // Reads collision.collider rather than a contact, and no Point socket is written
                // here. The collider's game object must have a MeshObjectCollider whose
                // parentObject supplies the id.
                LogicUtilities.AddReferencedObject(this, collision.collider.gameObject.GetComponent<MeshObjectCollider>().parentObject.gameObject);
                parameters.SetSocketData(OTHER, collision.collider.gameObject.GetComponent<MeshObjectCollider>().parentObject.objectId, this);
            }
            else {
                if (data1 is Collider) {
                    Console.Log("Trigger ended Happend by " + sender.name, this);
                    var collider = (Collider)data1;
                    LogicUtilities.AddReferencedObject(this, collider.gameObject.GetComponent<MeshObjectCollider>().parentObject.gameObject);
                    parameters.SetSocketData(OTHER, collider.gameObject.GetComponent<MeshObjectCollider>().parentObject.objectId, this);
                }
                else {
                    Console.LogError("Failed to read collision data", this);
                    return false;
                }
            }
            return DoAction();
        }
    }
}
