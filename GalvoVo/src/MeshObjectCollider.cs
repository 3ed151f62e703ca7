using UnityEngine;

namespace GalvoVo
{
    // Marks a collider that belongs to a scene object's child (model part, point), so hits resolve to that object.
    public class MeshObjectCollider : MonoBehaviour
    {
        /// <summary>
        /// The scene object that a hit on this collider resolves to.
        /// </summary>
        public BasicObject parentObject;
    }
}
