/*
 * Base for popups managed by a PopupManager. Initialize records the manager and the focus flag and
 * adds a CanvasGroup. Pointer presses bring the popup to the front, and Close and OpenPopup go
 * through the manager so that its open list stays in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class PopupBase : MonoBehaviour, IPointerDownHandler {
    /// <summary>
    /// When true, PopupManager places its background blocker just behind this popup while it is the
    /// frontmost such open popup.
    /// </summary>
    public bool ownsFocus;
    public PopupManager owner;

    private CanvasGroup _canvasGroup;

    public virtual void Initialize(PopupManager owner, bool ownsFocus ) {
        this.owner      = owner;
        this.ownsFocus  = ownsFocus;

        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    protected virtual void Update() {
    }

    public virtual void Show() {
        gameObject.SetActive(true);  
    }

    public virtual void Hide() {
        gameObject.SetActive(false);
    }

    #region Fade

    private void        _ChangeFade(float alpha) {
        _canvasGroup.alpha = alpha;
    }
    
    private void        _OnFadeOutComplete() {
        gameObject.SetActive(false);
    }

    #endregion

    #region Events

    public void OnPointerDown(PointerEventData eventData) {
        if ( owner != null ) {
            owner.Focus(this);
        }
    }

    public virtual void OpenPopup() {
        owner.ShowPopup( this );
    }

    public virtual void Close() {
        owner.Hide(this);
    }

    public virtual void Submit() {
    }

    #endregion
}
