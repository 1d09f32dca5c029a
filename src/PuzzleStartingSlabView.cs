/*
 * A one-time start trigger: the first Player collider marks the slab used and raises the start
 * event with the puzzle and player.
 */
using UnityEngine;

public abstract class PuzzleStartingSlabView : MonoBehaviour
{
    public PuzzleTypes puzzle;
    protected bool slabUsed;

    public virtual void OnTriggerEnter(Collider collider)
    {
        if (slabUsed == false && collider.gameObject.tag == "Player")
        {
            slabUsed = true;
            EventManager.TriggerEvent(PuzzleEventTypes.PLAYER_STEPPED_ON_START_PUZZLE_SLAB, puzzle, collider.gameObject);
        }
    }
}
