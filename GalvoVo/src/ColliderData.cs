/*
 * Maps the saved collider type to a Unity collider. CreatCollider adds a box, sphere or capsule
 * component to the target, sized from the saved fields and shifted by offset, then copies
 * isTrigger. For none or any other type string it adds nothing and returns null.
 */
using System;
using UnityEngine;

namespace GalvoVo
{
    // A model widget's collider as the Creator saves it (DataManager.ColliderData), and the collider built from it.
    [Serializable]
    public class ColliderData
    {
        /// <summary>
        /// Defaults to none, so data saved without a collider yields no component.
        /// </summary>
        public string type = Types.NONE;

        public struct Types
        {
            public const string NONE = "none";
            public const string BOX = "box";
            public const string SPHERE = "sphere";
            public const string CAPSULE = "capsule";
        }
        public Vector3 size;
        public Vector3 visSize;
        public float radius;
        public float visRadius;
        public Vector3 offset;
        public bool isTrigger;

        public static Collider CreatCollider(GameObject target, ColliderData data)
        {
            Collider collider = null;

            switch (data.type)
            {
                case Types.BOX:
                    // Box and sphere use size and radius; the vis fields are read only for the
                    // capsule below.
                    BoxCollider box = target.AddComponent<BoxCollider>();
                    box.center = data.offset;
                    box.size = data.size;
                    collider = box;
                    break;
                case Types.SPHERE:
                    SphereCollider sphere = target.AddComponent<SphereCollider>();
                    sphere.center = data.offset;
                    sphere.radius = data.radius;
                    collider = sphere;
                    break;
                case Types.CAPSULE:
                    // the Creator keeps a capsule's dimensions only as entered: radius and length
                    CapsuleCollider capsule = target.AddComponent<CapsuleCollider>();
                    capsule.center = data.offset;
                    capsule.radius = data.visRadius;
                    // Height comes from visSize.y, so the capsule lies along the collider's
                    // default Y axis.
                    capsule.height = data.visSize.y;
                    collider = capsule;
                    break;
            }

            if (collider != null)
            {
                collider.isTrigger = data.isTrigger;
            }

            return collider;
        }
    }
}
