using System.Collections;
using UnityEngine;
using ZenneTra.ImageTargetLibrary;

/// <summary>
/// The AR stage's floor: shows the project's image target, as wide as the image's aspect; a double click opens the image target library
/// </summary>
public class ImageTargetQuad : MonoBehaviour, ISceneSelectable
{
	public Texture2D defaultTexture;

	public void Initialzie()
	{
		gameObject.SetActive(true);
		ChangeImageTarget(null);
	}

	public void Unload()
	{
		ChangeImageTarget(null);
		gameObject.SetActive(false);
	}

	public void ChangeImageTarget(TargetImage imageTarget)
	{
		// Stops any download still running, so an older image cannot arrive after a newer choice
		// or after the default texture.
		StopAllCoroutines();

		if(imageTarget == null)
		{
			GetComponent<Renderer>().material.mainTexture = defaultTexture;
		}
		else
		{
			StartCoroutine(_DownloadImage(imageTarget));
		}
	}

	public void OnDoubleClick()
	{
		PopupManager.instance.ShowPopup(OMap.Get<ZenneTra.ImageTargetLibrary.ImageTargetLibrary>());
	}

	private IEnumerator _DownloadImage(TargetImage imageTarget)
	{
		// ObjectStorageId is used as the download URL; on error the current texture and scale
		// stay.
		WWW downloader = new WWW(imageTarget.ObjectStorageId);
		yield return downloader;

		if(string.IsNullOrEmpty(downloader.error))
		{
			Texture2D texture = downloader.texture;
			GetComponent<Renderer>().material.mainTexture = texture;

			Vector3 scale = transform.localScale;
			// Keeps the height and makes the width match the image aspect: height 1 with a
			// 1024x512 image gives width 2.
			transform.localScale = new Vector3(scale.y * texture.width / texture.height, scale.y, scale.z);
		}
	}
}
