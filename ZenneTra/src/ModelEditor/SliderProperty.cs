/*
 * Connects a slider widget to a material property. Initialize stores the property and callback and
 * sets up the slider on the same object with the given range and starting value. Each move sends
 * the value as text to the callback.
 */
using UnityEngine;

namespace ModelEditor
{
    public class SliderProperty : WidgetProperty_Slider
    {
        protected MaterialProperty _materialProperty;
        protected System.Action<MaterialProperty, string> _onChange;
        
        public void Initialize(MaterialProperty materialProperty, System.Action<MaterialProperty, string> onChange,
            float minValue, float maxValue, float defaultValue)
        {
            _materialProperty = materialProperty;
            _onChange = onChange;
            
            var slider = GetComponent<WidgetProperty_Slider>();
            slider.Initialize(_materialProperty.Name, _materialProperty.Name, minValue, maxValue, defaultValue,
                _OnValueChange);
        }

        void _OnValueChange(float value)
        {
            // float.ToString uses the current culture, as does float.Parse when the value is read
            // back.
            _onChange(_materialProperty, value.ToString());
        }
    }
}
