/// <summary>
/// Cursor shown by MouseTexture: the hand over a handle, otherwise the system cursor.
/// </summary>
public enum MOUSETEXTURE
{
    HAND = 0,
    DEFAULT = 1
}
