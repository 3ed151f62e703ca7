/*
 * Keeps one CameraObject per ProjectType in a static registry, and switches, resets and configures
 * those cameras. AddCamera registers a camera and resets it. SetCamera makes one camera active by
 * first deactivating all of them. The parameterless GetCamera treats the first registered camera
 * whose GameObject is active as the main one, and SetMono and SetStereo act on that camera.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalvoVo
{
    public static class CameraUtilities
    {
        /// <summary>
        /// Keyed by ProjectType, so there is at most one camera per type.
        /// </summary>
        public static Dictionary<ProjectType, CameraObject> cameras  = new Dictionary<ProjectType, CameraObject>();

        public static void AddCamera(ProjectType type, CameraObject camera)
        {
            // A second camera for a type that is already registered is destroyed, and the existing
            // camera is kept.
            if (cameras.ContainsKey(type))
            {
                Object.DestroyImmediate(camera);
                return;
            }

            cameras.Add(type, camera);
            camera.Reset();

        }

        /// <summary>
        /// Gets the current main active camera
        /// </summary>
        public static CameraObject GetCamera()
        {
            foreach (var pair in cameras)
            {
                // Dictionary enumeration order is not specified, so when several cameras are
                // active, which one is returned is not fixed.
                if (pair.Value.gameObject.activeSelf) // heuristic to obtain main camera
                    return pair.Value;
            }

            return null;
        }

        /// <summary>
        /// Gets camera of projecttype type
        /// </summary>
        public static CameraObject GetCamera(ProjectType type)
        {
            if (cameras.ContainsKey(type))
            {
                return cameras[type];
            }

            return null;
        }

        public static void SetCamera(ProjectType type)
        {
            // An unregistered type changes nothing and leaves the current activation as it is.
            if (cameras.ContainsKey(type))
            {
                //deactivate all other
                foreach (var pair in cameras)
                {
                    pair.Value.Deactivate();
                }

                //then activate chosen
                cameras[type].Activate();
            }
        }

        /// <summary>
        /// Deactivates All Cameras, use only to clear scene
        /// </summary>
        public static void ClearCamera()
        {
            foreach (var pair in cameras)
            {
                if (pair.Value.gameObject.activeSelf)
                    pair.Value.Deactivate();
            }
        }

        public static void ResetCameras()
        {
            foreach (var pair in cameras)
            {
                pair.Value.Reset();
            }
        }


        public static void SetMono()
        {
            // Requires an active registered camera. With none, GetCamera returns null and this
            // call throws a NullReferenceException.
            GetCamera().SetMono();
        }

        public static void SetStereo()
        {
            GetCamera().SetStereo();
        }

        //for skybox
        public static void SetCameraSkybox(CameraObject parent, CameraClearFlags clearFlags, Color bgColor)
        {
            // Cameras listed in renderingCameras come first; the transform hierarchy is searched
            // only when that array is null or empty.
            if (parent.renderingCameras != null && parent.renderingCameras.Length > 0)
            {
                for (int i = 0; i < parent.renderingCameras.Length; i++)
                {
                    parent.renderingCameras[i].clearFlags = clearFlags;
                    parent.renderingCameras[i].backgroundColor = bgColor;
                }
            }
            else
            { //fallback
                SetCameraSkyboxRecursive(parent.transform, clearFlags, bgColor);
            }
        }

        public static void SetCameraSkyboxRecursive(Transform parent, CameraClearFlags clearFlags, Color bgColor)
        {
            // Visits parent first and then each child depth-first, setting every Camera found on
            // the way.
            var camera = parent.GetComponent<Camera>();

            if (camera != null)
            {
                camera.clearFlags = clearFlags;
                camera.backgroundColor = bgColor;
            }

            foreach (Transform child in parent)
            {
                SetCameraSkyboxRecursive(child, clearFlags, bgColor);
            }
        }
    }
}
