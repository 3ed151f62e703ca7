/*
 * Shows a tooltip once the pointer has rested on this object for timeUntilApperance seconds.
 * Entering registers UI objects with TooltipManager and starts the delay coroutine. Leaving or
 * clicking cancels the coroutine and fades out and destroys any tooltip shown. 3D objects receive
 * the same enter and exit calls from TooltipManager's ray cast.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

using Creator.Localisation;

[AddComponentMenu("ZenneTra/Tooltip on mouse over")]
public class TooltipOnMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Multiline]
    public string text;
    public bool localisationEnabled = true;
    public int localisedId;

    [Range(0, 5)]
    public float timeUntilApperance = 1;

    Coroutine _showTooltipCoroutine;

    Tooltip _tooltip;

    void Start()
    {

    }

    void OnDestroy()
    {
        // Running the exit path on destroy removes any shown tooltip and clears this object from
        // the manager.
        OnPointerExit(null);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (TooltipManager.instance == null || !enabled)
            return;

        // Only objects with a RectTransform register as UI sources, so 3D objects do not turn off
        // the manager's ray cast.
        if (GetComponent<RectTransform>() != null)
            TooltipManager.instance.NotifyMouseOver(this);

        _showTooltipCoroutine = StartCoroutine(ShowTooltip());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (GetComponent<RectTransform>() != null && TooltipManager.instance != null)
            TooltipManager.instance.NotifyMouseOut(this);

        if (_showTooltipCoroutine != null)
            StopCoroutine(_showTooltipCoroutine);

        if (_tooltip != null)
        {
            _tooltip.Hide(true);
            _tooltip = null;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_showTooltipCoroutine != null)
            StopCoroutine(_showTooltipCoroutine);

        if (_tooltip != null)
        {
            _tooltip.Hide(true);
            _tooltip = null;
        }
    }

    System.Collections.IEnumerator ShowTooltip()
    {
        float time = 0;
        // The delay adds up frame time, about 60 frames for 1 s at 60 fps. Holding the left mouse
        // button at any check cancels it.
        while (time < timeUntilApperance)
        {
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;

            if (Input.GetMouseButton(0))
                yield break;
        }
        _tooltip = TooltipManager.instance.CreateTooltip();

        // The tooltip is placed at the mouse with pivot (0,1), so it hangs down and to the right
        // of the cursor.
        if (localisationEnabled)
            _tooltip.Show(OMap.Get<LocalisationDatabase>().Get(localisedId, text), AnchorType.bottomLeft, Input.mousePosition, new Vector2(0, 1));
        else
            _tooltip.Show(text, AnchorType.bottomLeft, Input.mousePosition, new Vector2(0, 1));
    }
}
