/*
 * FunctionsData bundles an edited value with the material and property it belongs to. The
 * _MaterialFunctions methods take it and rewrite shader values in place. They are reached by name
 * through SendMessage from the properties panel, or called directly when default material data is
 * built. TransparentProperty switches a property's shader list between opaque and alpha-blended
 * settings, and TransparentFloatProperty writes a number into the alpha of the transparent
 * property's colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalvoVo;

namespace ModelEditor
{
	public class FunctionsData
	{
		public string value;
		public MaterialData materialData;
		public MaterialProperty materialProperty;

		public FunctionsData(string value, MaterialData materialData, MaterialProperty materialProperty)
		{
			this.value = value;
			this.materialData = materialData;
			this.materialProperty = materialProperty;
		}
	}

	public class _MaterialFunctions : MonoBehaviour
	{
		public void TransparentProperty(FunctionsData data)
		{
			// The list is replaced on each call, so switching back and forth never accumulates
			// entries.
			data.materialProperty.properties = new List<ShaderProperty>();
			// Only "false", in any letter case, selects opaque; any other text, including "True"
			// from a toggle, selects blending.
			if (data.value.ToLower() == "false")
			{
				// Opaque setup: source times one plus destination times zero replaces the pixel,
				// depth writes are on, and the queue is 2000.
				data.materialProperty.properties.Add(new ShaderProperty("_SrcBlend", ShaderProperty.ShaderPropertyType.Int, ((int)UnityEngine.Rendering.BlendMode.One).ToString()));
				data.materialProperty.properties.Add(new ShaderProperty("_DstBlend", ShaderProperty.ShaderPropertyType.Int, ((int)UnityEngine.Rendering.BlendMode.Zero).ToString()));
				data.materialProperty.properties.Add(new ShaderProperty("_ZWrite", ShaderProperty.ShaderPropertyType.Int, "1"));

				data.materialProperty.properties.Add(new ShaderProperty("_ALPHATEST_ON", ShaderProperty.ShaderPropertyType.ToggleKeyword, "false"));
				data.materialProperty.properties.Add(new ShaderProperty("_ALPHABLEND_ON", ShaderProperty.ShaderPropertyType.ToggleKeyword, "false"));
				data.materialProperty.properties.Add(new ShaderProperty("_ALPHAPREMULTIPLY_ON", ShaderProperty.ShaderPropertyType.ToggleKeyword, "false"));

				data.materialProperty.properties.Add(new ShaderProperty("_RenderQueue", ShaderProperty.ShaderPropertyType.RenderQueue, "2000"));
			}
			else
			{
				// Blended setup: source times alpha plus destination times one minus alpha, depth
				// writes off, and queue 3000 so it draws after opaque geometry.
				data.materialProperty.properties.Add(new ShaderProperty("_SrcBlend", ShaderProperty.ShaderPropertyType.Int, ((int)UnityEngine.Rendering.BlendMode.SrcAlpha).ToString()));
				data.materialProperty.properties.Add(new ShaderProperty("_DstBlend", ShaderProperty.ShaderPropertyType.Int, ((int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha).ToString()));
				data.materialProperty.properties.Add(new ShaderProperty("_ZWrite", ShaderProperty.ShaderPropertyType.Int, "0"));

				data.materialProperty.properties.Add(new ShaderProperty("_ALPHATEST_ON", ShaderProperty.ShaderPropertyType.ToggleKeyword, "false"));
				data.materialProperty.properties.Add(new ShaderProperty("_ALPHABLEND_ON", ShaderProperty.ShaderPropertyType.ToggleKeyword, "true"));
				data.materialProperty.properties.Add(new ShaderProperty("_ALPHAPREMULTIPLY_ON", ShaderProperty.ShaderPropertyType.ToggleKeyword, "false"));

				data.materialProperty.properties.Add(new ShaderProperty("_RenderQueue", ShaderProperty.ShaderPropertyType.RenderQueue, "3000"));
			}


			
			// The raw text is kept on the property itself; for Bool rows this is what the next
			// panel build reads.
			data.materialProperty.Value = data.value;
		}

		public void TransparentFloatProperty(FunctionsData data)
		{
			foreach (MaterialProperty property in data.materialData.Properties)
			{
				// The name is matched case-insensitively, and the first shader value of that
				// property must hold a colour string.
				if (property.Name.ToLower() == "transparent")
				{
					RGBColor color = new RGBColor();
					color.FromStringWithAlpha(property.properties[0].Value);
					// float.Parse throws on non-numeric text. For example, value "0.5" keeps the
					// colour's RGB and sets its alpha to 0.5.
					color.a = float.Parse(data.value);

					property.properties[0].Value = color.ToStringWithAlpha();
					// Only the first matching property is changed.
					break;
				}
			}
			
			// The text is stored even when no transparent property was found.
			data.materialProperty.Value = data.value;
		}

	}
}
