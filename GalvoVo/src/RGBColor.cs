/*
 * Stores a colour as four floats and converts between Unity Color and the semicolon-separated text
 * form used in stored properties.
 */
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

        /// <summary>
        /// Leaves every component at 0, alpha included, so the colour is transparent black.
        /// </summary>
        public RGBColor()
        {
        }

        public RGBColor(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public RGBColor(Color color)
        {
            FromUnityColor(color);
        }

        public void FromStringWithAlpha(string value)
        {
            // Needs at least four parts; fewer throws IndexOutOfRangeException, and extra parts
            // are ignored.
            string[] values = value.Split(';');

            r = Expressions.StringToFloat(values[0]);
            g = Expressions.StringToFloat(values[1]);
            b = Expressions.StringToFloat(values[2]);
            a = Expressions.StringToFloat(values[3]);
        }

        public string ToStringWithAlpha()
        {
            // Writes the order that FromStringWithAlpha reads, e.g. opaque red gives "1;0;0;1".
            return r + ";" + g + ";" + b + ";" + a;
        }

        public void FromUnityColor(Color color)
        {
            r = color.r;
            g = color.g;
            b = color.b;
            a = color.a;
        }

        public Color ToUnityColor()
        {
            return new Color(r, g, b, a);
        }

        public Color ToUnityColorWithAlpha(float alpha)
        {
            return new Color(r, g, b, alpha);
        }
    }
}
