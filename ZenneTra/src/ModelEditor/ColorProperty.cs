/*
 * Connects a colour picker widget to a material property. Initialize keeps the property, callback
 * and starting colour and sets up the widget on the same object. When a colour is confirmed, the
 * new colour, alpha included, is sent as a string to the callback.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

namespace ModelEditor
{
    public class ColorProperty : WidgetProperty_Color
    {
        public Text label;
        protected RGBColor _defaultColor;
        protected MaterialProperty _materialProperty;
        protected Action<MaterialProperty, string> _onChange;

        public void Initialize(MaterialProperty materialProperty, Action<MaterialProperty, string> onChange, RGBColor defaultColor)
        {
            _materialProperty = materialProperty;
            _onChange = onChange;
            _defaultColor = defaultColor;

            var widgetColor = GetComponent<WidgetProperty_Color>();
            // The property name is passed as both of the first two arguments. The confirm handler
            // is the only callback supplied here.
            widgetColor.Initialize(_materialProperty.Name, _materialProperty.Name, null, null, _OnColorConfirm, _defaultColor);

            label.text = _materialProperty.Name;
        }

        private void _OnColorConfirm(RGBColor oldColor, RGBColor newColor)
        {
            // The old colour is ignored; only the confirmed colour reaches the callback.
            _onChange(_materialProperty, newColor.ToStringWithAlpha());
        }
    }
}
