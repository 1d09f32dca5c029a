// Stand-in for the game engine's audio: AudioClip (a length), AudioSource, AudioListener and Microphone.
// An AudioSource holds the values set on it and "plays" in frame time: the frame loop advances what it
// plays (by the unscaled frame time, as sound is not slowed by Time.timeScale in the engine) and a clip
// ends after its length unless it loops. PlayOneShot and PlayClipAtPoint calls are recorded for tests.
// Sound output and recording are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float seconds;

        public float length
        {
            get { return seconds; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            return new AudioClip { name = name, seconds = lengthSamples / (float)frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Stand-in: a record of a one-shot sound (PlayOneShot or PlayClipAtPoint).</summary>
        public sealed class PlayedClip
        {
            public AudioClip clip;
            public float volume;
            public Vector3 position;
        }

        sealed class Voice
        {
            public float remaining;
        }

        static readonly List<AudioSource> sounding = new List<AudioSource>();

        /// <summary>Stand-in: every PlayClipAtPoint call since the last EngineLoop.Reset, in order.</summary>
        public static readonly List<PlayedClip> PlayedAtPoint = new List<PlayedClip>();

        /// <summary>Stand-in: every PlayOneShot call on this source, in order (volume is the scale given).</summary>
        public readonly List<PlayedClip> PlayedOneShots = new List<PlayedClip>();

        readonly List<Voice> oneShots = new List<Voice>();
        AudioClip playClip;
        float sourceVolume = 1f;
        bool hasVoice;
        bool paused;
        float position;

        public bool loop;

        static AudioSource()
        {
            EngineLoop.BeforeUpdate += Advance;
            EngineLoop.Resetting += () =>
            {
                sounding.Clear();
                PlayedAtPoint.Clear();
            };
        }

        /// <summary>Changing the clip stops what the source is playing from the old one.</summary>
        public AudioClip clip
        {
            get { return playClip; }
            set
            {
                if (value == playClip) return;
                playClip = value;
                hasVoice = false;
                position = 0f;
            }
        }

        public float volume
        {
            get { return sourceVolume; }
            set { sourceVolume = Mathf.Clamp01(value); }
        }

        /// <summary>True while the clip or a one-shot sounds; false when paused, stopped, ended, or when
        /// the source was disabled (which stops it, as in the engine).</summary>
        public bool isPlaying
        {
            get
            {
                StopIfDisabled();
                return !paused && (hasVoice || oneShots.Count > 0);
            }
        }

        /// <summary>Starts the clip from its start, or resumes it after Pause.</summary>
        public void Play()
        {
            if (!CanPlay()) return;
            bool resume = paused && hasVoice;
            paused = false;
            if (resume) return;
            if (playClip == null) return;
            position = 0f;
            hasVoice = true;
            Track();
        }

        public void Stop()
        {
            hasVoice = false;
            paused = false;
            position = 0f;
            oneShots.Clear();
        }

        public void Pause()
        {
            if (hasVoice || oneShots.Count > 0) paused = true;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay()) return;
            PlayedOneShots.Add(new PlayedClip { clip = clip, volume = volumeScale, position = transform.position });
            oneShots.Add(new Voice { remaining = clip.length });
            Track();
        }

        /// <summary>As in the engine: a temporary "One shot audio" object at the point plays the clip and
        /// is destroyed after the clip's length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            PlayedAtPoint.Add(new PlayedClip { clip = clip, volume = volume, position = position });
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        void Track()
        {
            if (!sounding.Contains(this)) sounding.Add(this);
        }

        void StopIfDisabled()
        {
            if ((hasVoice || oneShots.Count > 0) && !isActiveAndEnabled) Stop();
        }

        static void Advance()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (AudioSource s in sounding.ToList())
            {
                s.StopIfDisabled();
                if (!s.paused) s.Step(dt);
                if (!s.hasVoice && s.oneShots.Count == 0) sounding.Remove(s);
            }
        }

        void Step(float dt)
        {
            foreach (Voice v in oneShots.ToList())
            {
                v.remaining -= dt;
                if (v.remaining <= 1e-5f) oneShots.Remove(v);
            }
            if (!hasVoice) return;
            position += dt;
            float length = playClip == null ? 0f : playClip.length;
            if (position < length - 1e-5f) return;
            if (loop && length > 0f)
            {
                while (position >= length - 1e-5f) position -= length;
                if (position < 0f) position = 0f;
            }
            else
            {
                hasVoice = false;
                position = 0f;
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public static class Microphone
    {
        static string[] attached = new string[0];

        static Microphone()
        {
            EngineLoop.Resetting += () => attached = new string[0];
        }

        /// <summary>The attached recording devices: none unless a test or the example sets some.</summary>
        public static string[] devices
        {
            get { return (string[])attached.Clone(); }
        }

        /// <summary>Stand-in: sets the names of the attached recording devices.</summary>
        public static void SetDevices(params string[] names)
        {
            attached = (string[])names.Clone();
        }
    }
}
