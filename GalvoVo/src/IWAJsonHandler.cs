/*
 * Declares the JSON conversions delegated to an implementation. Project, vector, material,
 * collider, node library, texture property and primitive type data are parsed from strings. Only
 * texture property data can also be serialized back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GalvoVo.Serialization;
using GalvoVo.MaterialSystem;

namespace GalvoVo
{
	public interface IWAJsonHandler
    {
		FullProjectData DeserializeFullProjectData (string json);
		Vector3 DeserializeVector3 (string json);
		ModelMaterials DeserializeModelMaterials (string json);
		ColliderData DeserializeColliderData (string json);
		NodeLibraryData DeserializeNodeLibraryData(string json);
		TexturePropertyData DeserializeTexturePropertyData (string json);
		string SerializeTexturePropertyData (TexturePropertyData data);
		PrimitiveType DeserializePrimitiveType (string json);
    }
}
