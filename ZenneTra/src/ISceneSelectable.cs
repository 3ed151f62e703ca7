// Something on the stage the user can click; a double click opens its asset picker.
public interface ISceneSelectable
{
	/// <summary>
	/// ImageTargetQuad implements this by showing the image target library popup.
	/// </summary>
	void OnDoubleClick();
}
