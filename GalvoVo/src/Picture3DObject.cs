using UnityEngine;
using System.Collections;

namespace GalvoVo
{
    /// <summary>
    /// Image assets are deserialized and "stored" in the image holder object within the scene.
    /// In play mode, this object will hold the current selected texture. The asset will not be changeable when in play mode.
    /// </summary>
    public class Picture3DObject : PictureObject
    {
        public bool isStereoscopic = false;
        GameObject _stereoscopicChild;

        /// <summary>
        /// Loads the texture through the AssetLoader.
        /// </summary>
        public void LoadPicture()
        {
            LoadTexture(assetID);
            SetTexture();
        }

        /// <summary>
        /// Sets the texture onto the texture object.
        /// </summary>
        public override void SetTexture()
        {
            StartCoroutine(DoSetTexture());
        }
        
        public IEnumerator DoSetTexture()
        {
            // The renderer is hidden until a texture is on the material and loading has finished.
            GetComponent<Renderer>().enabled = false;
            while (currentTexture == null)
            {
                yield return 0;
            }

            //texture is loaded and done
            GetComponent<Renderer>().material.mainTexture = currentTexture;

            
            while(!isDoneLoading)
            {
                yield return 0;
            }

            // The stereo child is built only after the texture is on the material, because
            // InitStereoscopicChild copies that material.
            if (isStereoscopic)
            {
            	InitStereoscopicChild();
                _stereoscopicChild.GetComponent<Renderer>().enabled = true;
            }
            GetComponent<Renderer>().enabled = true;
            SetVisibilty(isVisible.ToString());
        }

        public override void OnStart()
       {
            if (GetComponent<Renderer>().material.mainTexture == null && assetID != string.Empty)
            {
                LoadPicture();
            }
            else
            {
                isDoneLoading = true;
            }

        }

        public override void Activate(bool state)
        {
            // This does nothing until loading has finished and an asset ID is set. The renderer
            // and the collider always switch together.
            if (isDoneLoading && assetID != string.Empty)
            {
                GetComponent<Renderer>().enabled = GetComponent<Collider>().enabled = state;
                if(isStereoscopic && _stereoscopicChild != null){
                	_stereoscopicChild.GetComponent<Renderer>().enabled = state;
                }
            }
        }
        
        /// <summary>
        /// This splits a top/bottom stereo texture. The parent, on StereoLeft, samples v 0–0.5; the
        /// child, on StereoRight, samples v 0.5–1.
        /// </summary>
        public void InitStereoscopicChild(){
        	
        	//create new child
        	_stereoscopicChild = new GameObject("Right_View");
        	_stereoscopicChild.transform.SetParent(transform);
        	// An identity local transform makes the child overlap the parent exactly.
        	_stereoscopicChild.transform.localPosition = Vector3.zero;
        	_stereoscopicChild.transform.localRotation = Quaternion.identity;
        	_stereoscopicChild.transform.localScale = Vector3.one;
        	
        	//set layers
        	_stereoscopicChild.layer = LayerMask.NameToLayer("StereoRight");
        	gameObject.layer = LayerMask.NameToLayer("StereoLeft");

            //add meshfilter and meshrenderer to child
            MeshFilter filter = _stereoscopicChild.AddComponent<MeshFilter>();
        	// The child gets the same geometry as the parent, so both halves cover the same
        	// surface.
        	filter.mesh = GetComponent<MeshFilter>().mesh;//sets its mesh to the color picture mesh...
        	
        	MeshRenderer mr = _stereoscopicChild.AddComponent<MeshRenderer>();
        	
        	// The child gets its own copy of the material, so its tiling and offset do not change
        	// the parent's.
        	mr.material = new Material(GetComponent<Renderer>().material);
            mr.material.mainTextureScale = new Vector2(1.0f, 0.5f);
            mr.material.mainTextureOffset = new Vector2(0f, 0.5f);
            
        	
        	 //assets arent loaded until the both textures are applied to the images
            GetComponent<Renderer>().material.mainTextureScale = new Vector2(1.0f, 0.5f);
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0f, 0f);
        }
    }
}
