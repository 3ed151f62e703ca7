/*
 * Abstract component base that holds a material property and its change callback for subclasses.
 */
using System;
using UnityEngine;

namespace ModelEditor
{
    public abstract class ShaderPropertyItem : MonoBehaviour
    {
        protected MaterialProperty _materialProperty;
        protected Action<MaterialProperty, string> _onChange;
    }
}
