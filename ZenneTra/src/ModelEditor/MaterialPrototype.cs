/*
 * Component holding one preset material definition, offered by the editor as a selectable material
 * type.
 */
using UnityEngine;

namespace ModelEditor
{
    public class MaterialPrototype : MonoBehaviour
    {
        public MaterialData Data;
    }
}
