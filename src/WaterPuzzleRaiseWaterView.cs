/*
 * Moves the water body once the puzzle starts. While RAISE_WATER_LEVEL last said true, it moves
 * toward EndPosition at moveSpeed, and otherwise it drains toward StartPosition. After the
 * completion event, reaching the start point opens the doors, toggles mesh areas for ROLE_ONE and
 * deactivates the object, which ends Update. Head-in-water events flip the water plane.
 */
using Assets.Scripts.Managers.EventManager;
using Assets.Scripts.Managers.Model;
using UnityEngine;

public class WaterPuzzleRaiseWaterView : MonoBehaviour
{
    public Transform waterPlane;
    public Transform waterComponents;
    public Transform StartPosition;
    public Transform EndPosition;
    public float moveSpeed;
    public DynamicMeshArea[] areasEnabledOnComplete;

    private bool puzzleStarted;
    private bool moveUp;
    private PlayerInfoModel playerInfoModel;
    private bool disableWaterOnStartPoint;

    private void Start()
    {
        EventManager.StartListening(WaterEventTypes.WATER_PUZZLE_STARTED, StartMovingWater);
        EventManager.StartListening(WaterEventTypes.WATER_PUZZLE_COMPLETED, DisableWaterOnStartPoint);
        EventManager.StartListening(WaterEventTypes.RAISE_WATER_LEVEL, MoveWaterInAppropriateDirection);
        EventManager.StartListening(WaterEventTypes.PLAYER_HEAD_IN_WATER, FlipWaterPlane);
        playerInfoModel = ModelManager.instance.GetModel("PlayerInfoModel") as PlayerInfoModel;
    }

    private void OnDestroy()
    {
        EventManager.StopListening(WaterEventTypes.WATER_PUZZLE_STARTED, StartMovingWater);
        EventManager.StopListening(WaterEventTypes.WATER_PUZZLE_COMPLETED, DisableWaterOnStartPoint);
        EventManager.StopListening(WaterEventTypes.RAISE_WATER_LEVEL, MoveWaterInAppropriateDirection);
        EventManager.StopListening(WaterEventTypes.PLAYER_HEAD_IN_WATER, FlipWaterPlane);
    }

    private void Update()
    {
        if (!puzzleStarted)
        {
            return;
        }

        if (moveUp)
        {
            waterComponents.position = Vector3.MoveTowards(waterComponents.position, EndPosition.position, moveSpeed * Time.deltaTime);
        }
        else
        {
            // Draining uses a fixed 0.75 units per second instead of moveSpeed, so 3 units take 4
            // seconds.
            waterComponents.position = Vector3.MoveTowards(waterComponents.position, StartPosition.position, 0.75f * Time.deltaTime);
        }

        if(disableWaterOnStartPoint)
        {
            // MoveTowards lands exactly on the target, and Unity's Vector3 == allows a tiny
            // tolerance, so this test is met once draining ends.
            if(waterComponents.position == StartPosition.position)
            {
                // The controller unlocks doors on this event and the sound script fades out.
                EventManager.TriggerEvent(WaterEventTypes.OPEN_DOORS);
                
                if (playerInfoModel.GetUserRole() == (int)SpawnPointView.PLAYER_ROLE.ROLE_ONE)
                {
                    EventManager.TriggerEvent("DYNAMIC_MESH_FILTER_TOGGLE_MESH_AREAS", areasEnabledOnComplete, 0.05f);
                }

                // Deactivating stops Update, so OPEN_DOORS is sent only once.
                gameObject.SetActive(false);
            }
        }
    }

    private void StartMovingWater(object[] arg0)
    {
        puzzleStarted = true;
    }

    private void DisableWaterOnStartPoint(object[] arg0)
    {
        disableWaterOnStartPoint = true;
    }

    private void MoveWaterInAppropriateDirection(object[] state)
    {
        // StartPuzzle sends true to raise and OnPuzzleSolved sends false to drain.
        moveUp = (bool)state[0];
    }

    private void FlipWaterPlane(object[] state)
    {
        if ((bool)state[0])
        {
            // A head entering the water turns the plane 180 degrees about X, and leaving restores
            // it.
            waterPlane.rotation = Quaternion.Euler(-180f, 0f, 0f);
            return;
        }

        waterPlane.rotation = Quaternion.Euler(0f, 0f, 0f);
    }
}
