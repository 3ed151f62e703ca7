using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GalvoVo{

    /// <summary>
    /// Image assets are deserialized and "stored" in the image holder object within the scene.
    /// In play mode, this object will hold the current selected texture. The asset will not be changeable when in play mode.
    /// </summary>
    public class PictureObject : BasicObject {
        public Texture currentTexture;
        /// <summary>
        /// Loads the texture through the AssetLoader.
        /// </summary>
        /// <param name="myAssetID">The ID of the project item to load as a texture</param>
        public void LoadTexture(string myAssetID){
            // A null or empty ID marks the object loaded at once, so scene loading never waits on
            // it.
            if (!string.IsNullOrEmpty(myAssetID))
            {
                StartCoroutine(DoLoadTexture(myAssetID));
            }
            else
                isDoneLoading = true;
        }

        ///<summary>
        ///Loads the asset specified by the ID parameter and sets it as the desired texture.
        ///</summary>
        ///<param name="myAssetID" > The ID of the project item to load as a texture </param>
        public IEnumerator DoLoadTexture(string myAssetID)
        {
            // An ID missing from the project data only shows a warning and marks the object
            // loaded. currentTexture keeps its value.
            if (myAssetID != string.Empty && PlatformManager.projectData[myAssetID] == null)
            {
                SystemDialogUtility.SetDialogBox("Warning", "The asset for object " + gameObject.name + " is not found in the project data. Make sure the project is published.");
                isDoneLoading = true;
                yield break;
            }

            assetID = myAssetID;

            // This is cleared so that DoSetTexture waits for the texture from this load.
            currentTexture = null;
            if (SceneUtilities.AssetExists(assetID, this))
            {
                // An asset another object is already loading is awaited rather than loaded twice.
                while (SceneUtilities.GetExistingAsset(assetID) == null)
                    yield return 0;

                // An existing asset that is not a Texture falls through to a fresh load below.
                if (SceneUtilities.GetExistingAsset(assetID) is Texture)
                {
                    currentTexture = SceneUtilities.GetExistingAsset(assetID) as Texture;
                    isDoneLoading = true;
                    yield break;
                }
            }

            AssetLoader loader = AssetLoader.LoadAsset(PlatformManager.projectData[assetID], AssetType.Image,this);
            yield return StartCoroutine(loader.DoWaitForAssetToFill());
            // If the loaded asset is not a Texture, this is null, and DoSetTexture keeps the
            // picture hidden.
            currentTexture = (loader.rawAsset as Texture);
            // The loader's reference is dropped once the texture has been taken.
            loader.rawAsset = null;

            isDoneLoading = true;

        }

        //always returns the asset id, no other form of this
        public string GetImageSerialized()
        {
            return assetID;
        }

        public override Object GetAsset(){
            return currentTexture;
        }

        public override void OnStart()
        {
            base.OnStart();
            if (currentTexture == null && assetID != string.Empty)
            {
                LoadTexture(assetID);
            }
            else
                isDoneLoading = true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }
        
        public override void Activate(bool state)
        {

        }
        public virtual void SetTexture()
        { }
    }
}
