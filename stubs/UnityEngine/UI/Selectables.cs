// Stand-in for Unity's UI selectables (Selectable, Button, Toggle, ToggleGroup, Slider, Scrollbar, Dropdown): plain state, the setters raise onValueChanged as Unity does.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
    }

    public class Button : Selectable
    {
        /// <summary>
        /// Nothing in this stub ever invokes onClick, whereas Unity raises it when a pointer click
        /// or submit reaches an interactable button.
        /// </summary>
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool _isOn;
        ToggleGroup _group;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                if (_group != null && isActiveAndEnabled && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(_isOn);
            }
        }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null) _group.UnregisterToggle(this);
                _group = value;
                if (value == null) return;
                value.RegisterToggle(this);
                if (_isOn && isActiveAndEnabled) value.NotifyToggleOn(this);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }
        internal bool AnyTogglesOn() { return toggles.Exists(t => t.isOn); }
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        float _min, _max = 1f, _value;
        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue { get { return _min; } set { if (_min == value) return; _min = value; this.value = _value; } }
        public float maxValue { get { return _max; } set { if (_max == value) return; _max = value; this.value = _value; } }
        public float value
        {
            get { return _value; }
            set
            {
                // This stub only clamps the value, while Unity's Slider also rounds it when its
                // wholeNumbers option is set, an option this stub lacks.
                float v = Mathf.Clamp(value, _min, _max);
                if (_value == v) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float _value, _size = 0.2f;
        /// <summary>
        /// Setting value here only clamps and stores it, whereas Unity's Scrollbar also raises its
        /// onValueChanged event, which this stub lacks.
        /// </summary>
        public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
        public float size { get { return _size; } set { _size = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        List<OptionData> _options = new List<OptionData>();
        int _value;
        public Text captionText { get; set; }
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();

        public List<OptionData> options { get { return _options; } set { _options = value; RefreshShownValue(); } }

        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(_value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) _options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = _options.Count > 0 ? _options[Mathf.Clamp(_value, 0, _options.Count - 1)].text : "";
        }
    }
}
