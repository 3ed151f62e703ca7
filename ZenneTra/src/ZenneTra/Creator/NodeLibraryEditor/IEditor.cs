using UnityEngine;

namespace ZenneTra.Creator.NodeLibraryEditor
{
    /// <summary>
    /// A panel that edits the item of the list entry chosen for it; it starts closed.
    /// </summary>
    public abstract class IEditor : MonoBehaviour
    {
        public abstract void SelectEntry(ListEntry entry);

        /// <summary>
        /// Editors begin hidden. An override of Start that skips base.Start, as NodeInfoEditor
        /// does, keeps the scene's active state.
        /// </summary>
        protected virtual void Start()
        {
            Close();
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
