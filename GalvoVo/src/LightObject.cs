/*
 * Scene object with no asset, marked loaded in Awake so Activate can toggle it.
 */
using UnityEngine;

namespace GalvoVo{
    public class LightObject : BasicObject {
        void Awake()
        {
            isDoneLoading = true;
        }
    }

}
