using UnityEngine;
using System.Collections.Generic;//used for dictionaryparameters
using GalvoVo.Conditions;
using GalvoVo.Actions;



namespace GalvoVo{
    /// <summary>
    /// Base of scene objects. It joins the SceneUtilities lists on Start and leaves them on
    /// destroy. It keeps last frame's local transform for the IsMoving, IsScaling and IsRotating
    /// checks.
    /// </summary>
    public class BasicObject : MonoBehaviour {

        // when we set visiblity to false, the object disappears but is still in memory i.e. its ready to be turned on again
        public bool isVisible = true;
        /// <summary>
        /// Conditions compare this ID with their selected object, as CollisionEnded does with the
        /// Object socket.
        /// </summary>
        public string objectId = "-1";
        public int objectInstanceId = 0;
		
		//raw dictionary is added to the parameters
        public Dictionary<string, object> parameters;

        //evaluates whether or not this object is moving or not
        public Vector3 lastPosition = Vector3.zero;
        public Vector3 lastScale = Vector3.zero;
        public Quaternion lastRotation = Quaternion.identity;

        public bool isStartedLoading = false;
        public bool isDoneLoading = false;
		
		public bool isPrototype = false;
        public bool ignoreRaycast = false;

        //assetID is used in place of texture as the parameter and
        //in return, the asset ID is used to find the texture according to the assetID
        public string assetID = string.Empty;        

        /// <summary>
        /// Nothing runs when no action has the given ID.
        /// </summary>
        public void RunDoNextOnSource(string actionID)
		{
			if (LogicUtilities.FindAction(actionID) != null)
			{
				LogicUtilities.FindAction(actionID).DoNext(LogicUtilities.FindAction(actionID).mainEvent);
			}
		}
		
		public virtual Object GetAsset(){
			return null;
		}

        public virtual void SetVisibilty(string state)
        {
            isVisible = GalvoVo.Expressions.StringToBool(state);

            if (isVisible)
                gameObject.SetActive(true);
            else
                gameObject.SetActive(false);

        }

        void Start()
        {
            // Prototypes are parked at the origin of the prototype container. Their last-transform
            // values are taken only here, since LateUpdate skips prototypes.
            if (isPrototype)
            {
                transform.SetParent(PlatformManager.instance.prototypeContainer.transform);
                transform.localPosition = Vector3.zero;

                lastPosition = transform.localPosition;
                lastScale = transform.localScale;
                lastRotation = transform.localRotation;
            }

            if (!SceneUtilities.ObjectExists(this)) //  cool to check, but a necessity before adding.
                SceneUtilities.AddObject(this);
            // Runs after registration, so overrides can rely on the object being in the scene
            // lists.
            OnStart();
        }

        public virtual void OnStart()
        {
            // called on Start
        }

        void OnDestroy()
        {
            // Prototypes stay in condition references, but every object is removed from the scene
            // lists.
            if (!isPrototype)
            {
                // remove from all objectReferences
                for (int i = 0; i < PlatformManager.instance.conditions.Count; i++)
                {
                    LogicUtilities.RemoveReferencedObject(PlatformManager.instance.conditions[i], gameObject);
                }
            }
            Console.Log("attempting to remove object from scene lists", this, LogLevel.Scene);
            SceneUtilities.RemoveObject(this);
        }

        // turns the game object on or off
        public virtual void Activate(bool state)
        {
            // Visibility is applied first. Only a visible object that has finished loading then
            // takes the requested state, so a hidden or loading one stays inactive.
            SetVisibilty(isVisible.ToString());
            if (isVisible && isDoneLoading)
                gameObject.SetActive(state);
        }

        public virtual void OnUpdate()
        {

        }

        void Update()
        {
            OnUpdate();
        }
		
		public virtual void OnLateUpdate()
        {
            
        }
		
		void LateUpdate(){
			
			//i believe this is the right place to put this code, after all its calculations/update
			if (!isPrototype)
			{
				lastPosition = transform.localPosition;
				lastScale = transform.localScale;
				lastRotation = transform.localRotation;
			}
            OnLateUpdate();
		}

        /// <summary>
        /// True when the local position differs from the end of last frame. Also true while the
        /// first iTween here is a running move tween, even if the position has not changed.
        /// </summary>
        public bool IsMoving()
        {
            if (lastPosition != transform.localPosition)
                return true;
            else if (GetComponent<iTween>() != null)
            {
                if (GetComponent<iTween>().type == "move" && GetComponent<iTween>().isRunning)
                    return true;
            }
            return false;
        }

        public bool IsScaling()
        {
            if (lastScale != transform.localScale)
                return true;
            else
                return false;
        }

        public bool IsRotating()
        {
            if (lastRotation != transform.localRotation)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Sets the layer on the whole hierarchy below trans, depth first.
        /// </summary>
        protected void SetLayersRecursively(Transform trans, string layerName)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(layerName);

            foreach (Transform child in trans)
            {
                SetLayersRecursively(child, layerName);
            }
        }

    }

}
