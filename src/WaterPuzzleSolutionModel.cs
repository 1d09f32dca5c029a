/*
 * Holds one solution the inspector can edit: the valve colors to open and the nameplate material
 * shown for it.
 */
using System;
using UnityEngine;

[Serializable]
public class WaterPuzzleSolutionModel
{
    public string name = "Name of the solution";
    public WaterPuzzleController.VALVE_COLORS[] valvesNeeded;
    public WaterPuzzleController.VALVE_SOLUTION_COLOR colorOfSolution;
    public Material namePlateMaterial;
}
