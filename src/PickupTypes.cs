/// <summary>
/// The kind of pickup a snap location accepts.
/// </summary>
public enum PickupTypes
{
    HIEROGLYPH_SLAB = 0,
    FILM_ROL = 1
}
