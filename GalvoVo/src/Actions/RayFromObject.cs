/*
 * Casts a ray from the first object matched by the Object socket. It starts at that object's
 * position plus Offset and runs Distance units along its forward axis. Hits are sorted nearest
 * first and resolved to BasicObjects. The first resolved object is referenced in the condition,
 * and its id and hit point go to the Other and Point sockets. When nothing resolves, Other is
 * cleared and Point is set to the zero vector. When no shooting object matched, both sockets are
 * left alone.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace GalvoVo.Actions
{
    public class RayFromObject : BasicAction
    {
        private const string OBJECT     = "Object";
        private const string OFFSET     = "Offset";
        private const string DISTANCE   = "Distance";
        private const string OBJECT_HIT = "Other";
        private const string POINT      = "Point";

        private GameObject[] _shootingObjects;

        public override void DoAction(BasicCondition parentCondition)
        {
            base.DoAction(parentCondition);

            string object_id = parameters.GetSocketData(OBJECT);
            _shootingObjects = LogicUtilities.GetValidObjects(parentCondition, object_id);
            
            float distance = Expressions.StringToFloat(parameters.GetSocketData(DISTANCE));
            Vector3 offset = Expressions.StringToVector3(parameters.GetSocketData(OFFSET));

            if (_shootingObjects != null && _shootingObjects.Length > 0)
            {
                RaycastHit[] hits = ShootRay(_shootingObjects[0].transform.position + offset, 
                    _shootingObjects[0].transform.forward, distance);
                // RaycastAll returns hits in no set order, so sorting by distance is what puts the
                // nearest hit first.
                Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

                BasicObject[] receivingObjects = GetObjectsFromRay(hits);

                if (receivingObjects != null && receivingObjects.Length > 0)
                {
                    BasicObject receivingObject = receivingObjects[0];

                    LogicUtilities.AddReferencedObject(parentCondition, receivingObject.gameObject);

                    parameters.SetSocketData(OBJECT_HIT, receivingObject.objectId, parentCondition);
                    // The point comes from the first hit, after sorting the nearest, whose
                    // collider resolves to the chosen object, and is written with four decimals.
                    parameters.SetSocketData(POINT, Array.Find(hits, h => SceneUtilities.CheckForBasicObject(h.collider.gameObject) == receivingObject).point.ToString("F4"));
                }
                else
                {
                    parameters.SetSocketData(OBJECT_HIT, string.Empty);
                    parameters.SetSocketData(POINT, Vector3.zero.ToString());
                }
            }

            DoNext(mainEvent);
        }

        /// <summary>
        /// Sets a Raycast itself with a set distance to point to
        /// </summary>
        /// <param name="distance">The distance where the raycast looks</param>
        public RaycastHit[] ShootRay(Vector3 rayOrigin, Vector3 direction, float distance)
        {
            // NameToLayer returns -1 when no Prototypes layer exists, which selects the default
            // raycast layers instead. Layer 8 would give a mask of 1 << 8 = 256.
            int layer = LayerMask.NameToLayer("Prototypes");
            RaycastHit[] raycastHits = Physics.RaycastAll(rayOrigin, direction,
                           distance, layer >= 0 ? 1 << layer : Physics.DefaultRaycastLayers);

            return raycastHits;
        }

        /// <summary>
        /// Returns the object the ray has hit
        /// </summary>
        public BasicObject[] GetObjectsFromRay(RaycastHit[] hits)
        {
            List<GameObject> receivedObjects = new List<GameObject>();

            for (int i = 0; i < hits.Length; i++)
            {
                // Colliders are collected in the sorted order of the hits before being resolved to
                // BasicObjects.
                receivedObjects.Add(hits[i].collider.gameObject);
            }

            return LookInput.GetLookTargetBasicObjects(receivedObjects.ToArray());
        }
    }
}
