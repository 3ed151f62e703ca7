/*
 * Declares enable and disable calls for bloom, sun shafts, ambient occlusion and anti-aliasing.
 * The default arguments apply whenever callers omit the tuning values.
 */
using UnityEngine;

namespace GalvoVo
{
	public interface IWAPostProcessEffectsHandler
	{
		void EnableBloom (float intensity = 0.53f, float radius = 1.46f);

		void EnableSunShafts (string sunId, Color thresholdColor, Color shaftsColor, float distance = 0.25f, float blur = 2.5f, float intensity = 1.15f);

		void EnableAmbientOcclution (float radius = 0.3f, float  intensity = 1f);

		void EnableAntiAliasing ();
		
		void DisableBloom ();

		void DisableSunShafts ();

		void DisableAmbientOcclution ();

		void DisableAntiAliasing ();
	}
}
