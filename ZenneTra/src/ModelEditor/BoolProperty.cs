/*
 * Connects a toggle widget to a material property. Initialize stores the property and callback and
 * sets up the toggle on the same object. Each flip then sends the property and its new state as
 * text to the callback.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ModelEditor
{
    public class BoolProperty : WidgetProperty_Toggle
    {
        protected MaterialProperty _materialProperty;
        protected System.Action<MaterialProperty, string> _onChange;
        
        public Text propertyLabel;
        
        public void Initialize(string displayText, MaterialProperty materialProperty, System.Action<MaterialProperty, string> onChange, bool defaultValue)
        {
            _materialProperty = materialProperty;
            _onChange = onChange;
            
            var toggle = GetComponent<WidgetProperty_Toggle>();
            toggle.Initialize(_materialProperty.Name, displayText, _OnValueChange);
            toggle.UpdateValue(defaultValue);

            propertyLabel.text = displayText;
        }

        private void _OnValueChange(bool newVal)
        {
            // bool.ToString gives "True" or "False"; the code that reads this value lower-cases it
            // before comparing.
            _onChange(_materialProperty, newVal.ToString());
        }
    }
}
