/*
 * One named shader value stored as text, with a type that says how to read it: number, colour,
 * texture JSON, keyword toggle or render queue.
 */
using System;
using UnityEngine;

namespace ModelEditor
{
	[Serializable]
	public class ShaderProperty
	{
		public ShaderPropertyType Type;
		public string PropertyName;
		public string Value;

		public ShaderProperty(string name, ShaderPropertyType type, string value)
		{
			PropertyName = name;
			Type = type;
			Value = value;
		}

		public enum ShaderPropertyType
		{
			Texture, Float, Int, Color, ToggleKeyword, RenderQueue
		}
	}
}
