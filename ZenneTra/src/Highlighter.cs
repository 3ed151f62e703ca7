/*
 * Places an Image on top of a reference UI element and animates its alpha with iTween. It can fade
 * in once, blink a given number of times, or fade out and then destroy itself. Highlight and Blink
 * first cache the Image and place the object, because _Fade reads _image. Each tween feeds its
 * value to _ChangeAlpha by name on every update. The coroutines run on TutorialManager's instance
 * rather than on this object.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Highlighter : MonoBehaviour
{
    /// <summary>
    /// Length in seconds of one full blink cycle. Each fade lasts half of it, 0.5 s, and the waits
    /// match, so every fade can finish before the next one starts.
    /// </summary>
    const float BLINK_RATE = 1;

    Image _image;

    public void Highlight(RectTransform referenceObj)
    {
        _image = GetComponent<Image>();
        SetPositionAccordingToObject(referenceObj);

        _Fade(1);
    }

    public void Blink(int times, RectTransform referenceObj, bool destroyOnEnd = false)
    {
        _image = GetComponent<Image>();
        SetPositionAccordingToObject(referenceObj);

        // TutorialManager.instance hosts the coroutine, so it must exist when Blink is called.
        TutorialManager.instance.StartCoroutine(_Blink(times, destroyOnEnd));
    }

    private IEnumerator _Blink(int times, bool destroyOnEnd)
    {
        // Each pass fades in for 0.5 s and out for 0.5 s, so times = 3 takes 3 seconds. A count of
        // zero or less goes straight to the optional destroy.
        for (int i = 0; i < times; i++)
        {
            _Fade(1);
            yield return new WaitForSeconds(BLINK_RATE / 2);
            _Fade(0);
            yield return new WaitForSeconds(BLINK_RATE / 2);
        }
        if (destroyOnEnd)
            Destroy(gameObject);
    }

    /// <summary>
    /// Fades out over 0.5 s and then destroys the object. Destroy(gameObject) with an argument
    /// still resolves to the inherited Object.Destroy, not to this parameterless method.
    /// </summary>
    public void Destroy()
    {
        TutorialManager.instance.StartCoroutine(_Destroy());
    }

    IEnumerator _Destroy()
    {
        _Fade(0);
        yield return new WaitForSeconds(BLINK_RATE / 2);
        Destroy(gameObject);
    }

    /// <summary>
    /// The tween starts from the image's current alpha, so a new fade continues from wherever a
    /// running one left off instead of jumping. The value is delivered to _ChangeAlpha on this
    /// object, which is looked up by name, so renaming that method stops the alpha from changing.
    /// </summary>
    private void _Fade(float to)
    {
        Hashtable defaults = new Hashtable();
        defaults.Add("time", BLINK_RATE / 2);
        defaults.Add("easetype", iTween.EaseType.easeInSine);
        defaults.Add("from", _image.color.a);
        defaults.Add("to", to);
        defaults.Add("onupdate", "_ChangeAlpha");
        defaults.Add("onupdatetarget", gameObject);

        iTween.ValueTo(_image.gameObject, defaults);
    }

    //////////////////////////////////////
    // Node
    //////////////////////////////////////

    private void SetPositionAccordingToObject(RectTransform referenceObj)
    {
        // When the reference is a LayoutGroup, the highlight becomes its sibling and copies its
        // anchors, position, size and pivot. It is not made a child, so the layout group does not
        // rearrange it as one of its own children.
        RectTransform rect = GetComponent<RectTransform>();
        if (referenceObj.GetComponent<LayoutGroup>() != null)
        {
            rect.SetParent(referenceObj.parent);
            rect.anchorMin = referenceObj.anchorMin;
            rect.anchorMax = referenceObj.anchorMax;
            rect.position = referenceObj.position;
            rect.sizeDelta = referenceObj.sizeDelta;
            rect.pivot = referenceObj.pivot;
        }
        else
        {
            // Otherwise the highlight becomes a centred child with the reference's current size. A
            // 200x40 button gives a 200x40 highlight.
            rect.SetParent(referenceObj);
            rect.anchoredPosition = Vector3.zero;
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(referenceObj.rect.width, referenceObj.rect.height);
        }
        // As the last sibling it draws above its siblings. SetParent keeps world scale by default,
        // so the local scale is reset to one.
        rect.SetAsLastSibling();
        rect.localScale = Vector3.one;
    }

    //////////////////////////////////////
    // animation overrides
    //////////////////////////////////////

    void _ChangeAlpha(float val)
    {
        // Color is a struct, so it must be copied, changed and assigned back for the image to
        // update.
        Color c = _image.color;
        c.a = val;
        _image.color = c;
    }
}
