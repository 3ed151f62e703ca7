/*
 * Shows a video on a mesh Renderer, optionally as a stereoscopic pair. DoWaitForVideoMaterials
 * hides the renderer until a material is assigned and loading is done. For stereoscopic video it
 * then builds a right-eye child and registers it with the video handler before showing both.
 * Activate toggles renderer, collider and child, and pauses or resumes playback.
 */
using UnityEngine;
using GalvoVo.Conditions;
using System.Collections;

namespace GalvoVo
{
	public class Video3DObject : VideoObject 
	{
		GameObject _stereoscopicChild;
			
		protected override IEnumerator DoWaitForVideoMaterials ()
		{
			GetComponent<Renderer>().enabled = false;
			while ( material == null )
				yield return 0;
			
			GetComponent<Renderer>().material = material;
			while (!isDoneLoading)
				yield return 0;
            // The child is created only after loading finishes, because it copies the parent's
            // material, which is assigned above.
            if (isStereoscopic)
            {
                InitStereoscopicChild();
                if (PlatformManager.videoHandler != null)
                    PlatformManager.videoHandler.AddVideoRenderer(this, _stereoscopicChild);
                _stereoscopicChild.GetComponent<Renderer>().enabled = true;
            }
			GetComponent<Renderer>().enabled = true;
			SetVisibilty(isVisible.ToString());
		}

		public override void OnStart ()
		{
			if (assetID != string.Empty)
			{
				StartCoroutine (LoadVideo(assetID));
				StartCoroutine ( DoWaitForVideoMaterials());
			}
			else
			isDoneLoading = true;
		}
		
		
		public override void Activate (bool state)
		{
			if (isDoneLoading && assetID != string.Empty)
			{
				bool activeOrNot = state;
				GetComponent<Renderer>().enabled = activeOrNot;
				
				GetComponent<Collider>().enabled = activeOrNot;
				
				if (isStereoscopic && _stereoscopicChild != null)
					_stereoscopicChild.GetComponent<Renderer>().enabled = activeOrNot;
			

				// Playback resumes on activation only if _wasPlaying is set; deactivation always
				// pauses.
				if (activeOrNot)
				{
					if ( _wasPlaying )
						Play();
				}
				else
				{
					Pause();
				}
			}
		}
		
		/// <summary>
		/// Creates the stereoscopic child. For stereoscopic video to fit we need to split video image in half, 
		/// one copy will be shown by parent camera for Left eye, another for Right eye(camera that have this child assigned
		/// to "layer override").
		/// </summary>
		public void InitStereoscopicChild ()
		{
			_stereoscopicChild = new GameObject("Right_View");
			_stereoscopicChild.transform.SetParent(transform);
			_stereoscopicChild.transform.localPosition = Vector3.zero;	
			_stereoscopicChild.transform.localRotation = Quaternion.identity;
			_stereoscopicChild.transform.localScale	   = Vector3.one;
			_stereoscopicChild.layer = LayerMask.NameToLayer("StereoRight");
            gameObject.layer = LayerMask.NameToLayer("StereoLeft");
            // The child shares the parent's mesh and gets its own material copy, so the texture
            // offsets below can differ per eye.
            MeshFilter childMeshFilter = _stereoscopicChild.AddComponent<MeshFilter>();
            childMeshFilter.mesh = GetComponent<MeshFilter>().mesh;
			MeshRenderer meshRenderer = _stereoscopicChild.AddComponent<MeshRenderer>();
			meshRenderer.material = new Material(GetComponent<Renderer>().material);
			// Halving the V scale splits the frame vertically: the child samples V 0.5 to 1.0 (top
			// half), and the parent, with offset 0, samples V 0 to 0.5 (bottom half).
			meshRenderer.material.mainTextureScale = new Vector2(1.0f, 0.5f);
			meshRenderer.material.mainTextureOffset = new Vector2( 0.0f, 0.5f);
			
			GetComponent<Renderer>().material.mainTextureScale = new Vector2(1.0f, 0.5f);
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
		}
	}
}
