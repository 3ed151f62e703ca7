/*
 * Provides the shared base for the popup editors that open over a socket. The static flags Exists
 * and IsMouseOverUI are shared by every editor instance. Update ends an edit when either mouse
 * button is pressed while the pointer is off the editor, unless some popup is open. Ending always
 * goes through FinishUp, which runs the subclass's Submit before the editor object is destroyed.
 * SetPosition pins the panel to the screen point of a world position.
 */
using UnityEngine;
using ZenneTra.Logic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class LogicInput_Base : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region variables

    /// <summary>
    /// Static, so pointer events on any editor instance set or clear it.
    /// </summary>
    public static bool IsMouseOverUI = false;
    public static bool Exists = false;
    public Text Title;
    public float PositionOffset;

    protected Node inputNode;
    protected Socket inputSocket;
    protected bool showAttributeValuesBeforeEdit;
    protected string valueBeforeEdit;

    #endregion //variables

    #region methods

    public abstract void OpenForEdit(object target);

    public abstract void FinishInputEditing();
    internal abstract void Submit();

    /// <summary>
    /// A left or right click away from the editor ends the edit; while a popup is open this is
    /// skipped, so clicks inside the popup do not end it.
    /// </summary>
    public virtual void Update()
    {
        if (PopupManager.instance.isAnyPopupOpen)
        { 
            return;
        }
        if (!IsMouseOverUI && (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)))
        {
            FinishUp();
        }
    }
    /// <summary>
    /// Submit runs before Remove so the history record is built while the editor's fields are still
    /// intact.
    /// </summary>
    public void FinishUp()
    {
        Submit();
        Remove();
    }

    /// <summary>
    /// Both anchors are set to the viewport point of the position, which pins the panel to that
    /// screen spot. For example, a point at viewport (0.5, 0.25) gives anchors of (0.5, 0.25), and
    /// then anchoredPosition is lowered by PositionOffset.
    /// </summary>
    public virtual void SetPosition(Vector3 worldPosition)
    {
        Camera cam = LogicModule.inst.logicCamera.GetComponent<Camera>();
        RectTransform rt = GetComponent<RectTransform>();

        rt.anchorMin = rt.anchorMax = (Vector2)cam.WorldToViewportPoint(worldPosition);
        rt.anchoredPosition -= Vector2.up * PositionOffset;
    }
    public virtual void Remove()
    {
        IsMouseOverUI = false;
        Exists = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// The flag is cleared only when FindObjectOfType finds no other editor of this type.
    /// </summary>
    public void OnDestroy()
    {
        if (FindObjectOfType(typeof(LogicInput_Base)) == null)
            IsMouseOverUI = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOverUI = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsMouseOverUI = false;
    }
    #endregion //methods
}
