/*
 * Swaps the system cursor image on HANDLE_CHANGE_MOUSE_TEXTURE events. HAND shows handTexture with
 * its hotspot at the top-left corner. DEFAULT, and any other value, restores the platform cursor
 * by passing null.
 */
using UnityEngine;
public class MouseTexture : MonoBehaviour
{
    public Texture2D handTexture;
    public Texture2D mouseTexture;
    private void Start()
    {
        EventManager.StartListening("HANDLE_CHANGE_MOUSE_TEXTURE", onChangeMouseTexture);
    }
    private void OnDestroy()
    {
        EventManager.StopListening("HANDLE_CHANGE_MOUSE_TEXTURE", onChangeMouseTexture);
    }
    private void onChangeMouseTexture(object[] args)
    {
        // args[0] must be a boxed MOUSETEXTURE. Any other type throws on the cast.
        MOUSETEXTURE mouseTextureType = (MOUSETEXTURE)args[0];
        switch (mouseTextureType)
        {
            case MOUSETEXTURE.HAND:
                Cursor.SetCursor(handTexture, Vector2.zero, CursorMode.Auto);
                return;
            case MOUSETEXTURE.DEFAULT:
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                return;
        }
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }
}
