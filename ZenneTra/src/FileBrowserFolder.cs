/*
 * A clickable folder entry in the browser's folder list. Initialize stores the directory and the
 * window, sets the label and icon, and finds the scrollbars of both explorer panels. OnClick
 * navigates the window to this folder, then sets both scrollbars to 1.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class FileBrowserFolder : MonoBehaviour
{
    public Image selectedImage;
    public Scrollbar folderScrollBar;
    public Scrollbar fileScrollBar;

    DirectoryInfo folder;
    FileBrowserWindow browser;

    public void Initialize(DirectoryInfo folder,
            FileBrowserWindow browser,
            Sprite sprite,
            string name)
    {
        this.folder = folder;
        this.browser = browser;

        transform.FindChild("name label").GetComponent<Text>().text = name;
        transform.FindChild("icon").GetComponent<Image>().sprite = sprite;

        folderScrollBar = browser.folderExplorer.GetComponentInChildren<Scrollbar>();
        fileScrollBar = browser.fileExplorer.GetComponentInChildren<Scrollbar>();
    }

    public void OnClick()
    {       
        browser.SelectFolder(folder);
        folderScrollBar.value = 1.0f;
        fileScrollBar.value = 1.0f;
    }

    public void DisplayAsSelected()
    {
        // The entry's own Image component acts as its selection highlight.
        GetComponent<Image>().enabled = true;
    }

    public void DisplayAsDeselected()
    {
        GetComponent<Image>().enabled = false;
    }   

}
