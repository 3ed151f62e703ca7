/*
 * A property row with a button that passes the row itself to a press callback. It also holds a
 * string value that can be set with or without notifying an optional change callback. Initialize
 * must run first, since it sets the label, the press callback and the empty data the other methods
 * use.
 */
using UnityEngine;
using UnityEngine.UI;

public class WidgetProperty_Button : WidgetProperty_Base {

    [Tooltip("Button to be clicked by user to invoke custom function")]
    public Button Button;

    [Tooltip("Text label to display property name")]
    public Text nameLabel;

    /// <summary>
    /// Called only by UpdateValue; UpdateValueNoCallback skips it.
    /// </summary>
    [Tooltip("a callback recieved externally. Called on value change")]
    private System.Action<string> _onValueChange;

    protected System.Action<object> _externalOnChangeCallback;

    public WidgetProperty_Button() {

    }

    public override ZenneTra.Serialization.PropertySubItemType propertyType {
        get {
            return ZenneTra.Serialization.PropertySubItemType.button;
        }
    }

    /// <summary>
    /// Assigning data stores the value and fires the change callback.
    /// </summary>
    public override ZenneTra.Serialization.PropertyData data {
        set {
            UpdateValue(value.mainData);
        }
    }

    public override bool isEnabled {
        get {
            return _isEnabled;
        }
        set {
            Button.enabled = value;
            _isEnabled = value;
        }
    }

    public void Initialize(string propertyName, string displayName, System.Action<object> onPressCallback, System.Action<string> onValueChange = null, bool serializable = false) {
        _propertyName = propertyName;
        _externalOnChangeCallback = onPressCallback;
        _data = new ZenneTra.Serialization.PropertyData(string.Empty, null);
        // The row is serialised only when the caller asks for it.
        _isSerializeable = serializable;
        nameLabel.text = displayName;
        _onValueChange = onValueChange;
    }

    public void UpdateValue(string newValue) {
        _data.mainData = newValue;
        if (_onValueChange != null)
            _onValueChange(newValue);
    }

    public void UpdateValueNoCallback(string newValue) {
        _data.mainData = newValue;
    }

    public void OnButtonPress() {
        // Passes the row, not its value, so receivers cast the object to read its data.
        _externalOnChangeCallback(this);
    }

}
