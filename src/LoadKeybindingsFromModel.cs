using UnityEngine;

/// <summary>
/// This is used to load the Keybindings currently saved in the <see cref="KeyBindingModel"/> because all
/// model instances need to persist over scene loads, but also need to have access to scene <see cref="GameObject"/>s
/// so they have to be in all scenes to set the right values. But they need to persist because they have to
/// carry the current <see cref="GameObject"/> settings with them to other scenes!. By doing this it allows 
/// for saving custom keybindings all in one file that is only loaded when the game is started once.
/// </summary>
public class LoadKeybindingsFromModel : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start rather than Awake, so the ModelManager instance must exist by the first
    /// frame.
    /// </summary>
    private KeyBindingModel model;

    private void Start()
    {
        model = ModelManager.instance.GetModel("KeyBindingModel") as KeyBindingModel;
        // Applies the saved bindings to InputManager each time a scene containing this component
        // starts.
        model.SetKeybindingsFromModel();
    }
}
