/*
 * Gives each player camera rig a common base. Awake runs the virtual Init, which finds the
 * rendering camera, builds a gaze cursor quad in front of it, remembers the rig's starting local
 * pose and registers the rig with CameraUtilities under cameraType. Activate and Deactivate show
 * or hide the rig and its cursor, and Reset returns the rig to the remembered pose. The cursor
 * appears only after a cursor image has been loaded from the project's local asset files.
 */
using System.IO;
using UnityEngine;

namespace GalvoVo
{
    // Base of the player cameras: registers itself with CameraUtilities by its cameraType, moves the rig and shows the gaze cursor.
    public class CameraObject : MonoBehaviour
    {
        public ProjectType cameraType;
        public string cursorAssetId = string.Empty;
        public Camera[] renderingCameras = new Camera[0];
        public Camera usedCamera;
        public GameObject cursor;
        public float cursorDistance = 2f;
        public float cursorSize = 0.05f;

        private Vector3 _startPosition;
        private Quaternion _startRotation;

        void Awake()
        {
            Init();
        }

        public virtual void Init()
        {
            // A camera assigned in the Inspector wins; otherwise the first child camera is used,
            // including inactive ones.
            if (usedCamera == null)
                usedCamera = GetComponentInChildren<Camera>(true);

            if (cursor == null)
            {
                cursor = GameObject.CreatePrimitive(PrimitiveType.Quad);
                cursor.name = "Cursor";
                // The quad's collider is removed so the gaze ray cast along the camera's forward
                // does not hit the cursor itself.
                DestroyImmediate(cursor.GetComponent<Collider>());
                // Parenting without keeping world position puts the cursor cursorDistance ahead of
                // the camera at cursorSize scale and makes it follow the view; with no camera
                // found it hangs off the rig.
                cursor.transform.SetParent(usedCamera != null ? usedCamera.transform : transform, false);
                cursor.transform.localPosition = new Vector3(0, 0, cursorDistance);
                cursor.transform.localScale = Vector3.one * cursorSize;
                // Each cursor gets its own material copy, so setting its texture leaves the shared
                // cursor material untouched.
                cursor.GetComponent<Renderer>().material = new Material(ResourcesUtilities.cursorMaterial);
                cursor.SetActive(false);
            }

            // Captured once here; Reset restores exactly this local pose.
            _startPosition = transform.localPosition;
            _startRotation = transform.localRotation;

            CameraUtilities.AddCamera(cameraType, this);
        }

        public virtual void Activate()
        {
            gameObject.SetActive(true);
            if (cursorAssetId != string.Empty)
                SetCursorTexture(cursorAssetId);
        }

        public virtual void Deactivate()
        {
            SetCursorTexture(string.Empty);
            SetCursorActivation(false);
            gameObject.SetActive(false);
        }

        public virtual void Reset()
        {
            transform.localPosition = _startPosition;
            transform.localRotation = _startRotation;
            cursorAssetId = string.Empty;
            SetCursorTexture(string.Empty);
            SetCursorActivation(false);
        }

        #region Transform

        public virtual Vector3 GetPosition()
        {
            return transform.localPosition;
        }

        public virtual void SetPosition(Vector3 position)
        {
            transform.localPosition = position;
        }

        public virtual Vector3 GetGlobalPosition()
        {
            // Unlike GetPosition this is the camera's world position, which can differ from the
            // rig's local position when the camera is a moved child; it needs usedCamera set.
            return usedCamera.transform.position;
        }

        public virtual Vector3 GetOrientation()
        {
            return transform.localEulerAngles;
        }

        public virtual void SetOrientation(Vector3 orientation)
        {
            transform.localEulerAngles = orientation;
        }

        public virtual Vector3 GetGlobalOrientation()
        {
            return usedCamera.transform.eulerAngles;
        }

        public virtual Vector3 GetDirection()
        {
            return usedCamera.transform.forward;
        }

        public virtual void LookAt(Vector3 position)
        {
            transform.LookAt(position);
        }

        #endregion

        #region Mono/Stereo

        public virtual void SetMono()
        {
            // Only usedCamera stays enabled; if it is not in renderingCameras, every listed camera
            // is turned off.
            for (int i = 0; i < renderingCameras.Length; i++)
                renderingCameras[i].enabled = renderingCameras[i] == usedCamera;
        }

        public virtual void SetStereo()
        {
            for (int i = 0; i < renderingCameras.Length; i++)
                renderingCameras[i].enabled = true;
        }

        #endregion

        #region Cursor

        public virtual void SetCursorActivation(bool state)
        {
            cursor.SetActive(state);
        }

        public virtual void SetCursorTexture(string assetId)
        {
            Material cursorMaterial = cursor.GetComponent<Renderer>().material;

            // An empty id clears the texture but leaves the cursor's visibility as it is.
            if (string.IsNullOrEmpty(assetId))
            {
                cursorMaterial.mainTexture = null;
                return;
            }

            ProjectItem item = PlatformManager.projectData[assetId];
            if (item == null || !File.Exists(item.storageLink))
            {
                Console.LogWarning("Cursor image " + assetId + " is not found in the project data", this);
                return;
            }

            // LoadImage resizes this empty texture to the image; on failure the previous texture
            // stays on the material.
            Texture2D texture = new Texture2D(0, 0);
            if (texture.LoadImage(File.ReadAllBytes(item.storageLink)))
            {
                cursorMaterial.mainTexture = texture;
                SetCursorActivation(true);
            }
            else
            {
                Console.LogError("Cursor image loading error from " + item.storageLink, this);
            }
        }

        #endregion
    }
}
