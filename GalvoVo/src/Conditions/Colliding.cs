/*
 * Handles collision and trigger events pushed through RunEvent, and fires only when the sender's
 * objectId matches the Object socket. The sender and the other object are both added to the
 * referenced objects; the other object's id goes to Other and a point to Point. A Collision gives
 * its first contact point, while a Collider gives the point on its bounds nearest the sender. Any
 * other data is logged as an error and does not fire.
 */
using UnityEngine;

namespace GalvoVo.Conditions {
    public class Colliding : BasicCondition {
        private const string OBJECT = "Object";
        private const string OTHER = "Other";
        private const string POINT = "Point";

        public override void InitCondition() {
            base.InitCondition();
        }

        public override bool RunEvent(BasicObject sender, object data1, bool data2 = false) {
            var selectedObject = parameters.GetSocketData(OBJECT, null);
            // Every collider of the scene can push here, so this filter keeps only the object
            // chosen in the node.
            if (sender.objectId != selectedObject) return false;

            LogicUtilities.AddReferencedObject(this, sender.gameObject);
            if (data1 is Collision) {
                Console.Log("Collision Happening by " + sender.name, this);
                var collision = (Collision)data1;
                // The hit collider's game object must carry a MeshObjectCollider. Its parentObject
                // is the BasicObject whose game object and objectId are recorded.
                LogicUtilities.AddReferencedObject(this, collision.contacts[0].otherCollider.gameObject.GetComponent<MeshObjectCollider>().parentObject.gameObject);
                parameters.SetSocketData(OTHER, collision.contacts[0].otherCollider.gameObject.GetComponent<MeshObjectCollider>().parentObject.objectId, this);
                parameters.SetSocketData(POINT, collision.contacts[0].point.ToString(), this);
            }
            else {
                if (data1 is Collider) {
                    Console.Log("Trigger Happening by " + sender.name, this);
                    var collider = (Collider)data1;
                    LogicUtilities.AddReferencedObject(this, collider.gameObject.GetComponent<MeshObjectCollider>().parentObject.gameObject);
                    parameters.SetSocketData(OTHER, collider.gameObject.GetComponent<MeshObjectCollider>().parentObject.objectId, this);
                    parameters.SetSocketData(POINT, collider.ClosestPointOnBounds(sender.transform.position).ToString(), this);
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
