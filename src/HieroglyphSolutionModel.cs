/*
 * Holds one solution: the three expected slabs in slot order and the painting that shows it.
 * Placed slabs are stored at the index of their slot, so a slab in TWO sits at index 1.
 */
using System;
using System.Linq;
using UnityEngine;

public class HieroglyphSolutionModel : MonoBehaviour
{
    public HieroglyphSlabModel[] solution = new HieroglyphSlabModel[3];
    public Material painting;
    private HieroglyphSlabModel[] placedSlabs = new HieroglyphSlabModel[3];

    public void PlaceSlabInSlot(HieroglyphSlabModel model)
    {
        placedSlabs[(int)model.placedInSlot] = model;
    }

    public void RemoveSlabFromSlot(HieroglyphSlabModel slab)
    {
        if (placedSlabs.Contains(slab))
        {
            // Clears the first entry that holds this slab.
            placedSlabs[Array.FindIndex(placedSlabs, i => i == slab)] = null;
        }
    }

    public bool AllSlotsAreTaken()
    {
        for (int i = 0; i < placedSlabs.Length; i++)
        {
            if (placedSlabs[i] == null)
            {
                return false;
            }
        }

        return true;
    }

    public bool SolutionIsCorrect()
    {
        // Compares IDs slot by slot and reads every entry, so call it only after AllSlotsAreTaken
        // returns true.
        for (int i = 0; i < placedSlabs.Length; i++)
        {
            if (placedSlabs[i].ID != solution[i].ID)
            {
                return false;
            }
        }

        return true;
    }

    public void ResetSlots()
    {
        // A fresh array empties all three slots.
        placedSlabs = new HieroglyphSlabModel[3];
    }
}
