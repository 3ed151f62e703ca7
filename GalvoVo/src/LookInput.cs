using System.Collections.Generic;
using UnityEngine;

namespace GalvoVo
{
    // Gaze input: a ray along the main camera's forward, cast once per frame, keeping this frame's and the previous frame's targets.
    public static class LookInput
    {
        private static int _frame = -1;
        private static GameObject[] _lookTargets = new GameObject[0];
        private static GameObject[] _lastLookTargets = new GameObject[0];
        private static Vector3[] _hitPoints = new Vector3[0];

        /// <summary>
        /// Runs at most once per frame. Every getter calls it first, so all calls in one frame see
        /// the same arrays.
        /// </summary>
        private static void UpdateLook()
        {
            if (_frame == Time.frameCount)
                return;

            _frame = Time.frameCount;
            // The current array becomes the "last" one before the new cast. If no getter ran for
            // some frames, this holds the latest earlier result rather than strictly the previous
            // frame's.
            _lastLookTargets = _lookTargets;

            Camera camera = Camera.main;
            // With no main camera both arrays are emptied, so callers get no targets instead of
            // stale ones.
            if (camera == null)
            {
                _lookTargets = new GameObject[0];
                _hitPoints = new Vector3[0];
                return;
            }

            RaycastHit[] hits = Physics.RaycastAll(camera.transform.position, camera.transform.forward, Mathf.Infinity, Physics.DefaultRaycastLayers);
            // RaycastAll returns hits in no set order; sorting puts the nearest at index 0.
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            _lookTargets = new GameObject[hits.Length];
            // Both arrays share indices, which GetLookTargetHitPoint relies on.
            _hitPoints = new Vector3[hits.Length];
            for (int i = 0; i < hits.Length; i++)
            {
                _lookTargets[i] = hits[i].collider.gameObject;
                _hitPoints[i] = hits[i].point;
            }
        }

        /// <summary>
        /// Objects hit by the gaze ray this frame, nearest first.
        /// </summary>
        public static GameObject[] GetLookTargets()
        {
            UpdateLook();
            return _lookTargets;
        }

        /// <summary>
        /// Objects hit by the gaze ray the frame before.
        /// </summary>
        public static GameObject[] GetLastLookTargets()
        {
            UpdateLook();
            return _lastLookTargets;
        }

        /// <summary>
        /// The first scene object among the targets that takes raycasts, or null.
        /// </summary>
        public static BasicObject GetLookTargetBasicObject(GameObject[] targets)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                if (targets[i] == null)
                    continue;

                BasicObject obj = SceneUtilities.CheckForBasicObject(targets[i]);
                if (obj != null)
                    return obj;
            }
            return null;
        }

        /// <summary>
        /// Every scene object among the targets that takes raycasts, each once, in the targets' order.
        /// </summary>
        public static BasicObject[] GetLookTargetBasicObjects(GameObject[] targets)
        {
            List<BasicObject> objects = new List<BasicObject>();
            for (int i = 0; i < targets.Length; i++)
            {
                BasicObject obj = SceneUtilities.CheckForBasicObject(targets[i]);
                // Without the Contains check, a scene object hit on several colliders would appear
                // once per collider.
                if (obj != null && !objects.Contains(obj))
                    objects.Add(obj);
            }
            return objects.ToArray();
        }

        /// <summary>
        /// Where the gaze ray hits the current look target object, or Vector3.zero.
        /// </summary>
        public static Vector3 GetLookTargetHitPoint()
        {
            UpdateLook();
            for (int i = 0; i < _lookTargets.Length; i++)
            {
                if (_lookTargets[i] != null && SceneUtilities.CheckForBasicObject(_lookTargets[i]) != null)
                    return _hitPoints[i];
            }
            // Also returned when there is no camera, so a real hit exactly at the origin cannot be
            // told apart.
            return Vector3.zero;
        }
    }
}
