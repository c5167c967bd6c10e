// Stand-in for UnityEngine.Video.VideoPlayer: shows nothing, but while playing its frame advances with
// simulated time, and at the clip's end it raises loopPointReached once and stops.
using System;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        // The clip's length in seconds and its frame rate; the host may set them with Host.Set.
        [SerializeField] private float length = 10f;
        [SerializeField] private float frameRate = 30f;

        [NonSerialized] private bool playing;
        [NonSerialized] private double elapsed;

        public bool isPlaying { get { return playing; } }

        public long frame
        {
            get { return (long)(elapsed * frameRate); }
            set { elapsed = frameRate > 0 ? Math.Max(0, Math.Min(value / (double)frameRate, length)) : 0; }
        }

        public void Play()
        {
            if (elapsed >= length) elapsed = 0;
            playing = true;
        }

        void Update()
        {
            if (!playing) return;
            elapsed += Time.deltaTime;
            if (elapsed < length - 1e-6) return;
            elapsed = length;
            playing = false;
            loopPointReached?.Invoke(this);
        }
    }
}
