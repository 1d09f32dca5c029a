// Stand-in for the game engine's video playback: VideoClip (a length) and VideoPlayer. A playing
// VideoPlayer advances by the frame time in the frame loop; at the clip's end it raises loopPointReached
// and then loops (isLooping) or stops. Disabling the player stops it. Decoding and drawing are not rebuilt.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        readonly double seconds;

        /// <summary>Stand-in: a clip that plays for that many seconds (the engine imports clips as assets).</summary>
        public VideoClip(double length)
        {
            seconds = length;
        }

        public double length
        {
            get { return seconds; }
        }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        static readonly List<VideoPlayer> playing = new List<VideoPlayer>();

        VideoClip playClip;
        bool isRunning;
        double position;

        public bool isLooping;

        public event EventHandler loopPointReached;

        static VideoPlayer()
        {
            EngineLoop.BeforeUpdate += Advance;
            EngineLoop.Resetting += () => playing.Clear();
        }

        /// <summary>Changing the clip stops the player.</summary>
        public VideoClip clip
        {
            get { return playClip; }
            set
            {
                if (value == playClip) return;
                playClip = value;
                isRunning = false;
                position = 0;
            }
        }

        public bool isPlaying
        {
            get
            {
                StopIfDisabled();
                return isRunning;
            }
        }

        /// <summary>Seconds played of the clip.</summary>
        public double time
        {
            get { return position; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled video player");
                return;
            }
            if (playClip == null || isRunning) return;
            isRunning = true;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Stop()
        {
            isRunning = false;
            position = 0;
        }

        void StopIfDisabled()
        {
            if (isRunning && !isActiveAndEnabled) Stop();
        }

        static void Advance()
        {
            foreach (VideoPlayer p in playing.ToList())
            {
                p.StopIfDisabled();
                if (p.isRunning) p.Step(Time.deltaTime);
                if (!p.isRunning) playing.Remove(p);
            }
        }

        void Step(float dt)
        {
            position += dt;
            double length = playClip == null ? 0 : playClip.length;
            if (position < length - 1e-5) return;
            if (isLooping && length > 0)
            {
                while (position >= length - 1e-5) position -= length;
                if (position < 0) position = 0;
            }
            else
            {
                Stop();
            }
            if (loopPointReached == null) return;
            try
            {
                loopPointReached(this);
            }
            catch (System.Exception e)
            {
                EngineLoop.Report(e);
            }
        }
    }
}
