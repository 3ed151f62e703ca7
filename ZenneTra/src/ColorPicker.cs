/*
 * Edits one colour at a time: Show stores the starting colour and three callbacks and puts its
 * channels on the sliders. Each slider move rebuilds the colour, updates the preview and reports
 * it. OK or Cancel closes the window and hands both the starting and the current colour to the
 * matching callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GalvoVo;

/// <summary>
/// The colour window: red, green, blue and alpha sliders; every change is reported, then OK keeps the colour and Cancel gives back the old one
/// </summary>
public class ColorPicker : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the last picker to wake is the one reached through instance.
	/// </summary>
	public static ColorPicker instance;

	public GameObject window;
	public Slider redSlider;
	public Slider greenSlider;
	public Slider blueSlider;
	public Slider alphaSlider;
	public Image preview;

	private RGBColor _oldColor;
	private Action<RGBColor, string> _onColorChange;
	private Action<RGBColor, RGBColor> _onCancel;
	private Action<RGBColor, RGBColor> _onOK;
	private bool _blockUpdate;

	public bool isOpen { get { return window.activeSelf; } }

	void Awake()
	{
		instance = this;
	}

	public void Show(RGBColor color, Action<RGBColor, string> onColorChange, Action<RGBColor, RGBColor> onCancel, Action<RGBColor, RGBColor> onOK)
	{
		// A separate copy, with alpha set apart because the constructor takes only three channels,
		// so the starting colour survives later edits.
		_oldColor = new RGBColor(color.r, color.g, color.b);
		_oldColor.a = color.a;
		_onColorChange = onColorChange;
		_onCancel = onCancel;
		_onOK = onOK;

		// Setting a slider's value fires its change event; the flag keeps these four writes from
		// being reported as user edits.
		_blockUpdate = true;
		redSlider.value = color.r;
		greenSlider.value = color.g;
		blueSlider.value = color.b;
		alphaSlider.value = color.a;
		_blockUpdate = false;

		preview.color = color.ToUnityColorWithAlpha(color.a);
		window.SetActive(true);
	}

	public void OnSliderChanged()
	{
		if(_blockUpdate)
		{
			return;
		}

		RGBColor color = _GetColor();
		preview.color = color.ToUnityColorWithAlpha(color.a);

		if(_onColorChange != null)
		{
			_onColorChange(color, string.Empty);
		}
	}

	public void OnOK()
	{
		window.SetActive(false);

		if(_onOK != null)
		{
			// Both colours are passed so the callback can compare them or record the change.
			_onOK(_oldColor, _GetColor());
		}
	}

	public void OnCancel()
	{
		window.SetActive(false);

		if(_onCancel != null)
		{
			_onCancel(_oldColor, _GetColor());
		}
	}

	private RGBColor _GetColor()
	{
		RGBColor color = new RGBColor(redSlider.value, greenSlider.value, blueSlider.value);
		color.a = alphaSlider.value;
		return color;
	}
}
