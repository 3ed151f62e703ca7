/*
 * A clickable icon entry. It stores a value as a string in a PropertyData, shows a sprite and a
 * tooltip, reports clicks through the callback given to Initialize, and tints itself when it is
 * selected.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenneTra.Serialization;

public class IconListItem : MonoBehaviour
{
    [SerializeField]
    private Image   _iconImage;

    [SerializeField]
    private TooltipOnMouseOver _tooltip;
    
    [SerializeField]
    private Color   _selectedColor;

    private PropertyData _data;
    public PropertyData data { get { return _data; } }

    private System.Action<IconListItem> _onClick;

    /// <summary>
    /// A string is stored as given, and anything else is run through ZenneTraSerializer first. This
    /// makes mainData always a string that owners can compare by value.
    /// </summary>
    public void Initialize(object data, Sprite icon, System.Action<IconListItem> onClick, string tooltip = "", int toolTipLocalizationID = -1)
    {
        string serializedData;
        if (data is string)
        {
            serializedData = (string)data;
        }
        else
        {
            serializedData = ZenneTraSerializer.Serialize(data);
        }

        _data                   = new PropertyData(serializedData, null);
        _tooltip.text           = tooltip;
        _tooltip.localisedId    = toolTipLocalizationID;
        _onClick                = onClick;
        _iconImage.sprite       = icon;

    }
	
    public void OnClick()
    {
        if (_onClick != null)
        {
            _onClick(this);
        }
    }

    public void DisplayAsSelected(bool selected)
    {
        // An unselected item goes back to white, so the sprite shows in its own colors.
        _iconImage.color = selected ? _selectedColor : Color.white;
    }

}
