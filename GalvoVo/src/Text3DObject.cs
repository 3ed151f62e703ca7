using UnityEngine;
using System.Collections;

namespace GalvoVo{
    public class Text3DObject : BasicObject {

        void Awake()
        {
            // this object is an active object and is not dependent on asynchronous calls
            isDoneLoading = true;
        }

        public override void OnStart()
        {
            base.OnStart();
       
			StartCoroutine(CalculateFirstBounds());
        }
		
        /// <summary>
        /// Set the text on the current text object.
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
			// On an inactive object the call does nothing and the text is not kept, as Unity
			// cannot start a coroutine there.
			if(gameObject.activeSelf){
				if(PlatformManager.I3DTextHandler != null)
	            	PlatformManager.I3DTextHandler.SetText(this,text);
	            
	            // The mesh is refreshed one frame after the text changes.
	            StartCoroutine(RecalcualteBounds());
			}
        }
		
        /// <summary>
        /// Gets the text on the current text object.
        /// </summary>
        public string GetText()
        {
			if(PlatformManager.I3DTextHandler != null)
				return PlatformManager.I3DTextHandler.GetText(this);
            // With no handler the text reads as empty, so AddLine replaces instead of appending.
            return string.Empty;
        }
		
		 /// <summary>
        /// Adds to the text in a newline on the current text object.
        /// </summary>
        /// <param name="text"></param>
        public void AddLine(string text)
        {
			string tempText = GetText();
			if (tempText != string.Empty)
			{
				tempText+= ("\n" + text);
			}
			else
			{
				tempText = text;
			}
			SetText(tempText);
        }
		
		/// <summary>
	    /// Sets the text color.
	    /// </summary>
	    /// <param name="c">Color of the text</param>
		public void SetTextColor(Color c){
			 if(PlatformManager.I3DTextHandler != null)
			 	PlatformManager.I3DTextHandler.SetTextColor(this,c);
		}
		
		/// <summary>
	    /// Sets the font size of the text.
	    /// </summary>
	    /// <param name="size">Dwindling or increasing number to alter the font size (Default 24)</param>
		public void SetFontSize(float size){
			if(gameObject.activeSelf){
				if(PlatformManager.I3DTextHandler != null)
			 		PlatformManager.I3DTextHandler.SetFontSize(this,size);
			 		
			 	StartCoroutine(RecalcualteBounds());
			}
		}
		
		IEnumerator RecalcualteBounds(){
			yield return 0;
			if(PlatformManager.I3DTextHandler != null)
				PlatformManager.I3DTextHandler.ForceMeshUpdate(this);
		}
		
		IEnumerator CalculateFirstBounds(){
			// Polls each frame until a MeshFilter exists and its mesh has nonzero width. Text that
			// stays zero width keeps this coroutine waiting.
			while(GetComponent<MeshFilter>() == null){
				yield return 0;
			}
			MeshFilter mFilter = GetComponent<MeshFilter>();
			
			while(mFilter.mesh.bounds.size.x == 0){
				yield return 0;
			}
			StartCoroutine(RecalcualteBounds());
		}
    }
}
