// Stand-in for Unity's video player (UnityEngine.Video): it holds its settings and plays on the real
// clock with nothing decoded or shown. Prepare is done on the next frame (isPrepared, a texture);
// a local file that is not there cannot be prepared: errorReceived fires instead, as in Unity;
// a playing video ends after VideoPlayer.videoLength seconds, when loopPointReached fires and
// playback stops, as a video that does not loop does in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource { Url }

    public enum VideoAudioOutputMode { AudioSource }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        /// <summary>How long every video lasts here, in seconds: no file is read to learn its length.</summary>
        public static double videoLength = 1.0;

        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        public bool playOnAwake = true;
        public VideoSource source;
        public string url;
        public VideoAudioOutputMode audioOutputMode;

        [NonSerialized] private readonly Dictionary<ushort, bool> audioTracks = new Dictionary<ushort, bool>();
        [NonSerialized] private readonly Dictionary<ushort, AudioSource> audioTargets = new Dictionary<ushort, AudioSource>();
        [NonSerialized] private bool preparing;
        [NonSerialized] private bool prepared;
        [NonSerialized] private bool playing;
        [NonSerialized] private double playedTime;
        [NonSerialized] private Texture videoTexture;

        public bool isPrepared { get { return prepared; } }

        /// <summary>The texture the frames would go to; there once the video is prepared.</summary>
        public Texture texture { get { return videoTexture; } }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { audioTracks[trackIndex] = enabled; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { audioTargets[trackIndex] = source; }

        public void Prepare() { if (!prepared) preparing = true; }

        /// <summary>Plays at once if prepared, else once prepared (next frame).</summary>
        public void Play()
        {
            Prepare();
            playing = true;
        }

        public void Pause() { playing = false; }

        /// <summary>As in Unity: back to the start, and the prepared content is released.</summary>
        public void Stop()
        {
            playing = false;
            preparing = false;
            prepared = false;
            playedTime = 0;
            videoTexture = null;
        }

        private void OnEnable()
        {
            if (playOnAwake && !string.IsNullOrEmpty(url)) Play();
        }

        private void Update()
        {
            if (preparing)
            {
                preparing = false;
                Uri uri;
                bool remote = Uri.TryCreate(url, UriKind.Absolute, out uri) && !uri.IsFile;
                if (!remote && !System.IO.File.Exists(uri != null ? uri.LocalPath : url))
                {
                    errorReceived?.Invoke(this, "Cannot read file " + url);
                    return;
                }
                prepared = true;
                videoTexture = new Texture { name = "VideoTexture" };
                return;
            }
            if (!playing || !prepared) return;
            playedTime += Time.unscaledDeltaTime;
            if (playedTime < videoLength) return;
            playing = false;
            loopPointReached?.Invoke(this);
        }
    }
}
