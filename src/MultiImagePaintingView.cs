/*
 * When a hieroglyph solution is announced, gives the painting cube that solution's material so
 * players can see which solution is active.
 */
using UnityEngine;

public class MultiImagePaintingView : MonoBehaviour
{
    public GameObject paintingCube;
    public float transitionSpeed;

    private bool paintingIsRotating = false;

    private bool isMovingLeft;
    private float rotationAmount;

    private void Start()
    {
        EventManager.StartListening("HIEROGLYPH_PUZZLE_SET_HIEROGLYPH_SOLUTION", OnSolutionRecieved);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("HIEROGLYPH_PUZZLE_SET_HIEROGLYPH_SOLUTION", OnSolutionRecieved);
    }

    private void OnSolutionRecieved(object[] s)
    {
        HieroglyphSolutionModel solution = (HieroglyphSolutionModel)s[0];

        paintingCube.GetComponent<Renderer>().material = solution.painting;
    }
}
