/*
 * Exercises the crank (HandleController with its Handle) and close-up inspection
 * (SimpleInspectUtillity) end to end. Each test builds the objects by hand, puts a player in a
 * room facing them, then acts only through simulated keys, mouse positions, stick axes and engine
 * messages sent by name, advancing EngineLoop frame by frame. Results are read from event lists
 * taken with Heard before acting, indexed in the order the events arrived, and from the camera's
 * position, the handle's z rotation, the cursor texture and the use collider.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The crank handles (Handle, HandleController, RotationManager, MouseTexture) and inspecting an
/// object up close (SimpleInspectUtillity).</summary>
public class CrankTests : GameSceneTest
{
    /// <summary>A crank as a scene holds it: the usable body, its camera view, and the turning handle behind it.</summary>
    static HandleController Crank()
    {
        // The crank body at (0, 1.5, 2) carries the collider, PhotonView and controller. Its view
        // point sits one unit nearer, at z 1. The handle child sits 0.6 units further along local
        // z and has its own collider, the target of the mouse messages.
        GameObject crank = new GameObject("Crank");
        crank.transform.position = new Vector3(0f, 1.5f, 2f);
        crank.AddComponent<BoxCollider>();
        crank.AddComponent<PhotonView>();
        HandleController controller = crank.AddComponent<HandleController>();
        controller.cameraLockPosition = new GameObject("CrankView");
        controller.cameraLockPosition.transform.position = new Vector3(0f, 1.5f, 1f);
        GameObject handle = new GameObject("Handle");
        handle.transform.SetParent(crank.transform, false);
        handle.transform.localPosition = new Vector3(0f, 0f, 0.6f);
        handle.AddComponent<BoxCollider>();
        controller.Handle = handle.AddComponent<Handle>();
        return controller;
    }

    /// <summary>
    /// Shared setup: managers, a room and a player rig whose camera is renamed "Main Camera". One
    /// frame runs before player controls are switched on, and then the view is turned toward the
    /// crank.
    /// </summary>
    static GameObject PlayerAtTheCrank(HandleController crank)
    {
        Managers();
        InRoom(true);
        GameObject player = PlayerRig(false);
        player.GetComponentInChildren<Camera>().gameObject.name = "Main Camera";
        EngineLoop.Frame();
        EventManager.TriggerEvent(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS, true);
        LookAt(player, crank.transform.position);
        return player;
    }

    /// <summary>Moves the mouse (or the right stick) one frame per 30 degrees, from one direction to another
    /// (0 is up, 90 right); a negative y scale is the stick's inverted vertical axis.</summary>
    static void Turn(string axisX, string axisY, float scale, float scaleY, int from, int to)
    {
        // Steps toward to in 30-degree steps, downward when to lies below from.
        int step = to < from ? -30 : 30;
        // Both ends are included, because degrees stops at to + step: 0 to 330 sets 12 directions
        // over 12 frames, 360 to 390 two, 360 to -60 fifteen, and -90 to -90 one. from and to must
        // differ by a multiple of 30, as every call here does, or degrees never equals to + step.
        for (int degrees = from; degrees != to + step; degrees += step)
        {
            // Each direction is a point on a circle, sin for x and cos for y. So 0 degrees sends
            // (0, scaleY), straight up, and 90 sends (scale, 0). With the stick's scaleY of -0.5,
            // up is sent as -0.5.
            EngineLoop.SetAxis(axisX, scale * Mathf.Sin(degrees * Mathf.Deg2Rad));
            EngineLoop.SetAxis(axisY, scaleY * Mathf.Cos(degrees * Mathf.Deg2Rad));
            EngineLoop.Frame();
        }
    }

    /// <summary>
    /// Pressing E enters the crank: the camera jumps to the view point and the first
    /// IS_PLAYER_MINIGAME event carries true.
    /// </summary>
    [Fact]
    public void UsingACrankLocksTheViewAndOneTurnWithTheMouseHeldOnTheHandleCompletesIt()
    {
        HandleController crank = Crank();
        MouseTexture cursor = new GameObject("Cursor").AddComponent<MouseTexture>();
        cursor.handTexture = new Texture2D(32, 32);
        GameObject player = PlayerAtTheCrank(crank);
        List<object[]> minigame = Heard(OptionEventTypes.IS_PLAYER_MINIGAME);
        List<object[]> done = Heard(HandleEventTypes.HANDLE_COMPLETE_ROTATIONS);

        Press(KeyCode.E);
        Camera camera = player.GetComponentInChildren<Camera>();
        Assert.Equal(crank.cameraLockPosition.transform.position, camera.transform.position);
        Assert.Equal(true, minigame[0][0]);

        Handle handle = crank.Handle;
        // Engine messages are sent by name, as the mouse would send them. OnMouseEnter swaps the
        // cursor to the hand texture, and OnMouseExit at the end sets it back to null.
        EngineLoop.Call(handle, "OnMouseEnter", new object[0]);
        Assert.Same(cursor.handTexture, Cursor.CurrentTexture);
        EngineLoop.Call(handle, "OnMouseDown", new object[0]);
        // The mouse is put 100 pixels straight above the handle's screen point. One frame later
        // the handle stands at 180 degrees about z, checked to one decimal place.
        Vector3 onScreen = camera.WorldToScreenPoint(handle.transform.position);
        EngineLoop.SetMousePosition(onScreen + new Vector3(0f, 100f, 0f));
        EngineLoop.Frame();
        Assert.Equal(180f, handle.transform.rotation.eulerAngles.z, 1);

        // Twelve directions, 0 to 330, are one step short of a full circle, so
        // HANDLE_COMPLETE_ROTATIONS has not been raised yet.
        Turn("Mouse X", "Mouse Y", 2f, 2f, 0, 330);
        Assert.Empty(done);
        // Reaching 360 and 390 closes the turn. The event is raised once, with the crank's view
        // id. The second IS_PLAYER_MINIGAME event reports false, and the crank's collider is on
        // again.
        Turn("Mouse X", "Mouse Y", 2f, 2f, 360, 390);
        Assert.Single(done);
        Assert.Equal(crank.photonView.viewID, done[0][0]);
        Assert.Equal(false, minigame[1][0]);
        Assert.True(crank.GetComponent<BoxCollider>().enabled);
        EngineLoop.Call(handle, "OnMouseUp", new object[0]);
        EngineLoop.Call(handle, "OnMouseExit", new object[0]);
        Assert.Null(Cursor.CurrentTexture);
    }

    /// <summary>
    /// On a gamepad, JoystickButton2 enters the crank and hides the cursor. The right stick (axes 4
    /// and 5, vertical inverted) turns the handle.
    /// </summary>
    [Fact]
    public void WithAGamepadLettingGoOfTheStickStartsTheTurnOverAndTurningBackCountsALeftTurn()
    {
        HandleController crank = Crank();
        PlayerAtTheCrank(crank);
        List<object[]> started = Heard(HandleEventTypes.HANDLE_START_ROTATING);
        List<object[]> stopped = Heard(HandleEventTypes.HANDLE_STOP_ROTATING);
        List<object[]> turns = Heard(HandleEventTypes.SINGLE_ROTATION_COMPLETE);
        List<object[]> done = Heard(HandleEventTypes.HANDLE_COMPLETE_ROTATIONS);
        Press(KeyCode.JoystickButton2);
        EngineLoop.Frame();
        Assert.False(Cursor.visible);

        Turn("Joystick Axis 4", "Joystick Axis 5", 0.5f, -0.5f, 0, 300);
        EngineLoop.Frame();
        Assert.Equal(crank.photonView.viewID, Assert.Single(started)[0]);
        // The handle points half a turn from the stick: the last direction, 300, gives 300 + 180 -
        // 360 = 120 degrees about z.
        Assert.Equal(300f + 180f - 360f, crank.Handle.transform.rotation.eulerAngles.z, 1);
        // Centring the stick for two frames raises HANDLE_STOP_ROTATING once, with the crank's
        // view id.
        EngineLoop.SetAxis("Joystick Axis 4", 0f);
        EngineLoop.SetAxis("Joystick Axis 5", 0f);
        EngineLoop.Frames(2);
        Assert.Equal(crank.photonView.viewID, Assert.Single(stopped)[0]);

        // After the stop, counting starts afresh. Going up from 300 to 390 and then back down to
        // -60 completes nothing. Only the step to -90 raises HANDLE_COMPLETE_ROTATIONS, along with
        // a single SINGLE_ROTATION_COMPLETE whose second argument is LEFT.
        Turn("Joystick Axis 4", "Joystick Axis 5", 0.5f, -0.5f, 300, 390);
        Turn("Joystick Axis 4", "Joystick Axis 5", 0.5f, -0.5f, 360, -60);
        Assert.Empty(done);
        Turn("Joystick Axis 4", "Joystick Axis 5", 0.5f, -0.5f, -90, -90);
        Assert.Single(done);
        Assert.Equal(RotationManager.LOCALROTATION.LEFT, Assert.Single(turns)[1]);
    }

    [Fact]
    public void ReleasingTheHandleStartsTheTurnOverAndEscapeLeavesTheCrank()
    {
        HandleController crank = Crank();
        PlayerAtTheCrank(crank);
        List<object[]> done = Heard(HandleEventTypes.HANDLE_COMPLETE_ROTATIONS);
        List<object[]> minigame = Heard(OptionEventTypes.IS_PLAYER_MINIGAME);
        List<object[]> started = Heard(HandleEventTypes.HANDLE_START_ROTATING);
        List<object[]> stopped = Heard(HandleEventTypes.HANDLE_STOP_ROTATING);
        Press(KeyCode.E);
        EngineLoop.Call(crank.Handle, "OnMouseDown", new object[0]);
        Turn("Mouse X", "Mouse Y", 2f, 2f, 0, 330);
        // After the handle is let go, a mouse move and a frame leave its rotation unchanged, and
        // HANDLE_STOP_ROTATING is raised once.
        EngineLoop.Call(crank.Handle, "OnMouseUp", new object[0]);
        Quaternion released = crank.Handle.transform.rotation;
        EngineLoop.SetMousePosition(new Vector3(10f, 10f, 0f));
        EngineLoop.Frame();
        Assert.Equal(released, crank.Handle.transform.rotation);
        Assert.Equal(crank.photonView.viewID, Assert.Single(stopped)[0]);

        // Grabbing the handle again raises a second HANDLE_START_ROTATING. The 330-to-390 turn
        // that follows completes nothing.
        EngineLoop.Call(crank.Handle, "OnMouseDown", new object[0]);
        Turn("Mouse X", "Mouse Y", 2f, 2f, 330, 390);
        Assert.Equal(2, started.Count);
        Assert.Empty(done);
        // Escape leaves the crank: IS_PLAYER_MINIGAME reports false and the collider is on again.
        // A full mouse turn afterwards counts no rotation.
        Press(KeyCode.Escape);
        Assert.Equal(false, minigame[1][0]);
        Assert.True(crank.GetComponent<BoxCollider>().enabled);
        Turn("Mouse X", "Mouse Y", 2f, 2f, 0, 390);
        Assert.Empty(done);
    }

    [Fact]
    public void UsingAnObjectInspectsItUpCloseAndEscapeEndsIt()
    {
        Managers();
        InRoom(true);
        GameObject player = PlayerRig(false);
        SimpleInspectUtillity painting = Placed<SimpleInspectUtillity>("Painting", new Vector3(0f, 1.5f, 2f));
        // The painting, at (0, 1.5, 2), gets a 3-unit interaction distance, its own collider as
        // the one switched during inspection, and a view point one unit nearer.
        painting.interactionDistance = 3f;
        painting.objectCollider = painting.GetComponent<BoxCollider>();
        painting.cameraLockPosition = new GameObject("PaintingView").transform;
        painting.cameraLockPosition.position = new Vector3(0f, 1.5f, 1f);
        List<object[]> minigame = Heard(OptionEventTypes.IS_PLAYER_MINIGAME);
        EngineLoop.Frame();
        EventManager.TriggerEvent(PlayerEventTypes.TOGGLE_PLAYER_CONTROLS, true);

        LookAt(player, painting.transform.position);
        Press(KeyCode.E);
        Assert.Equal(painting.cameraLockPosition.position, player.GetComponentInChildren<Camera>().transform.position);
        Assert.Equal(true, minigame[0][0]);
        // Holding W for ten frames while inspecting leaves the player at z 0, so movement stays
        // locked until the inspection ends.
        EngineLoop.PressKey(KeyCode.W);
        EngineLoop.Frames(10);
        EngineLoop.ReleaseKey(KeyCode.W);
        Assert.Equal(0f, player.transform.position.z);

        // Escape ends the inspection. The last IS_PLAYER_MINIGAME event is false, the collider is
        // on again, and the camera has left the view point.
        Press(KeyCode.Escape);
        Assert.Equal(false, minigame[minigame.Count - 1][0]);
        Assert.True(painting.objectCollider.enabled);
        Assert.NotEqual(painting.cameraLockPosition.position, player.GetComponentInChildren<Camera>().transform.position);
    }
}
