/*
 * Turns a crank to follow the mouse while it is held and the player is locked to the handle. Mouse
 * down and up set handleSelected, a handle-usage event sets the lock flag, and Update rotates the
 * z angle toward the cursor on every frame where both are set. Hovering raises cursor-texture
 * events, and a movement-toggle event drops the selection.
 */
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Events;

public class Handle : MonoBehaviour
{
    public bool handleSelected;
    public float startAngle = 90f;
    private Camera camera;
    private bool playerIsLockedToHandle;

    private void Start()
    {
        EventManager.StartListening("playerTogglePlayerMovement", OnTogglePlayerMovement);
        EventManager.StartListening("HANDLE_PLAYER_IS_USING_HANDLE", SetPlayerUsagesStatus);
        handleSelected = false;
    }

    private void OnDestroy()
    {
        EventManager.StopListening("playerTogglePlayerMovement", OnTogglePlayerMovement);
        EventManager.StopListening("HANDLE_PLAYER_IS_USING_HANDLE", SetPlayerUsagesStatus);
    }

    private void SetPlayerUsagesStatus(object[] value)
    {
        playerIsLockedToHandle = (bool) value[0];
    }

    private void OnMouseDown()
    {
        // The camera is looked up on each press; RotateHandle needs it, and Update calls
        // RotateHandle only after a press has set handleSelected.
        camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        handleSelected = true;
    }
    
    private void OnMouseUp()
    {
        handleSelected = false;
    }

    private void OnMouseEnter()
    {
        EventManager.TriggerEvent("HANDLE_CHANGE_MOUSE_TEXTURE", MOUSETEXTURE.HAND);
    }

    private void OnMouseExit()
    {
        EventManager.TriggerEvent("HANDLE_CHANGE_MOUSE_TEXTURE", MOUSETEXTURE.DEFAULT);
    }

    private void Update()
    {
        if (handleSelected && playerIsLockedToHandle)
        {
            RotateHandle(Input.mousePosition);
        }
    }

    private void OnTogglePlayerMovement(object[] arg0)
    {
        handleSelected = false;
    }

    public void RotateHandle(Vector3 touchPosition)
    {
        var v_pos = camera.WorldToScreenPoint(transform.position);
        Vector3 v_diff = (touchPosition - v_pos);
        // Gives the angle from the handle's screen position to the cursor, negated and in degrees.
        // With the cursor straight above, Atan2 gives 90°, so the result is -90; with startAngle
        // 90 the z rotation becomes -180.
        float atan2 = Mathf.Atan2(v_diff.y, v_diff.x) * Mathf.Rad2Deg * -1;

        var handleRotation = transform.rotation.eulerAngles;
        transform.rotation = Quaternion.Euler(handleRotation.x, handleRotation.y, atan2 - startAngle);
    }
}
