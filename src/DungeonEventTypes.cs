/*
 * Holds the dungeon puzzle's event names as string constants, each built from one shared prefix.
 */
using UnityEngine;

public class DungeonEventTypes {
    /// <summary>
    /// Other classes listen with the full literal, such as
    /// "DUNGEON_PUZZLE_DROP_GATE_SWITCH_PULLED", so the prefix must stay in step with those
    /// strings.
    /// </summary>
    const string PREFIX = "DUNGEON_PUZZLE_";
    public const string DROP_GATE_SWITCH_PULLED = PREFIX + "DROP_GATE_SWITCH_PULLED";
    public const string CHANDELIER_SWITCH_PULLED = PREFIX + "CHANDELIER_SWITCH_PULLED";
    public const string DROP_GATE_CLOSE = PREFIX + "DROP_GATE_CLOSE";
    public const string DROP_GATE_OPEN = PREFIX + "DROP_GATE_OPEN";
    public const string END_OF_DUNGEON_REACHED = PREFIX + "END_OF_DUNGEON_REACHED";
    public const string CHANDELIER_IN_RANGE_OF_MAP = PREFIX + "CHANDELIER_IN_RANGE_OF_MAP";
    public const string CHANDELIER_OUT_RANGE_OF_MAP = PREFIX + "CHANDELIER_OUT_RANGE_OF_MAP";
}
