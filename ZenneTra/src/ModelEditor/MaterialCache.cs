/*
 * Holds scene-configured pairs of an id and a material. A static lookup finds the instance through
 * OMap and scans the pairs in order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ModelEditor
{
    public class MaterialCache : MonoBehaviour
    {
        [System.Serializable]
        public class MaterialCacheItem
        {
            public string ID;
            public Material Material;
        }

        public List<MaterialCacheItem> Cache = new List<MaterialCacheItem>();

        public static Material Get(string id)
        {
            foreach (var item in OMap.Get<MaterialCache>().Cache)
            {
                if (item.ID == id)
                {
                    return item.Material;
                }
            }
            // Returns null when no id matches; if ids repeat, the first match wins.
            return null;
        }
    }
}
