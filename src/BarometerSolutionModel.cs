/*
 * Inspector data: a solution sprite and a pointer rotation range within ±60.
 */
using UnityEngine;

public class BarometerSolutionModel : MonoBehaviour
{
	public Sprite solutionImage;
	[Range(-60f, 60f)]
	public float pointerRotationMin;
	[Range(-60f, 60f)]
	public float pointerRotationMax;
}
