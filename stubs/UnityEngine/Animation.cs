// Stand-in for the game engine's animation: Animator holds its parameters (bools, integers, floats and
// triggers, by name or by hash) and records the triggers set; there is no state machine, so no clip
// plays, no transition consumes a trigger and no StateMachineBehaviour is called by the engine side.
// StateMachineBehaviour is the base the project's state scripts derive from.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Passed to state machine behaviours; it holds nothing in this stand-in.</summary>
    public struct AnimatorStateInfo
    {
    }

    public class Animator : Behaviour
    {
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        Dictionary<int, int> ints = new Dictionary<int, int>();
        Dictionary<int, float> floats = new Dictionary<int, float>();
        List<string> triggers = new List<string>();

        /// <summary>Stand-in: the name of every trigger set, in order (for tests to read).</summary>
        public IList<string> TriggerHistory
        {
            get { return triggers.AsReadOnly(); }
        }

        /// <summary>The CRC-32 of the name's UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        /// <summary>Also reads a trigger: true while it is set.</summary>
        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(StringToHash(name), out value) && value;
        }

        public void SetInteger(string name, int value)
        {
            ints[StringToHash(name)] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return ints.TryGetValue(StringToHash(name), out value) ? value : 0;
        }

        /// <summary>Moves the parameter towards value: over a frame of deltaTime it closes the share
        /// 1 - e^(-deltaTime / dampTime) of the gap (at once when dampTime is 0).</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            float current = GetFloat(id);
            float share = dampTime <= 0f ? 1f : 1f - (float)Math.Exp(-deltaTime / dampTime);
            floats[id] = current + (value - current) * share;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return floats.TryGetValue(id, out value) ? value : 0f;
        }

        /// <summary>Sets the trigger; it stays set until ResetTrigger (no transition consumes it).</summary>
        public void SetTrigger(string name)
        {
            bools[StringToHash(name)] = true;
            triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            bools[StringToHash(name)] = false;
        }

        /// <summary>A copy starts with the parameters' values and an empty trigger record.</summary>
        internal override void OnCloned()
        {
            bools = new Dictionary<int, bool>(bools);
            ints = new Dictionary<int, int>(ints);
            floats = new Dictionary<int, float>(floats);
            triggers = new List<string>();
        }
    }

    /// <summary>The engine calls these while the state they sit on is active; here a test calls them.</summary>
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
