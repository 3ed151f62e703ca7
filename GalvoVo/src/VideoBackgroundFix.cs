/*
 * Holds only a ParticleSystem reference, assignable in the Unity inspector, and defines no
 * behaviour.
 */
using UnityEngine;

namespace GalvoVo
{
	public class VideoBackgroundFix : MonoBehaviour
	{
		public ParticleSystem parts;
	}
}
