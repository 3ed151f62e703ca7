using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    /// <summary>
    /// A project type in the node editor: its toggle adds the type to the node's project type filter or takes it out.
    /// </summary>
    public class ProjectTypeEntry : MonoBehaviour
    {
        public Text label;
        public Toggle toggle;

        /// <summary>
        /// Fills the row for one project type; each later toggle change sends the new state and
        /// this type to NodeInfoEditor.
        /// </summary>
        public void Setup(string projectType, bool isOn)
        {
            label.text = projectType;
            toggle.isOn = isOn;
            toggle.onValueChanged.AddListener((value) => OMap.Get<NodeInfoEditor>().ToggleProjectType(value, projectType));
        }
    }
}
