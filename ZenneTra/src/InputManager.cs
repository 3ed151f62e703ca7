/*
 * Holds the key bindings as static fields that other classes read directly, with defaults set to
 * Control keys. Initialize swaps those Control bindings for Command on macOS, both in the editor
 * and in the player. The pointer position is Input.mousePosition turned into a Vector2.
 */
using UnityEngine;

/// <summary>
/// The editor's key bindings and pointer position; Initialize picks the platform's modifier keys (Command on a Mac, Control elsewhere).
/// </summary>
public class InputManager : MonoBehaviour
{
	public static KeyCode optionsHold = KeyCode.LeftControl;
	public static KeyCode copyTap = KeyCode.C;
	public static KeyCode pasteTap = KeyCode.V;
	public static KeyCode undoTap = KeyCode.Z;
	public static KeyCode redoTap = KeyCode.Y;
	public static KeyCode deleteSelected = KeyCode.Delete;
	public static KeyCode showAttributeValue = KeyCode.LeftAlt;
	public static KeyCode modifySelection = KeyCode.LeftControl;
	public static KeyCode modifySelectionAlt = KeyCode.RightControl;
	public static KeyCode modifyGroupSelection = KeyCode.LeftShift;
	public static KeyCode modifyGroupSelectionAlt = KeyCode.RightShift;

	public static Vector2 mousePosition
	{
		// The conversion to Vector2 drops the z component.
		get { return Input.mousePosition; }
	}

	public void Initialize()
	{
		bool mac = Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer;
		// optionsHold, which undo and redo use, and modifySelection become the same key; the Shift
		// bindings are left unchanged.
		optionsHold = modifySelection = mac ? KeyCode.LeftCommand : KeyCode.LeftControl;
		modifySelectionAlt = mac ? KeyCode.RightCommand : KeyCode.RightControl;
	}
}
