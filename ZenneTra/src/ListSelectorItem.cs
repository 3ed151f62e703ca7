/*
 * One selectable row in a ListSelectorWindow. It stores an opaque payload and a label, reports
 * clicks to its window and tints its Image to show selection.
 */
using UnityEngine;
using UnityEngine.UI;


public class ListSelectorItem : MonoBehaviour
{
    public Text Title;

    public Color ColorNormal = new Color(0.157f, 0.161f, 0.176f, 1f);
    public Color ColorSelected = new Color(0.257f, 0.261f, 0.276f, 1f);

    /// <summary>
    /// Passed back unchanged to the window's confirm or cancel callback.
    /// </summary>
    public object Payload;

    private ListSelectorWindow _owner;

    public void Initialize(ListSelectorWindow owner, object data, string text)
    {
        _owner = owner;
        Payload = data;
        Title.text = text;
    }

    public virtual void OnClick()
    {
        _owner.SelectItem(this);
    }

    public void DisplayAsSelected(bool isSelected)
    {       
        GetComponent<Image>().color = isSelected ? ColorSelected : ColorNormal;
    }
}
