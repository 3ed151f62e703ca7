using UnityEngine;
using UnityEngine.UI;
using GalvoVo.Conditions;
using UnityEngine.EventSystems;

namespace GalvoVo{
    public class Text2DObject : BasicObject,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler {

        private bool _isMouseDown = false;

        void Awake(){
            // this object is an active object and is not dependent on asynchronous calls
            isDoneLoading = true;
        }
		
		// 2D and 3D text objects have the same actions because they're both shared...
		
        /// <summary>
        /// Set the text on the current text object.
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
			GetComponent<Text>().text = text;
        }
		
        /// <summary>
        /// Gets the text on the current text object.
        /// </summary>
        public string GetText()
        {
			return GetComponent<Text>().text;
        }
		
		 /// <summary>
        /// Adds to the text in a newline on the current text object.
        /// </summary>
        /// <param name="text"></param>
        public void AddLine(string text)
        {
			// An empty text takes the new line as is, so it never starts with a newline.
			if (GetComponent<Text>().text != string.Empty)
			{
				GetComponent<Text>().text+= ("\n" + text);
			}
			else
			{
				SetText(text);
			}
        }
		
		public override void OnStart(){
			base.OnStart();

            if (ignoreRaycast)
            {
                // Raycasts then pass through this text to whatever lies behind it.
                gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            }
			
			SetVisibilty(isVisible.ToString());
		}
		
        public void SetTextColor(Color c)
        {
            GetComponent<Text>().color = c;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            LogicUtilities.RunConditionsOfType<OnTouchStarted>(this);
            _isMouseDown = true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            // OnTouch conditions run on every update while the pointer is held, not once per
            // press.
            if (_isMouseDown)
            {
                LogicUtilities.RunConditionsOfType<OnTouch>(this);
                //OnTouch
            }


        }

        public void OnPointerUp(PointerEventData eventData)
        {
            RaycastResult r = eventData.pointerCurrentRaycast;
            if (r.gameObject != null)
            {
                // OnTouchEnded runs only when the pointer is released over this same object; a
                // release elsewhere leaves the flag set until the pointer exits.
                if (eventData.pointerCurrentRaycast.gameObject.Equals(gameObject))
                {
                    LogicUtilities.RunConditionsOfType<OnTouchEnded>(this);
                    _isMouseDown = false;
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the object stops the repeated OnTouch calls without running OnTouchEnded.
            _isMouseDown = false;
        }

        //flat textures can't change active state, should be false
        public override void Activate(bool state)
        {

        }
    }
}
