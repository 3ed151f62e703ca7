using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    /// <summary>
    /// One row of an editor list: it carries the item it stands for and hands itself to its callback when clicked.
    /// </summary>
    public class ListEntry : MonoBehaviour, IPointerClickHandler
    {
        public Text label;
        public GameObject selectedMark;

        public object data;
        public Action<ListEntry> selectCallback;

        /// <summary>
        /// fallbackLabel only sets the initial text. data stays an object, so each editor casts it
        /// back to its own item type.
        /// </summary>
        public virtual void Setup(Action<ListEntry> callback, object payload, string fallbackLabel)
        {
            selectCallback = callback;
            data = payload;
            label.text = fallbackLabel;
        }

        public void ToggleSelectedMark(bool selected)
        {
            selectedMark.SetActive(selected);
        }

        /// <summary>
        /// The row itself is passed, not its data, so the receiver can clear this row's mark later.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            selectCallback(this);
        }
    }
}
