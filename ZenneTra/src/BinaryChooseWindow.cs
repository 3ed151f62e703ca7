using UnityEngine;
using UnityEngine.UI;
using System;

/**
 * The BinaryChooseWindow class is a popup object that can execute 2 different events,
 * upon clicking on one of two color-changing buttons. 
 */ 
public class BinaryChooseWindow : PopupBase {

	/** The title Text component */
	public Text title;

	/** The content Text component */
	public Text content;

	/** the Option1Text Text component */
	public Text option1Text;

	/** the Option2Text Text component */
	public Text option2Text;

	/** The Option1ButtonGraphic Image component */
	public Image Option1Background;

	/** The Option2ButtonGraphic Image component */
	public Image Option2Background;

	/** Callback for option1Text button. param is passed through. */
	public System.Action<object> callback1;

	/** Callback for option2Text button. param is passed through.  */
	public System.Action<object> callback2;

	/** Parameter passed to callback1. */
	public object param1;

	/** Parameter passed to callback2. */
	public object param2;

	/** Called upon button click. Closes the windows and executes callback1 with the given parameter */
	public void InvokeCallback1() {
		// Here the callback runs before Close, while the window is still present.
		if (callback1 != null)
						callback1 (param1);
		Close ();
	}

	/** Called upon button click. Closes the windows and executes callback2 with the given parameter */
	public void InvokeCallback2() {
		if (callback2 != null)
			callback2 (param2);
		Close ();
	}

	/** Destroys the game object upon hide. */
	public override void Hide ()
	{
		// Overrides the base hide, so the window is destroyed and never reused.
		Destroy (gameObject);
	}
}
