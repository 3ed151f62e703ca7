/*
 * A single file tile in the file browser grid. Initialize stores the file and the owning
 * FileBrowserWindow, shows the file name, and picks an icon sprite from the window's sprites by
 * extension. A click forwards the file to the window's SelectFile. The window then calls
 * SetSelectedState to show or hide the highlight and set IsSelected, which it reads back when
 * collecting the selection.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.IO;

public class FileBrowserButton : MonoBehaviour
{
    public Image selectedImage;

    /// <summary>
    /// Read by the window's GetSelectedFiles and ToggleSelected; SetSelectedState keeps it in step
    /// with the highlight image.
    /// </summary>
    public bool IsSelected;

    public Text FileNameLabel;
                 
    FileBrowserWindow browser;
    public FileInfo file;
    // Use this for initialization
    public void Initialize(FileInfo file, FileBrowserWindow browser)
    {
        this.file = file;
        this.browser = browser;

        FileNameLabel.text = file.Name;

        //display correct image based on file extension
        Sprite sprite = null;

        // The extension is lowercased, so ".PNG" matches ".png"; any extension not listed leaves
        // sprite null.
        switch (file.Extension.ToLower())
        {
            case ".png":
                sprite = browser.imageFileSprite;
                break;
            case ".jpg":
                sprite = browser.imageFileSprite;
                break;
            case ".mp4":
                sprite = browser.videoFileSprite;
                break;
            case ".ogg":
                sprite = browser.videoFileSprite;
                break;
            case ".mov":
                sprite = browser.videoFileSprite;
                break;
            case ".avi":
                sprite = browser.videoFileSprite;
                break;
            case ".aiff":
                sprite = browser.soundFileSprite;
                break;
            case ".ac3":
                sprite = browser.soundFileSprite;
                break;
            case ".wav":
                sprite = browser.soundFileSprite;
                break;
            case ".mp3":
                sprite = browser.soundFileSprite;
                break;
            case ".fbx":
                sprite = browser.modelFileSprite;
                break;
            case ".obj":
                sprite = browser.modelFileSprite;
                break;
            case ".dae":
                sprite = browser.modelFileSprite;
                break;
            case ".stl":
                sprite = browser.modelFileSprite;
                break;
            case ".csv":
                sprite = browser.textFileSprite;
                break;
            default:
                break;
        }

        // For an unlisted extension the child named Image gets a null sprite.
        transform.FindChild("Image").GetComponent<Image>().sprite = sprite;
    }

    public void OnClick()
    {
        browser.SelectFile(file);
    }

    public void SetSelectedState(bool isSelected)
    {
        IsSelected = isSelected;
        selectedImage.gameObject.SetActive(isSelected);
    }

}
