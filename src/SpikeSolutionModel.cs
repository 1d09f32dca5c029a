/*
 * One spike solution: the plates that form the safe path and the matching book material.
 */
using UnityEngine;

public class SpikeSolutionModel : MonoBehaviour
{
    public SpikePressurePlateSlotView[] solutionSequence;
    public Material openBookMaterial;
}
