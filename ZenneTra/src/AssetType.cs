/// <summary>
/// The kinds of file in a project's asset library; Uploading marks a file still on its way to the server.
/// </summary>
public enum AssetType
{
	/// <summary>
	/// Numbers are explicit, so reordering members keeps each stored value the same.
	/// </summary>
	Image = 0,
	Video = 1,
	Model = 2,
	Sound = 3,
	Text = 4,
	Folder = 5,
	Uploading = 6
}
