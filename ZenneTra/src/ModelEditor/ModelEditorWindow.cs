/*
 * Popup that hosts the material editor. Show creates the 3D preview world, and EditModelMaterials
 * then creates the editor under ContentRoot and loads the model into that world, so Show must run
 * first. Close asks the owner to hide the popup, and Hide destroys both the popup and the preview
 * world.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ModelEditor
{
    public class ModelEditorWindow : PopupBase
    {
        [Tooltip("This will be the parent of the individual model editors such as the material editor")]
        public RectTransform ContentRoot;

        [Tooltip("Prefab for the material editor module")]
        public ModelMaterialEditor MaterialEditorPrefab;

        [Tooltip("Prefab for the model preview camera and 3D world")]
        public GameObject modelEditor3DWorldPrefab;

        private ModelMaterialEditor _materialEditor;
        private GameObject _modelEditor3DWorld;

        public void EditModelMaterials(Widget3DModel modelWidget, Action<string> onValueUpdate, ModelMaterials existingMaterials = null)
        {
            _materialEditor = Instantiate(MaterialEditorPrefab);
            (_materialEditor as MonoBehaviour).transform.SetParent(ContentRoot, false);
            
            _materialEditor.Owner = this;
            // Load uses the preview world's transform and layer, so it is null unless Show ran
            // earlier.
            _materialEditor.Load(modelWidget,_modelEditor3DWorld, onValueUpdate, existingMaterials);
        }
        
        public override void Show()
        {
            base.Show();
            _modelEditor3DWorld = Instantiate(modelEditor3DWorldPrefab) as GameObject;
        }

        public override void Close()
        {
            owner.Hide(this);
        }

        public override void Hide()
        {
            // Destroying the window also destroys the editor, which was parented under
            // ContentRoot.
            Destroy(this.gameObject);
            Destroy(_modelEditor3DWorld);
        }
    }
}
