/*
 * Defines the operations a 3D text backend provides for Text3DObject instances: reading and
 * setting text, color and font size, refreshing the mesh, and registering objects.
 */
using UnityEngine;

namespace GalvoVo
{
    public interface IWA3DTextHandler
    {
		string GetText (Text3DObject obj);
		void SetText (Text3DObject obj, string text);
		void ForceMeshUpdate (Text3DObject obj);
		void SetTextColor (Text3DObject obj, Color c);
		void SetFontSize (Text3DObject obj, float size);
		void AddTextObject (Text3DObject obj);
	}
}
