/*
 * Tracks which tooltip source is under the pointer and creates tooltip instances. UI sources
 * report themselves through NotifyMouseOver and NotifyMouseOut. For 3D objects, Update casts a ray
 * from cam each frame and calls the same OnPointerEnter and OnPointerExit handlers that pointer
 * events use. A registered UI source turns the ray cast off, so UI tooltips take priority over 3D
 * ones.
 */
using UnityEngine;


/// <summary>
/// Handle control and referencing of tooltips
/// </summary>
public class TooltipManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. If several managers exist, the last one to wake wins.
    /// </summary>
    public static TooltipManager instance;

    [UnityEngine.Tooltip("reference to the main tooltip that is managed by this class")]
    public Tooltip tooltipPrefab;

    [UnityEngine.Tooltip("Camera used to raycast when searching for 3D objects that are tooltipable")]
    public Camera cam;

    private TooltipOnMouseOver _currentTooltipMouseOverObject2D;
    public TooltipOnMouseOver currentTooltipMouseOverObject2D { get { return _currentTooltipMouseOverObject2D; } }

    /// <summary>
    /// The 3D source currently treated as hovered. It is compared each frame to detect changes.
    /// </summary>
    TooltipOnMouseOver _currentTooltipable3D;

    //////////////////////////////////////
    // loading
    //////////////////////////////////////

    void Awake()
    {
        instance = this;
    }

    //////////////////////////////////////
    // Main
    /////////////////////////////////////

    void Update()
    {
        if (cam == null)
            return;

        // Moving onto a new object calls exit on the old one, then enter on the new. Staying on
        // the same object does nothing. Hitting nothing calls exit and clears the field. Both
        // calls pass null event data.
        TooltipOnMouseOver currentTooltipable3D = IsMouseOver3DObject(cam);
        if (currentTooltipable3D != null)
        {
            if (currentTooltipable3D != _currentTooltipable3D)
            {
                if (_currentTooltipable3D != null)
                    _currentTooltipable3D.OnPointerExit(null);

                _currentTooltipable3D = currentTooltipable3D;
                _currentTooltipable3D.OnPointerEnter(null);
            }
        }
        else
        {
            if (_currentTooltipable3D != null)
                _currentTooltipable3D.OnPointerExit(null);
            _currentTooltipable3D = null;
        }
    }

    public void NotifyMouseOver(TooltipOnMouseOver obj)
    {
        _currentTooltipMouseOverObject2D = obj;
    }

    /// <summary>
    /// The field is cleared only if the leaving object is the registered one, so a late exit from
    /// an earlier element cannot clear a newer one.
    /// </summary>
    public void NotifyMouseOut(TooltipOnMouseOver obj)
    {
        if (_currentTooltipMouseOverObject2D == obj)
            _currentTooltipMouseOverObject2D = null;
    }

    public TooltipOnMouseOver IsMouseOver3DObject(Camera cam)
    {
        if (currentTooltipMouseOverObject2D != null)
            return null;

        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // Only the first collider hit is checked, and only that collider's own GameObject.
        if (Physics.Raycast(ray, out hit))
        {
            TooltipOnMouseOver tooltipable = hit.collider.GetComponent<TooltipOnMouseOver>();
            if (tooltipable != null)
            {
                return tooltipable;
            }
        }
        return null;
    }

    public Tooltip CreateTooltip()
    {
        Tooltip tooltip = Instantiate(tooltipPrefab);
        // Passing false keeps the prefab's local layout values. The tooltip is placed as the last
        // child so it draws above the rest of the GUI.
        tooltip.transform.SetParent(MainManager.instance.guiCanvas.transform, false);
        tooltip.transform.SetAsLastSibling();
        return tooltip;
    }
}
