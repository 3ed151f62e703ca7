using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One banner/screenshot slot of the project settings: the image the server holds and the one chosen here.
/// </summary>
public class EditorSettingsBanner : MonoBehaviour
{
	public RawImage display;

	public FileInfo file;
	public Texture2D image;
	public Texture2D imageStateOnServer;

	public bool isEmptyLocal
	{
		get { return image == null; }
	}

	public void Initialize(string url)
	{
		file = null;
		imageStateOnServer = null;
		SetImage(null);

		if (!string.IsNullOrEmpty(url))
		{
			StartCoroutine(_DownloadImage(url));
		}
	}

	IEnumerator _DownloadImage(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		if (string.IsNullOrEmpty(www.error))
		{
			SetImage(www.texture);
			imageStateOnServer = image;
		}
		else
		{
			Debug.LogError("Could not download the project's screenshot " + url + ": " + www.error);
		}
	}

	public void SetImage(Texture2D texture)
	{
		image = texture;
		display.texture = texture;
		display.enabled = texture != null;
	}

	public void DeleteImage()
	{
		file = null;
		SetImage(null);
	}
}
