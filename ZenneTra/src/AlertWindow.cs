using UnityEngine;
using UnityEngine.UI;
using System;

public class AlertWindow : PopupBase {

	/** The title Text component */
	public Text title;

	/** The content Text component */
	public Text content;

	/** the Option1Text Text component */
	public Text option1Text;

	/** Callback. Called upon clicking the OK button. param is passed through, if exists */
	public System.Action<object> callback;

	/** Parameter passed to callback. */
	public object param;
	
	public override void Initialize(PopupManager owner, bool ownsFocus = true) {
		base.Initialize(owner, ownsFocus);
	}

	public void OnCallback() {
		// The window is hidden before the callback runs, so a popup opened by the callback is not
		// hidden by this call.
		owner.Hide (this);
		if (callback != null)
						callback (param);
	}

	public override void Submit() {
		base.Submit();
		// Submit follows the same path as clicking OK.
		OnCallback();
	}
}
