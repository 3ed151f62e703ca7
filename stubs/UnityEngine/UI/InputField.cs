// Stand-in for Unity's UnityEngine.UI.InputField (headless: text kept, validated and shown in textComponent; focus follows clicks and the EventSystem's selection).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, ISelectHandler, IDeselectHandler
    {
        public enum CharacterValidation { None, Integer, Decimal }

        string _text = "";
        int caret;
        public Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public CharacterValidation characterValidation { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool isFocused { get; private set; }
        public UnityEvent<string> onValueChanged { get; set; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                if (characterValidation != CharacterValidation.None)
                {
                    _text = "";
                    foreach (char c in value) if (Accepts(_text, c)) _text += c;
                }
                else _text = value;
                if (characterLimit > 0 && _text.Length > characterLimit) _text = _text.Substring(0, characterLimit);
                if (caret > _text.Length) caret = _text.Length;
                onValueChanged.Invoke(_text);
                if (textComponent != null) textComponent.text = _text;
            }
        }

        bool Accepts(string current, char c)
        {
            if (c >= '0' && c <= '9') return true;
            if (c == '-') return current.Length == 0;
            return c == '.' && characterValidation == CharacterValidation.Decimal && !current.Contains(".");
        }

        /// <summary>
        /// The shift argument is ignored and no selection is made, unlike Unity, which extends the
        /// selection.
        /// </summary>
        public void MoveTextStart(bool shift) { caret = 0; }
        public void MoveTextEnd(bool shift) { caret = _text.Length; }

        public void OnPointerClick(PointerEventData eventData) { Activate(); }
        public void OnSelect(BaseEventData eventData) { Activate(); }
        public void OnDeselect(BaseEventData eventData)
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(_text);
        }

        /// <summary>
        /// Focus is set at once, where Unity's input field takes it on its next update.
        /// </summary>
        void Activate() { if (isActiveAndEnabled && interactable) isFocused = true; }
    }
}
