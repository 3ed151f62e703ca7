/*
 * Creates, shows, orders and hides popups under one parent, and keeps a background blocker behind
 * the front popup that owns focus. _openPopups holds the open popups in back-to-front order with
 * the front one last; ShowPopup, Focus and Hide keep that order in step with the transforms'
 * sibling order. CreatePopup instantiates a prefab and shows it, and the Show helpers build on it
 * to fill list, alert and two-choice windows. The manager object is deactivated once Hide leaves
 * no popup open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour {

    #region Button Colors
    public const string     DEFAULT_POSITIVE_COLOR  = "#55832B";
    public const string     DEFAULT_NEGATIVE_COLOR  = "#8D4545";
    public const string     DEFAULT_NEUTRAL_COLOR = "#323538";
    #endregion

    public List<PopupBase>      PopupPrefabs;
    public RectTransform        PopupParent;

    public static PopupManager    instance;
    public List<PopupBase>      popups;
    public Image                background;

    private PopupBase           _frontPopup     = null;
    private List<PopupBase>     _openPopups = new List<PopupBase>();

    public bool         isAnyPopupOpen {
        get { return _openPopups.Count > 0; }
    }

    /// <summary>
    /// Registers this as the static instance and in OMap, and initializes each popup in popups with
    /// ownsFocus false, so none of them pulls the blocker behind it.
    /// </summary>
    public void Initialize() {
        instance = this;
        OMap.Set<PopupManager>(this);

        _openPopups = new List<PopupBase>();

        for ( int i = 0 ; i < popups.Count ; i++ ) {
            popups[i].Initialize( this , false   );
        }
    }

    /// <summary>
    /// Moves the popup to the end of both the sibling order and the open list. A popup that was not
    /// open gets added, so focusing it also counts for isAnyPopupOpen.
    /// </summary>
    public void Focus( PopupBase popup ) {
        _frontPopup = popup;

        _frontPopup.transform.SetAsLastSibling();

        _openPopups.Remove(popup);
        _openPopups.Add(popup);
    }

    /// <summary>
    /// Does nothing if the popup is already open. Otherwise it activates the popup, the background
    /// and the manager and makes the popup front. It does not move the blocker; CreatePopup and
    /// Hide do that.
    /// </summary>
    public void ShowPopup ( PopupBase popup ) {
        if ( _openPopups.Contains( popup ) ) {
            return;
        }

        popup.Show();

        background.gameObject.SetActive(true);
        gameObject.SetActive(true);

        popup.owner = this;
        _openPopups.Add(popup);

        _frontPopup = popup;
        _frontPopup.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Uses the first prefab in PopupPrefabs that is assignable to T, so a prefab of a subclass of
    /// T also matches. Returns null when none matches.
    /// </summary>
    public T CreatePopup<T>(bool ownsFocus = true) where T : PopupBase {
        foreach(PopupBase prefab in PopupPrefabs) {
            if (prefab is T) {
			    PopupBase popup = Instantiate<PopupBase>(prefab);
			    popup.transform.SetParent(PopupParent, false);
			    popup.Initialize(this, ownsFocus);
			    ShowPopup(popup);
			    UpdateBlocker();

                return popup as T;
            }
        }
			
        return null;
    }

	public void HideAll() {
		// Walks backwards because Hide removes each entry from the list being walked.
		for( int i = _openPopups.Count - 1 ; i >= 0 ; i-- ) {
			Hide( _openPopups[i] );
		}

		gameObject.SetActive( false );

		_openPopups.Clear();
	}

	public void Hide ( PopupBase popup ) {
		popup.Hide();

		_openPopups.Remove(popup);

		if ( !isAnyPopupOpen ) {
			gameObject.SetActive( false );
		}
		else {
			UpdateBlocker();
		}
	}

    /// <summary>
    /// Puts the background first, then just below the frontmost open popup that is active and owns
    /// focus. For example, with children background, A, B, C at indices 0 to 3 and C owning focus,
    /// C's index 3 moves the background to 2, between B and C. If no popup qualifies, the
    /// background stays first.
    /// </summary>
    private void    UpdateBlocker() {
        background.transform.SetAsFirstSibling();

        for( int i = _openPopups.Count-1 ; i >= 0 ; i-- ) {
            if ( _openPopups[i].gameObject.activeSelf && _openPopups[i].ownsFocus ) {
                background.transform.SetSiblingIndex( _openPopups[i].transform.GetSiblingIndex()-1);
                break;
            }
        }
    }

    #region Utilities

    public void ShowListSelector(string title, Action<object> confirmCallback, Action<object> cancelCallback, List<KeyValuePair<object, string>> list, object dataToSelect = null) {
        ListSelectorWindow window = CreatePopup<ListSelectorWindow>();
        window.FillData(title, confirmCallback, cancelCallback, list, dataToSelect);
    }

    public void ShowSceneSelector(Action<object> confirmCallback, Action<object> cancelCallback, List<KeyValuePair<object, string>> list, object dataToSelect = null) {
        SceneSelectWindow window = CreatePopup<SceneSelectWindow>();
        // The title comes from the localisation database, with a fallback text.
        window.FillData(OMap.Get<global::Creator.Localisation.LocalisationDatabase>().Get(117, "Open Scene"), confirmCallback, cancelCallback, list, dataToSelect);
    }

    public BinaryChooseWindow ShowBinaryChooseDialog(string title, string message, string optionOneText, string optionTwoText, Action<object> positiveCallback = null, Action<object> negativeCallback = null, object arg1 = null, object arg2 = null)
    {
        BinaryChooseWindow window = CreatePopup<BinaryChooseWindow>();
        window.title.text = title;
        window.content.text = message;
        window.option1Text.text = optionOneText;
        window.option2Text.text = optionTwoText;
        window.callback1 = positiveCallback;
        window.callback2 = negativeCallback;
        window.param1 = arg1;
        window.param2 = arg2;

        return window;
    }

    public void ShowBinaryChooseTextboxDialog(string title, string message, string optionOneText, string optionTwoText, Action<object,string> optionOneCallback, Action<object,string> optionTwoCallback = null, object arg1 = null, object arg2 = null)
    {
        BinaryChooseTextboxWindow window = CreatePopup<BinaryChooseTextboxWindow>();
        window.title.text = title;
        window.content.text = message;
        window.option1Text.text = optionOneText;
        window.option2Text.text = optionTwoText;
        window.callback1 = optionOneCallback;
        window.callback2 = optionTwoCallback;
        window.param1 = arg1;
        window.param2 = arg2;
    }

    public void ShowAlertDialog(string title, string message, string buttonText, Action<object> callback = null, object arg = null, TextAnchor textAlignment = TextAnchor.UpperCenter)
    {
        AlertWindow window = CreatePopup<AlertWindow>();
        window.title.text = title;
        window.content.text = message;
        window.option1Text.text = buttonText;
        window.callback = callback;
        window.param = arg;
        window.content.alignment = textAlignment;
    }
    #endregion
}
