/*
 * Registers itself as the platform's post-process handler and switches bloom, sun shafts, ambient
 * occlusion and anti-aliasing on or off across every camera in handledCameras. Enabling an effect
 * also writes its parameters, while disabling only clears enabled and leaves the settings in
 * place. Cameras lacking a given effect component are skipped. Sun shafts also need a sun
 * transform, which a coroutine assigns once an object matching the given id exists.
 */
using UnityEngine;
using System.Collections;
using GalvoVo;
using UnityStandardAssets.CinematicEffects;
using UnityStandardAssets.ImageEffects;

public class PostProcessEffectsHandler : MonoBehaviour, IWAPostProcessEffectsHandler {
	public Camera[] handledCameras;
	void Awake() {
		// Assigning the static field in Awake means the instance that wakes last is the one
		// PlatformManager uses.
		PlatformManager.postProcessHandler = this;
	}
	public void EnableBloom(float intensity = 0.53f, float radius = 1.46f)
	{
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
	        var bloom = camera.GetComponent<Bloom>();
	        if (bloom != null) {
	            bloom.enabled = true;
	            bloom.settings.intensity = intensity;
	            bloom.settings.radius = radius;
	        }
		}
	}

	public void EnableSunShafts(string sunId, Color thresholdColor, Color shaftsColor, float distance = 0.25f, float blur = 2.5f, float intensity = 1.15f)
	{
		// A null or empty id skips the search and leaves each camera's sunTransform as it was. The
		// coroutine's first search runs at once, so a sun already in the scene is assigned before
		// the loop below; otherwise colours and sizes are set now and the transform arrives on a
		// later frame.
		if (!string.IsNullOrEmpty (sunId))
			StartCoroutine (WaitForFindSun (sunId));
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
	        var sunShafts = camera.GetComponent<SunShafts>();
	        if (sunShafts != null) {
	            sunShafts.enabled = true;
	            sunShafts.sunThreshold = thresholdColor;
	            sunShafts.sunColor = shaftsColor;
	            sunShafts.maxRadius = distance;
	            sunShafts.sunShaftBlurRadius = blur;
	            sunShafts.sunShaftIntensity = intensity;
	        }
		}
	}

	IEnumerator WaitForFindSun(string sunId) {
		var objectSearchResult = SceneUtilities.GetObjectsOfType (sunId);
		// Polls once per frame with no limit, logging each time, until the search returns a
		// non-empty result.
		while (objectSearchResult == null || objectSearchResult.Length == 0) {
			Debug.Log ("Waiting for sun");
			objectSearchResult = SceneUtilities.GetObjectsOfType (sunId);
			yield return 0;
		}

		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
	        var sunShafts = camera.GetComponent<SunShafts>();
	        if (sunShafts != null) {
	            // Only the first match is used, and the same transform goes to every camera's sun
	            // shafts.
	            sunShafts.sunTransform = objectSearchResult[0].transform;
	        }
		}
	}

	public void EnableAmbientOcclution(float radius = 0.3f, float intensity = 1.0f)
	{
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
	        var ambientOcclusion = camera.GetComponent<AmbientOcclusion>();
	        if (ambientOcclusion != null) {
	            ambientOcclusion.enabled = true;
	            ambientOcclusion.settings.radius = radius;
	            ambientOcclusion.settings.intensity = intensity;
	        }
		}
	}
	public void EnableAntiAliasing()
	{
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
	        var aa = camera.GetComponent<AntiAliasing>();
	        if (aa != null)
	            aa.enabled = true;
		}
	}

	public void DisableBloom(){
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
	        var bloom = camera.GetComponent<Bloom>();
	        if (bloom != null)
	            bloom.enabled = false;
		}
	}
	public void DisableSunShafts(){
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
			var sunShafts = camera.GetComponent<SunShafts>();
	        if (sunShafts != null)
	            sunShafts.enabled = false;
		}
	}
	public void DisableAmbientOcclution(){
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
			var ambientOcclusion = camera.GetComponent<AmbientOcclusion>();
	        if (ambientOcclusion != null)
	            ambientOcclusion.enabled = false;
		}
	}
	public void DisableAntiAliasing(){
		for (int i = 0; i < handledCameras.Length; i++) {
			var camera = handledCameras [i];
			var aa = camera.GetComponent<AntiAliasing>();
	        if (aa != null)
	            aa.enabled = false;
		}
	}
}
