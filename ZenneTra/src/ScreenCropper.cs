/*
 * Covers everything except one rectangle by sizing eight panels around it: four corners, strips
 * above and below, and strips to the left and right. Update re-crops every frame around a 100x100
 * square centred on the mouse.
 */
using UnityEngine;

/// <summary>
/// Used to highlight a ui element
/// </summary>
public class ScreenCropper : MonoBehaviour
{
    public RectTransform topLeft, topCenter, topRight;
    public RectTransform midLeft, midRight;
    public RectTransform botLeft, botCenter, botRight;

    public void CropScreen(Rect rect)
    {
        // Pixel values are divided by the canvas scale factor to get canvas units, and a disabled
        // canvas uses 1. With a factor of 2, a rect at x = 300 with width 100 becomes x = 150 with
        // width 50.
        float scaleFactor = !MainManager.instance.guiCanvas.enabled ? 1 : MainManager.instance.guiCanvas.scaleFactor;

        rect.x = Mathf.Floor(rect.x / scaleFactor);
        rect.y = Mathf.Floor(rect.y / scaleFactor);
        rect.width = Mathf.Floor(rect.width / scaleFactor);
        rect.height = Mathf.Floor(rect.height / scaleFactor);

        float screenHeight = Mathf.Floor(Screen.height / scaleFactor);
        float screenWidth = Mathf.Floor(Screen.width / scaleFactor);

        // Distances from the rect to each screen edge, with y counted from the bottom. With a
        // screen height of 1080, y = 500 and height 100, there are 480 units above and 500 below.
        // A rect that runs past the screen gives negative values.
        int heightTopToRect = (int)(screenHeight - rect.y - rect.height);
        int heightBottomToRect = (int)(rect.y);
        int widthLeftToRect = (int)(rect.x);
        int widthRightToRect = (int)(screenWidth - rect.x - rect.width);

        topLeft.sizeDelta = new Vector2(widthLeftToRect, heightTopToRect);
        botLeft.sizeDelta = new Vector2(widthLeftToRect, heightBottomToRect);
        topRight.sizeDelta = new Vector2(widthRightToRect, heightTopToRect);
        botRight.sizeDelta = new Vector2(widthRightToRect, heightBottomToRect);

        // The centre strips sit on the rect's centre along one axis, and their other coordinate is
        // 0.
        topCenter.anchoredPosition = new Vector2(rect.center.x, 0);
        botCenter.anchoredPosition = new Vector2(rect.center.x, 0);
        midLeft.anchoredPosition = new Vector2(0, rect.center.y);
        midRight.anchoredPosition = new Vector2(0, rect.center.y);

        topCenter.sizeDelta = new Vector2(rect.width, heightTopToRect);
        botCenter.sizeDelta = new Vector2(rect.width, heightBottomToRect);
        midLeft.sizeDelta = new Vector2(widthLeftToRect, rect.height);
        midRight.sizeDelta = new Vector2(widthRightToRect, rect.height);

        Debug.Log("width = " + screenWidth + " added width : " + (rect.x + rect.width + widthRightToRect));
    }

    void Update()
    {
        // Builds a 100x100 rect whose lower-left corner is 50 units left of and below the mouse,
        // so the mouse is at its centre.
        CropScreen(new Rect(Input.mousePosition.x - 50, Input.mousePosition.y - 50, 100, 100));
    }
}
