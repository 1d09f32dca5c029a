/*
 * Lists the EventManager event names that the water puzzle scripts use to talk to one another.
 */
using Assets.Scripts.Managers.EventManager;
using Assets.Scripts.Managers.Model;
using Assets.Scripts.Models;
using UnityEngine;

public class WaterEventTypes
{
    /// <summary>
    /// The prefix is joined with no separator, so VALVE_TURNED becomes "WaterPuzzleVALVE_TURNED".
    /// </summary>
    private const string PREFIX = "WaterPuzzle";
    /// <summary>
    /// As constants, these names are written into each caller when compiled.
    /// </summary>
    public const string VALVE_TURNED = PREFIX + "VALVE_TURNED";
    public const string SET_DOOR_MATERIAL = PREFIX + "SET_DOOR_MATERIAL";
    public const string PLAYER_IN_WATER = PREFIX + "PLAYER_IN_WATER";
    public const string PLAYER_HEAD_IN_WATER = PREFIX + "PLAYER_HEAD_IN_WATER";
    public const string RAISE_WATER_LEVEL = PREFIX + "RAISE_WATER_LEVEL";
    public const string WATER_PUZZLE_STARTED = PREFIX + "WATER_PUZZLE_STARTED";
    public const string WATER_PUZZLE_COMPLETED = PREFIX + "WATER_PUZZLE_COMPLETED";
    public const string OPEN_DOORS = PREFIX + "OPEN_DOORS";
    public const string PLAYER_DROWNED = PREFIX + "PLAYER_DROWNED";
}
