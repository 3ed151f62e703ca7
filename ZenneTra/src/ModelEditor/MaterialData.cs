/*
 * Serializable description of one editable material: a name, a shader id and the editable
 * properties, each carrying the shader values it writes. CopyDataFromMaterialData builds fresh
 * property and shader-property objects from a source, so the copy can be edited without touching
 * the source's lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace ModelEditor
{
	[Serializable]
	public class MaterialData
	{
		public string Name;
		/// <summary>
		/// Data saved under the old field name "ShaderID" still loads into shaderID.
		/// </summary>
		[FormerlySerializedAs("ShaderID")]
		public string shaderID;
		public List<MaterialProperty> Properties;

		public void CopyDataFromMaterial(UnityEngine.Material material)
		{
		}

		public void CopyDataFromMaterialData(MaterialData source)
		{
			Name = source.Name;
			shaderID = source.shaderID;

			Properties = new List<MaterialProperty>();

			// source.Properties and each property's properties list must be non-null, or these
			// loops throw.
			foreach (var sourceProp in source.Properties)
			{
				var property = new MaterialProperty();
				
				property.Name = sourceProp.Name;
				property.OnValueChange = sourceProp.OnValueChange;
				property.Type = sourceProp.Type;
				property.Value = sourceProp.Value;
				property.MinValue = sourceProp.MinValue;
				property.MaxValue = sourceProp.MaxValue;
				
				property.properties = new List<ShaderProperty>();
				foreach (var prop in sourceProp.properties)
				{
					var shader = new ShaderProperty(prop.PropertyName, prop.Type, prop.Value);
					property.properties.Add(shader);
				}
				
				
				Properties.Add(property);
			}
		}
	}
}
