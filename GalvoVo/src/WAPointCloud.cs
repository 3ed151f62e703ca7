/*
 * Groups a Vector3 position, a name, a 32-bit color and a size into one value type.
 */
using UnityEngine;

namespace GalvoVo
{

	public struct WAPointCloud
	{
		public Vector3 position;
		public string name;
		public Color32 color;
		public float size;
	}
}
