using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers the editor's windows, gizmos and logic editor share.
/// </summary>
public static partial class Utilities
{
	/// <summary>
	/// True while the user types in an input field, so that key shortcuts are left alone.
	/// </summary>
	public static bool AnyInputFocused()
	{
		// Inactive fields are not returned, and every call searches the whole scene.
		foreach (InputField input in UnityEngine.Object.FindObjectsOfType<InputField>())
		{
			if (input.isFocused)
			{
				return true;
			}
		}
		return false;
	}

	public static bool CheckIfMouseIsOverRectTransform(RectTransform rectTransform)
	{
		// A null camera is what a Screen Space Overlay canvas expects.
		return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, null);
	}

	/// <summary>
	/// A UI prefab instance parented under a canvas keeps the scale and depth it had at the root; reset them.
	/// </summary>
	public static void FixUIChildFromPrefabBug(Component component)
	{
		Transform transform = component.transform;
		transform.localScale = Vector3.one;
		// Only depth is reset; the x and y placement is kept.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0f);
	}

	public static void FixUIChildFromPrefabBugg(RectTransform rectTransform)
	{
		FixUIChildFromPrefabBug(rectTransform);
	}

	/// <summary>
	/// Scales a size down, keeping its aspect, until it fits in maxX by maxY.
	/// </summary>
	public static Vector2 LimitVectorSize(Vector2 size, float maxX, float maxY)
	{
		// Example: a 400 by 200 size with limits 200 by 200 gives factor 0.5 and a result of 200
		// by 100. A size never grows, and a zero side divides to infinity, which leaves it out of
		// the minimum.
		float factor = Mathf.Min(maxX / size.x, maxY / size.y);
		return factor < 1f ? size * factor : size;
	}

	public static Guid ParseGuid(string value)
	{
		// A null or malformed string throws rather than yielding an empty Guid.
		return new Guid(value);
	}

	/// <summary>
	/// Reads a vector written as "(x, y, z)".
	/// </summary>
	public static Vector3 ParseVector3(string value)
	{
		float[] v = _ParseNumbers(value);
		return new Vector3(v[0], v[1], v[2]);
	}

	/// <summary>
	/// Reads a colour written as "(r, g, b, a)" or "RGBA(r, g, b, a)".
	/// </summary>
	public static Color ParseColor(string value)
	{
		float[] v = _ParseNumbers(value);
		return new Color(v[0], v[1], v[2], v[3]);
	}

	static float[] _ParseNumbers(string value)
	{
		// Text up to the first '(' is dropped, so an "RGBA" prefix is ignored; without a '(' the
		// whole string is read. Too few numbers throws when the caller indexes them, and extra
		// ones are ignored.
		string[] parts = value.Substring(value.IndexOf('(') + 1).TrimEnd(')').Split(',');
		float[] numbers = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			// Invariant culture keeps '.' as the decimal mark whatever the user's locale.
			numbers[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
		}
		return numbers;
	}

	public static Vector3 SnapVector3(Vector3 vector, float step)
	{
		// Example: step 0.5 turns 1.3 into 1.5, since 1.3 / 0.5 = 2.6 rounds to 3.
		return new Vector3(Mathf.RoundToInt(vector.x / step) * step, Mathf.RoundToInt(vector.y / step) * step, Mathf.RoundToInt(vector.z / step) * step);
	}

	/// <summary>
	/// Makes the camera draw only inside the screen area that the rect transform covers.
	/// </summary>
	public static void ChangeCameraViewportToRectTransform(Camera camera, RectTransform rectTransform)
	{
		Vector3[] corners = new Vector3[4];
		rectTransform.GetWorldCorners(corners);
		// Corner 0 is bottom-left and corner 2 is top-right. Their world values are pixels only on
		// a Screen Space Overlay canvas.
		camera.pixelRect = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
	}

	/// <summary>
	/// The bump map made from a texture (the engine here keeps no pixels: a texture of the same size).
	/// </summary>
	public static Texture2D TextureToNormalMap(Texture2D source)
	{
		// Only the size and name come from the source; the pixels are left as created.
		Texture2D normalMap = new Texture2D(source.width, source.height, TextureFormat.ARGB32, true);
		normalMap.name = source.name + "_normal";
		return normalMap;
	}
}
