/*
 * Previews a 3D model in the shared preview widget. SetFile clears the widget's model and requests
 * the model from DataManager. OnModelDownloaded runs either as the download callback or directly
 * when the model is already loaded; it shows the prefab, loads animation settings into the file
 * settings panel and lists the model's animation names. OpenAnimationList offers those names in a
 * list popup, and a pick updates the button label and plays the chosen animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenneTra.Library
{
	public class ModelPreview : PreviewBase
    {
		/// <summary>
		/// Each animation name is used as both value and label, in the pair form the list selector
		/// takes.
		/// </summary>
		private List<KeyValuePair<object, string>> animations;
		public Button selectAnimationButton;
		private string _currentAnimation;

        public ModelPreview() : base()
		{
		}
		
		void Update ()
		{
		}
		
		public override void SetFile (DataAsset file) 
        {
            base.SetFile(file);
            Preview.instance.modelInWorld.ChangeModel(null);
            var asset = DataManager.instance.GetAsset(file.id, gameObject, OnModelDownloaded, UpdateProgressBar, file.id);
            // An already loaded model is applied at once with the file id as the parameter;
            // Preview records the current asset before calling SetFile, so the id check in
            // OnModelDownloaded passes.
            if (asset != null)
            {
            	OnModelDownloaded(asset, file.id);
            }
		}
		
		public void OnModelDownloaded (object asset, object param) 
        {
			// Drops a model that finishes loading after the user has selected another asset.
			if (Preview.instance.currentAsset.id != (string)param) 
            {
				return;
			}
            Preview.instance.modelInWorld.isVisibleLocaly = true;
            Preview.instance.modelInWorld.ChangeModel(((DataManager.ModelData)asset).modelPrefab);
            LibraryManager.instance.fileSettings.Show();

            if (((DataManager.ModelData)asset).modelSettings != null)
            {
                ((ModelSettings)(LibraryManager.instance.fileSettings.settingsObject)).LoadAnimations(((DataManager.ModelData)asset).modelSettings);
            }

            animations = new List<KeyValuePair<object, string>>();
			var anims = Preview.instance.modelInWorld.GetAnimations();
			if (anims != null)
            {
				for (int i = 0; i < anims.Length; i++)
                {
					animations.Add(new KeyValuePair<object, string>(anims[i], anims[i]));
				}
				// The first animation becomes current; with an empty list the current name is null
				// and the label is blank.
				_currentAnimation = anims.Length > 0 ? anims[0] : null;
                ((ModelPreview)Preview.instance.previewObject).selectAnimationButton.gameObject.SetActive(true);
				((ModelPreview)Preview.instance.previewObject).selectAnimationButton.transform.GetChild(0).GetComponent<Text>().text = _currentAnimation;
			}
		}
        
        public void OnAnimationSelect(object data)
        {
            _currentAnimation = (string)data;
            selectAnimationButton.transform.GetChild(0).GetComponent<Text>().text = _currentAnimation;
            PlayAnimation();
        }

        public void PlayAnimation()
        {
			// Only an empty name is skipped here; a null name is still passed on.
			if (_currentAnimation != string.Empty)
            {
                Preview.instance.modelInWorld.PlayAnimation(_currentAnimation, true);
            }
        }
		
		public void StopAnimation ()
        {
			if (_currentAnimation != string.Empty)
            {
                Preview.instance.modelInWorld.StopAnimation();
            }
		}
		
		public void OpenAnimationList ()
		{
            // OnAnimationSelect receives the chosen value, and the current animation is shown as
            // preselected.
            PopupManager.instance.ShowListSelector("Choose animation", OnAnimationSelect, null, animations, _currentAnimation);
        }
    }
}
