/*
 * A floating tooltip that fades a CanvasGroup in and out, sizes a frame around its text and keeps
 * itself on screen. Show does nothing while a popup is open or tooltips are disabled. Otherwise it
 * runs _Show, which fades in, sets the text, waits a frame, resizes and clamps the position. Hide
 * fades out and can destroy the object. Coroutines run on TooltipManager's instance, and
 * _fadeEnumerator holds the current fade so that a new call can stop it.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using ZenneTra;

/// <summary>
/// The tooltip shown in the world
/// </summary>
public class Tooltip : MonoBehaviour
{
    public RectTransform sizer;
    public Text text;
    public CanvasGroup canvasGroup;
    public RectTransform frame;
    Coroutine _fadeEnumerator;

    [Range(0, 1)]
    public float fadeTime = 0.1f;

    public void Show(string text, AnchorType anchor, Vector2 screenPosition, Vector2 pivot)
    {
        if (PopupManager.instance.isAnyPopupOpen || LogicModule.inst.toolTipSinglton.toolTipsDisabled)
            return;

        // Stops any running fade, and _Show then starts a new one.
        if (_fadeEnumerator != null)
            TooltipManager.instance.StopCoroutine(_fadeEnumerator);

        TooltipManager.instance.StartCoroutine(_Show(text, anchor, screenPosition, pivot));
    }

    public void Hide(bool destroy = false)
    {
        if (_fadeEnumerator != null)
            TooltipManager.instance.StopCoroutine(_fadeEnumerator);
        _fadeEnumerator = TooltipManager.instance.StartCoroutine(_FadeAnimation(false, destroy));
    }

    IEnumerator _Show(string text, AnchorType anchor, Vector2 screenPosition, Vector2 pivot)
    {
        _fadeEnumerator = TooltipManager.instance.StartCoroutine(_FadeAnimation(true));
        ChangeText(text);

        // Waiting until the end of the frame lets the sizer reflect the new text before the frame
        // size is read.
        yield return new WaitForEndOfFrame();

        Resize();

        // Clamping assumes the frame extends right and down from the point, as it does with the
        // (0,1) pivot TooltipOnMouseOver passes. On a 1920-wide screen, x = 1800 with a 300-wide
        // frame gives marginX = -180, so x moves to 1620. With y = 100 and a 150-high frame,
        // marginY is -50, so y becomes 150.
        int marginX = Screen.width - ((int)screenPosition.x + (int)frame.sizeDelta.x);
        int marginY = (int)screenPosition.y - (int)frame.sizeDelta.y;

        if (marginX < 0)
            screenPosition.x = Screen.width - frame.sizeDelta.x;
        if (marginY < 0)
            screenPosition.y = frame.sizeDelta.y;

        ChangePosition(anchor, screenPosition, pivot); 
    }

    public void ChangePosition(AnchorType anchor, Vector2 screenPosition, Vector2 pivot)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Utilities.SetPositionWithAnchor2D(rectTransform, anchor, screenPosition, pivot);
        frame.pivot = pivot; 
    }

    private IEnumerator _FadeAnimation(bool enabled, bool destroy = false)
    {
        if (fadeTime != 0)
        {
            if (enabled)
                gameObject.SetActive(true);
            // With fadeTime = 0.1, alpha changes by 10 per second, so a full fade takes about 0.1
            // s.
            float speed = 1 / fadeTime;
            while (enabled && canvasGroup.alpha < 1 || !enabled && canvasGroup.alpha > 0)
            {
                canvasGroup.alpha += speed * Time.deltaTime * (!enabled ? -1 : 1);

                yield return new WaitForEndOfFrame();
                // Ends early if the CanvasGroup was destroyed during the wait.
                if (canvasGroup == null)
                    yield break;
            }
            if (!enabled)
                gameObject.SetActive(false);

            if (destroy)
                Destroy(gameObject);
        }
        else
        {
            // A fadeTime of 0 switches the object on or off at once without touching alpha.
            gameObject.SetActive(enabled); 

            if (destroy)
                Destroy(gameObject);
        }
    }

    /// <summary>
    /// Resizing every frame keeps the frame fitted to the sizer as the layout changes.
    /// </summary>
    void Update()
    {
        Resize();
    }

    private void Resize()
    {
        // The frame is the sizer plus 55 units wide and 45 units high. A 200x30 sizer gives a
        // 255x75 frame.
        const float MARGIN_X = 55;
        const float MARGIN_Y = 45;

        frame.sizeDelta = new Vector2(sizer.sizeDelta.x + MARGIN_X, sizer.sizeDelta.y + MARGIN_Y);
    }

    public void ChangeText(string text)
    {
        this.text.text = text;
        Resize();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // Regaining focus hides the tooltip. It is also destroyed if LogicModule's object is
            // inactive.
            Hide(!LogicModule.inst.gameObject.activeInHierarchy);
        }
    }
}
