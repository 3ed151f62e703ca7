using System;
using UnityEngine;

namespace GalvoVo
{
    // A colour held as text "r;g;b;a" (components 0-1), the way colour properties are stored.
    [Serializable]
    public class RGBColor
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public void FromStringWithAlpha(string value)
        {
            string[] values = value.Split(';');

            r = Expressions.StringToFloat(values[0]);
            g = Expressions.StringToFloat(values[1]);
            b = Expressions.StringToFloat(values[2]);
            a = Expressions.StringToFloat(values[3]);
        }

        public Color ToUnityColor()
        {
            return new Color(r, g, b, a);
        }
    }
}
