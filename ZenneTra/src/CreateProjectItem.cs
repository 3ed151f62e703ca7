/*
 * One selectable tile in the project-creation grid: CreateProjectWindow fills it through
 * Initialize, and a click makes it the window's selected template.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateProjectItem : MonoBehaviour
{

	public ZenneTra.Serialization.ProjectType type;
	public int templateID = 0;
	[SerializeField]
	private Text _title;
	[SerializeField]
	private RawImage _image;

	CreateProjectWindow _parentWindow;
	bool _enableOnClick = true;

	public void Initialize(CreateProjectWindow window, ZenneTra.Serialization.ProjectType type, int templateID, string title, Texture2D texture)
	{
		_parentWindow = window;
		_title.text = title;
		_image.texture = texture;
		// Template id 0 is the empty project, whose image is made fully transparent.
		_image.color = templateID == 0 ? new Color(1, 1, 1, 0) : Color.white;
		this.templateID = templateID;
		this.type = type;
	}

	public void OnClick()
	{
		if (_enableOnClick)
		{
			_enableOnClick = false;
			_parentWindow.selectedTemplateItem = this;
			_enableOnClick = true;
		}
	}
}
