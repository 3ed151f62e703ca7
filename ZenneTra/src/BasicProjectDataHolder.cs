/*
 * Fills one project entry in a project explorer list and passes its open and delete buttons on to
 * the owning explorer. Start runs as a coroutine that waits for data, downloads the first usable
 * screenshot and shows it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ZenneTra;
using ZenneTra.Serialization;

public class BasicProjectDataHolder : MonoBehaviour {

    public BasicProjectData data;
    public ProjectExplorer  owner;

    public Text typeText;
    public Text nameText;
    public Text descriptionText;
    public Text categoryText;
    public Text keywordsText;
    public Text tokenText;
    public Text viewsText;
    public Image screenshot;

	/// <summary>
	/// Polls once per frame until data is assigned. If no screenshot URL is non-empty, or the
	/// download reports an error, the image keeps its current sprite.
	/// </summary>
	private IEnumerator Start() {
        while(data == null) {
            yield return null;
        }

        string screenshotUrl = string.Empty;
        foreach(var url in data.screenShots) {
            if(!string.IsNullOrEmpty(url)) {
                screenshotUrl = url;
                break;
            }
        }

        if (string.IsNullOrEmpty(screenshotUrl)) {
            yield break;
        }

        WWW screenshotDownload = new WWW(screenshotUrl);
        yield return screenshotDownload;

        Texture2D screenshotTexture = string.IsNullOrEmpty(screenshotDownload.error) ? screenshotDownload.texture : null;
        if (screenshotTexture != null) {
            // The sprite covers the whole texture with its pivot at the centre; for a 640x480
            // image the rect runs from 0 to 640 by 0 to 480.
            screenshot.sprite = Sprite.Create(screenshotTexture, new Rect(Vector2.zero, new Vector2(screenshotTexture.width, screenshotTexture.height)), Vector2.one * 0.5f);
        }
    }

    public void OnOpenProjectButtonClicked() {
        owner.OpenProject(data, false);
    }

    public void OnDeleteButtonClicked() {
        owner.DeleteProject(data);
    }
}
