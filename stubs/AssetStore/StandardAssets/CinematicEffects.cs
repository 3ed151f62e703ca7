// Stand-in for Unity's UnityStandardAssets.CinematicEffects (Bloom, AmbientOcclusion, AntiAliasing) (headless: plain component state, nothing rendered). Defaults are the project's own (Widget3DCamera, PostProcessEffectsHandler).
using System;
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class Bloom : MonoBehaviour
    {
        /// <summary>
        /// The library's Bloom.Settings also holds threshold, softKnee and other fields.
        /// </summary>
        [Serializable]
        public struct Settings { public float intensity, radius; }

        public Settings settings = new Settings { intensity = 0.53f, radius = 1.46f };
    }

    public class AmbientOcclusion : MonoBehaviour
    {
        [Serializable]
        public struct Settings { public float intensity, radius; }

        public Settings settings = new Settings { intensity = 1f, radius = 0.3f };
    }

    public class AntiAliasing : MonoBehaviour { }
}
