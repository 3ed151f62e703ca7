/*
 * Declares video backend calls for initializing, playing, pausing, stopping and registering video
 * objects, and for attaching renderers.
 */
using UnityEngine;

namespace GalvoVo
{
	public interface IWAVideoHandler
	{
		void VideoInit(VideoObject obj);

		void PlayVideo(VideoObject obj);

		void PauseVideo(VideoObject obj);

		void StopVideo (VideoObject obj);

		void AddVideoObject (VideoObject obj);

        void AddVideoRenderer(VideoObject obj, GameObject renderer);
	}
}
