// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.SunShafts (headless: plain component state, nothing rendered). Defaults are the project's own (PostProcessEffectsHandler.EnableSunShafts).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class SunShafts : MonoBehaviour
    {
        public Transform sunTransform;
        public Color sunThreshold, sunColor = Color.white;
        public float maxRadius = 0.25f, sunShaftBlurRadius = 2.5f, sunShaftIntensity = 1.15f;
    }
}
