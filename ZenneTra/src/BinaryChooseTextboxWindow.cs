using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

/**
 * The BinaryChooseWindow class is a popup object that can execute 2 different events,
 * upon clicking on one of two color-changing buttons. This version includes a textbox field.
 */ 
public class BinaryChooseTextboxWindow : PopupBase {
	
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

	/** Callback for option1Text button. param and text object are passed through. */
	public System.Action<object, string> callback1;

	/** Callback for option2Text button. param and text object are passed through.  */
	public System.Action<object, string> callback2;

	/** Parameter passed to callback1. */
	public object param1;

	/** Parameter passed to callback2. */
	public object param2;

	/** The input field's text component */
	public InputField textBox;

	/** Overriden function. Set the text to be empty, and focus and dispatch a Pointer click event. */
	public override void Show()
	{
		base.Show ();
		// Each showing starts with an empty field, so callbacks receive only text typed this time.
		textBox.text = string.Empty;
		// Selecting the field and sending a synthetic click puts the caret in it, so the user can
		// type without clicking first.
		EventSystem.current.SetSelectedGameObject(textBox.gameObject, null);
		textBox.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(EventSystem.current));
	}

	/** Destroys the game object upon hide. */
	public override void Hide ()
	{
		// Overrides the base hide, so the window is destroyed rather than kept, and each instance
		// is shown at most once.
		Destroy (gameObject);
	}

	/** Called upon button click. Closes the windows and executes callback1 with the given parameter */
	public void InvokeCallback1() {
		// Destroy is deferred to the end of the frame, so textBox.text can still be read in the
		// callback below. The text is passed even when empty.
		PopupManager.instance.Hide (this);
		if (callback1 != null)
			callback1 (param1, textBox.text);
	}

	/** Called upon button click. Closes the windows and executes callback2 with the given parameter */
	public void InvokeCallback2() {
		PopupManager.instance.Hide (this);
		if (callback2 != null)
			callback2 (param2, textBox.text);
	}
}
