using System;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the first scene. It creates the objects the main menu scene
/// holds, runs frames and prints the log, then exits.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        EngineLoop.EchoLog = true;
        Console.WriteLine("== main menu scene: managers object ==");
        GameObject managers = new GameObject("Managers");
        EventManager hub = managers.AddComponent<EventManager>();
        hub.showDebugEvents = true;
        EventManager.StartListening(GameEventTypes.GAME_OVER, a => Debug.Log("managers heard " + GameEventTypes.GAME_OVER));
        EngineLoop.Frames(60);
        EventManager.TriggerEvent(GameEventTypes.GAME_OVER, 0);
        Console.WriteLine("== ran " + Time.frameCount + " frames, " + Time.time.ToString("F2") + " s; exceptions: " + EngineLoop.Exceptions.Count + " ==");
    }
}
