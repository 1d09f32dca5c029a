using UnityEngine.Events;

namespace Assets.scripts.EventManager
{
    /// <summary>
    /// One named event of the EventManager hub. Listeners get the trigger's object array, which is
    /// null when the event is triggered without arguments.
    /// </summary>
    [System.Serializable]
    public class GameEvent : UnityEvent<object[]>
    {
    }
}
