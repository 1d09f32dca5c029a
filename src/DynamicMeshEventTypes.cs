/// <summary>
/// Event names for area toggling, all built on one shared prefix.
/// </summary>
public class DynamicMeshEventTypes
{
    private const string PREFIX = "DYNAMIC_MESH_FILTER_";
    public const string TOGGLE_MESH_AREAS = PREFIX + "TOGGLE_MESH_AREAS";
    public const string AREA_STATE_UPDATED = PREFIX + "AREA_STATE_UPDATED";
}
