/*
 * Edits one flow-out selector of the node open in NodeInfoEditor. SelectEntry moves the mark to
 * the chosen list entry, takes its SelectorInfo and fills the name, tooltip and delay fields. Each
 * update handler writes one field back into that SelectorInfo, saves the node through
 * NodeLibraryUtilities.UpdateNode, and then selects again the entry whose label matches the
 * selector's name. _supressed is raised while the fields are filled, so update handlers set off by
 * those changes return without writing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class SelectorEditor : IEditor
    {
        public InputField selectorName;
        public InputField tooltipInput;
        public Toggle delayToggle;

        ListEntry _activeEntry;
        ZenneTra.Logic.SelectorInfo _current;
        bool _supressed;

        public override void SelectEntry(ListEntry entry)
        {
            _supressed = true;
            if (_activeEntry != null)
            {
                _activeEntry.ToggleSelectedMark(false);
            }
            _activeEntry = entry;
            _activeEntry.ToggleSelectedMark(true);
            _current = (ZenneTra.Logic.SelectorInfo)entry.data;
            Open();
            Prepare(_current);
            _supressed = false;
        }

        /// <summary>
        /// Besides hiding the panel, it clears the mark on the active row so that no row looks
        /// selected.
        /// </summary>
        public override void Close()
        {
            gameObject.SetActive(false);

            if (_activeEntry != null)
            {
                _activeEntry.ToggleSelectedMark(false);
            }
        }

        public void Prepare(ZenneTra.Logic.SelectorInfo selector)
        {
            // A null name or tooltip is shown as an empty field.
            selectorName.text = selector.name ?? string.Empty;
            tooltipInput.text = selector.toolTip ?? string.Empty;
            delayToggle.isOn = selector.delay;
        }

        public void DeleteSelector()
        {
            if (_supressed)
            {
                return;
            }

            OMap.Get<NodeInfoEditor>().currentNode.connectionOutSelectors.Remove(_current);
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            Close();
        }

        public void UpdateSelectorName()
        {
            if (_supressed)
            {
                return;
            }

            // A blank or whitespace-only name is rejected and the selector keeps its old name.
            if (string.IsNullOrEmpty(selectorName.text.Trim()))
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Selector can't have an empty name.");
                return;
            }

            foreach (var selector in OMap.Get<NodeInfoEditor>().currentNode.connectionOutSelectors)
            {
                // The trimmed text is checked against every selector of the node; "Done " clashes
                // with an existing "Done", and the field goes back to the current name.
                if (selector.name.Equals(selectorName.text.Trim()))
                {
                    OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("A selector with the name " + selector.name + " already exists. Try another name.");
                    selectorName.text = _current.name;
                    return;
                }
            }

            _current.name = selectorName.text.Trim();
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            // Finds the row by its new name so the mark and fields follow the renamed selector.
            SelectEntry(FindEntry(_current.name));
        }

        public void UpdateTooltip()
        {
            if (_supressed)
            {
                return;
            }

            _current.toolTip = tooltipInput.text;
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        public void UpdateDelay()
        {
            if (_supressed)
            {
                return;
            }

            _current.delay = delayToggle.isOn;
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        ListEntry FindEntry(string label)
        {
            // Returns the first row under the selector list whose label equals the text, or null.
            foreach (var entry in OMap.Get<NodeInfoEditor>().selectorListContentRoot.GetComponentsInChildren<ListEntry>())
            {
                if (entry.label.text.Equals(label))
                {
                    return entry;
                }
            }

            return null;
        }
    }
}
