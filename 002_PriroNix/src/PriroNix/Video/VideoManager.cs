/*
 * PlayVideo is a coroutine that adds a VideoPlayer and an AudioSource to the parent on first use
 * and reuses them afterwards. It prepares the URL, waits until preparation finishes, then starts
 * the video and its sound and shows the frames on the RawImage. Reaching the end or an error calls
 * the stored callback. Resume, Pause and Stop act on the existing player, so PlayVideo must have
 * run first.
 */
using UnityEngine;
using UnityEngine.Video;
using System.Collections;
using UnityEngine.UI;
using PriroNix.Config;

namespace PriroNix.Video
{
	public class VideoManager
	{
		VideoPlayer videoPlayer;
		AudioSource audioSource;

		OnVideoFinished onVideoFinished;
		string videoError;
		
	    public VideoManager()
	    {
	        
	    }

	    public void Init()
	    {
	    }

	    public IEnumerator PlayVideo(GameObject parent, string url, RawImage image, OnVideoFinished inOnVideoFinished)
	    {
			onVideoFinished = inOnVideoFinished;
			videoError = null;

			if (videoPlayer == null) {
				videoPlayer = parent.AddComponent<VideoPlayer> ();
				// Subscribed only when the player is created, so the error handler is attached
				// once.
				videoPlayer.errorReceived += OnVideoError;
			}
			if (audioSource == null) {
				audioSource = parent.AddComponent<AudioSource> ();
			}

			videoPlayer.playOnAwake = false;
	        audioSource.playOnAwake = false;
			
			videoPlayer.source = VideoSource.Url;
			videoPlayer.url = url;
			
			// Routes audio track 0 to the added AudioSource, which is started together with the
			// video.
			videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
			videoPlayer.EnableAudioTrack(0, true); 
			videoPlayer.SetTargetAudioSource(0, audioSource);
			
			videoPlayer.Prepare();
			// Removing the handler before adding it keeps a single handler when PlayVideo runs
			// again on the same player.
			videoPlayer.loopPointReached -= OnVideoReachEnd;
			videoPlayer.loopPointReached += OnVideoReachEnd;
			
			while (!videoPlayer.isPrepared)
			{
				// An unreachable url or a format that cannot be prepared ends the wait.
				if (videoError != null) yield break;
			    yield return null;
			}
			
			// Without a target image the video still plays, with its frames shown nowhere.
			if (image != null) {
				image.texture = videoPlayer.texture;
			}

			videoPlayer.Play();
			audioSource.Play();
	    }

		public void ResumeVideo()
		{
			videoPlayer.Play();
		}

		public void PauseVideo()
		{
			videoPlayer.Pause();
		}

		public void StopVideo()
		{
			videoPlayer.Stop();
		}

		void OnVideoReachEnd(VideoPlayer videoPlayer)
		{
			onVideoFinished();
			// Unsubscribing after the callback means a later loop point does not fire again until
			// the next PlayVideo.
			videoPlayer.loopPointReached -= OnVideoReachEnd;
		}

		void OnVideoError(VideoPlayer videoPlayer, string message)
		{
			videoError = message;
			Debug.LogError("Video error: " + message);
			// Errors take the same path as reaching the end, so the finish callback also runs on
			// failure.
			OnVideoReachEnd(videoPlayer);
		}
	}
}
