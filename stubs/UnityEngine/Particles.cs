// Stand-in for the game engine's particle effects: ParticleSystem holds whether it plays and whether its
// emission is on (no particles are made), and WindZone holds its wind strength.
namespace UnityEngine
{
    /// <summary>A new system is playing, as with the engine's default "Play On Awake"; Play and Stop
    /// reach the systems in its children too.</summary>
    public class ParticleSystem : Component
    {
        bool playing = true;
        bool emitting = true;

        /// <summary>A view onto the system's emission: a copy still changes the system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emitting; }
                set { system.emitting = value; }
            }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        /// <summary>Plays this system and the ones in its children, as the engine does by default.</summary>
        public void Play()
        {
            SetPlaying(true);
        }

        /// <summary>Stops this system and the ones in its children, as the engine does by default.</summary>
        public void Stop()
        {
            SetPlaying(false);
        }

        void SetPlaying(bool value)
        {
            playing = value;
            foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) child.playing = value;
        }
    }

    public class WindZone : Component
    {
        public float windMain = 1f;
    }
}
