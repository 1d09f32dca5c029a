/*
 * Shows a texture sequence on a UI image as a flipbook, holding each frame for playbackSpeed
 * seconds, so 0.04 gives 25 fps.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoFromImageSequenceController : MonoBehaviour
{
    public RawImage display;
    public bool shouldLoop;
    public Texture[] imageSequence;
    public float playbackSpeed;

    void Start()
    {
        StartCoroutine("VideoPlayback");
    }

    IEnumerator VideoPlayback()
    {
        for (int i = 0; i < imageSequence.Length; i++)
        {
            display.texture = imageSequence[i];
            yield return new WaitForSeconds(playbackSpeed);

            if (i + 1 >= imageSequence.Length && shouldLoop)
            {
                // The loop's increment turns -1 into 0, which restarts the sequence.
                i = -1;
            }
        }
    }
}
