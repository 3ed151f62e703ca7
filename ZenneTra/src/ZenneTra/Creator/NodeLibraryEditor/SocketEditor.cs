/*
 * Edits one socket, an AttributeInfo, of the node currently loaded in NodeInfoEditor. SelectEntry
 * marks the chosen list entry, stores its AttributeInfo in _current, rebuilds the dropdown options
 * in Open and fills the controls in Prepare, all while _supressed is set so change callbacks fired
 * by the filling are ignored. Each Update or Set handler writes one value into _current, passes
 * the owning node to NodeLibraryUtilities.UpdateNode, then reselects the socket's list entry by
 * name, which reruns Open and Prepare. A socket can depend on an options socket of the same node
 * and on one value from that socket's option set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    public class SocketEditor : IEditor
    {
        public InputField displayNameInput;
        public InputField tooltipInput;
        public InputField attributeName;
        public InputField defaultValueInput;
        public Dropdown socketTypeDdl;
        public Dropdown dataTypeDdl;
        public Dropdown dependantSocketDdl;
        public Dropdown dependantValueDdl;

        /// <summary>
        /// The last selected list entry and its socket; Close keeps both, Clear resets them.
        /// </summary>
        ListEntry _activeEntry;
        ZenneTra.Logic.AttributeInfo _current;
        bool _supressed;

        public override void SelectEntry(ListEntry entry)
        {
            // _current is set before Open because Open reads its dependant socket name.
            _supressed = true;
            if (_activeEntry != null)
            {
                _activeEntry.ToggleSelectedMark(false);
            }
            _activeEntry = entry;
            _activeEntry.ToggleSelectedMark(true);
            _current = (ZenneTra.Logic.AttributeInfo)entry.data;
            Open();
            Prepare(_current);
            _supressed = false;
        }

        public override void Open()
        {
            base.Open();

            gameObject.SetActive(true);

            socketTypeDdl.ClearOptions();
            socketTypeDdl.AddOptions(NodeLibraryUtilities.nodeLibraryActive.socketDirections.GetValues());

            dataTypeDdl.ClearOptions();
            dataTypeDdl.AddOptions(NodeLibraryUtilities.GetSocketDataTypes());

            // The first option is blank, meaning no dependency. The rest are this node's sockets
            // of type Attribute_Options, which may include the socket being edited.
            dependantSocketDdl.ClearOptions();
            List<string> names = new List<string>();
            names.Add(string.Empty);
            foreach (var attribute in OMap.Get<NodeInfoEditor>().currentNode.attributes)
            {
                if (attribute.type == ZenneTra.Logic.SocketType.Attribute_Options)
                {
                    names.Add(attribute.name);
                }
            }
            dependantSocketDdl.AddOptions(names);

            // The value list is built only when a dependency exists; otherwise Prepare clears it.
            if (!string.IsNullOrEmpty(_current.dependantSocketName))
            {
                PopulateDependantValuesDdl();
            }
        }

        /// <summary>
        /// Hides the panel and unmarks the entry without forgetting the selection.
        /// </summary>
        public override void Close()
        {
            gameObject.SetActive(false);

            if (_activeEntry != null)
            {
                _activeEntry.ToggleSelectedMark(false);
            }
        }

        public void Clear()
        {
            _activeEntry = null;
            _current = null;
            displayNameInput.text = string.Empty;
            tooltipInput.text = string.Empty;
            attributeName.text = string.Empty;
            dataTypeDdl.ClearOptions();
            dependantSocketDdl.ClearOptions();
            dependantValueDdl.ClearOptions();
            socketTypeDdl.ClearOptions();
        }

        public void DeleteSocket()
        {
            if (_supressed)
            {
                return;
            }

            // Removes _current from the node's sockets, saves the node and hides the panel.
            OMap.Get<NodeInfoEditor>().currentNode.attributes.Remove(_current);
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            Close();
        }

        public void Prepare(ZenneTra.Logic.AttributeInfo socketData)
        {
            // Null text fields show as empty.
            displayNameInput.text = socketData.DisplayName ?? string.Empty;
            tooltipInput.text = socketData.toolTip ?? string.Empty;
            attributeName.text = socketData.name ?? string.Empty;
            defaultValueInput.text = socketData.defaultValue ?? string.Empty;

            // Assumes the direction names are listed in SocketDirection order, so the enum value
            // is the option index.
            socketTypeDdl.value = (int)socketData.direction;
            // The data type is matched by the string NodeLibraryUtilities gives for the socket.
            // The dependant socket is matched by name, where an empty name selects the blank first
            // option.
            dataTypeDdl.value = dataTypeDdl.options.FindIndex(o => o.text.Equals(NodeLibraryUtilities.GetSocketTypeAsString(_current)));
            dependantSocketDdl.value = dependantSocketDdl.options.FindIndex(o => o.text.Equals(_current.dependantSocketName));
            if (string.IsNullOrEmpty(socketData.dependantSocketName))
            {
                dependantValueDdl.ClearOptions();
            }
            else
            {
                // The stored value is looked up among the options Open built for the dependant
                // socket.
                dependantValueDdl.value = dependantValueDdl.options.FindIndex(o => o.text.Equals(_current.dependantSocketValue));
            }
        }

        public void UpdateDisplayName()
        {
            if (_supressed)
            {
                return;
            }

            _current.DisplayName = displayNameInput.text.Trim();
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            // Reselecting reruns Open and Prepare under suppression, redrawing every control from
            // _current.
            SelectEntry(FindEntry(_current.name));
        }

        public void UpdateSocketName()
        {
            if (_supressed)
            {
                return;
            }

            // The trimmed name must be non-empty and must differ from every socket of the node,
            // the edited one included. Re-entering the socket's present name therefore also shows
            // the alert, and a rejected name is replaced by the current one in the field.
            if (string.IsNullOrEmpty(attributeName.text.Trim()))
            {
                OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("Socket can't have an empty name.");
                return;
            }

            foreach (var attribute in OMap.Get<NodeInfoEditor>().currentNode.attributes)
            {
                if (attribute.name.Equals(attributeName.text.Trim()))
                {
                    OMap.Get<PopupManager>().CreatePopup<PopupAlert>(true).Setup("A socket with the name " + attribute.name + " already exists. Try another name.");
                    attributeName.text = _current.name;
                    return;
                }
            }

            _current.name = attributeName.text;
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            // The entry is found by the new name, matched against its label text.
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

        public void UpdateSocketType()
        {
            if (_supressed)
            {
                return;
            }

            _current.direction = (ZenneTra.Logic.SocketDirection)socketTypeDdl.value;
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        public void UpdateDataType()
        {
            if (_supressed)
            {
                return;
            }

            // Conversion from the dropdown text to the socket's type is left to
            // NodeLibraryUtilities.
            NodeLibraryUtilities.SetSocketTypeFromString(_current, dataTypeDdl.captionText.text);
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        public void SetDependantSocket()
        {
            if (_supressed)
            {
                return;
            }

            // Choosing a dependant socket resets the chosen value and rebuilds the value list for
            // that socket.
            _current.dependantSocketName = dependantSocketDdl.captionText.text;
            _current.dependantSocketValue = string.Empty;
            PopulateDependantValuesDdl();
            dependantValueDdl.interactable = true;

            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        public void SetDependantValue()
        {
            if (_supressed)
            {
                return;
            }

            _current.dependantSocketValue = dependantValueDdl.captionText.text;
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        public void ClearDependency()
        {
            if (_supressed)
            {
                return;
            }

            // Clearing empties both fields and disables the value dropdown.
            _current.dependantSocketName = string.Empty;
            _current.dependantSocketValue = string.Empty;
            dependantValueDdl.interactable = false;
            dependantValueDdl.ClearOptions();

            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        public void UpdateDefaultValue()
        {
            if (_supressed)
            {
                return;
            }

            _current.defaultValue = defaultValueInput.text;
            NodeLibraryUtilities.UpdateNode(OMap.Get<NodeInfoEditor>().currentNode);
            SelectEntry(FindEntry(_current.name));
        }

        /// <summary>
        /// Lists a blank option, then the values of each library option set whose name equals the
        /// parameter of the socket named in dependantSocketName. For example, if socket "Mode" has
        /// parameter "Modes" and option set "Modes" holds A and B, the list is blank, A, B.
        /// </summary>
        void PopulateDependantValuesDdl()
        {
            dependantValueDdl.ClearOptions();
            dependantValueDdl.options.Add(new Dropdown.OptionData(string.Empty));
            foreach (var attribute in OMap.Get<NodeInfoEditor>().currentNode.attributes)
            {
                if (attribute.name.Equals(_current.dependantSocketName))
                {
                    foreach (var option in NodeLibraryUtilities.nodeLibraryActive.options)
                    {
                        if (option.name.Equals(attribute.parameter))
                        {
                            dependantValueDdl.AddOptions(option.GetValues());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the node editor's socket list for the first entry whose label text equals the
        /// given text, and returns null when none does.
        /// </summary>
        ListEntry FindEntry(string label)
        {
            foreach (var entry in OMap.Get<NodeInfoEditor>().socketListContentRoot.GetComponentsInChildren<ListEntry>())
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
