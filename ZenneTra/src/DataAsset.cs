using System;

/// <summary>
/// A file of the project's asset library as the editor knows it: its id on the server, name, kind and processing status.
/// </summary>
public class DataAsset
{
	/// <summary>
	/// Processing state of the file on the server.
	/// </summary>
	public enum StatusType
	{
		readyToUse,
		beingProcessed,
		error
	}

	public string name;
	public string id;
	public AssetType assetType;
	public StatusType status;
	public string version;
	/// <summary>
	/// The asset's settings (JSON of AssetModelData for models).
	/// </summary>
	public string data;
	/// <summary>
	/// Extra data the server keeps with the item (a video's thumbnail link).
	/// </summary>
	public object additionalData;

	public DataAsset(string name, string id, AssetType assetType, StatusType status, string version, string data = null, object additionalData = null)
	{
		this.name = name;
		this.id = id;
		this.assetType = assetType;
		this.status = status;
		this.version = version;
		this.data = data;
		this.additionalData = additionalData;
	}

	/// <summary>
	/// The asset type of a server file type ("Audio" and "CSV" are the server's names for sounds and texts).
	/// </summary>
	public static AssetType StringToAssetType(string fileType)
	{
		// Other names are parsed case-insensitively against AssetType. An unknown name throws
		// ArgumentException, and null throws ArgumentNullException.
		switch (fileType)
		{
			case "Audio":
				return AssetType.Sound;
			case "CSV":
				return AssetType.Text;
			default:
				return (AssetType)Enum.Parse(typeof(AssetType), fileType, true);
		}
	}
}
