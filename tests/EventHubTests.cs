/*
 * Follows one listener through the event hub: it is registered on GAME_OVER, still hears triggers
 * after a scene load and a frame, and hears nothing once it is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EventHubTests : GameTest
{
    [Fact]
    public void ListenersGetPayloadsUntilTheyStopAndSurviveASceneLoad()
    {
        Hub();
        var received = new List<object[]>();
        UnityEngine.Events.UnityAction<object[]> listener = args => received.Add(args);
        EventManager.StartListening(GameEventTypes.GAME_OVER, listener);

        SceneManager.LoadScene(2);
        EngineLoop.Frame();
        EventManager.TriggerEvent(GameEventTypes.GAME_OVER, 3, "drowned");
        EventManager.TriggerEvent(GameEventTypes.GAME_OVER);
        // An event with no listeners must be triggerable without throwing; an exception here fails
        // the test.
        EventManager.TriggerEvent("nobodyListens", 1);
        EventManager.StopListening(GameEventTypes.GAME_OVER, listener);
        EventManager.TriggerEvent(GameEventTypes.GAME_OVER, 4);

        Assert.Equal(2, received.Count);
        Assert.Equal(new object[] { 3, "drowned" }, received[0]);
        // The trigger with no arguments reaches the listener as a null payload, not as an empty
        // array.
        Assert.Null(received[1]);
    }
}
