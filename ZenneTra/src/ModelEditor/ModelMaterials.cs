/*
 * Serializable map from material key to its MaterialData; the editor saves it as JSON and reads it
 * back.
 */
using System;
using System.Collections.Generic;

namespace ModelEditor
{
	[Serializable]
	public class ModelMaterials
	{
		public Dictionary<string, MaterialData> materials = new Dictionary<string, MaterialData>();
	}
}
