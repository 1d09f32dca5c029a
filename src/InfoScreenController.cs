/*
 * Holds an info screen for screenDuration seconds after Start, then loads nextScene through
 * LoadingController.
 */
using UnityEngine;
using System.Collections;

public class InfoScreenController : MonoBehaviour 
{
	public float screenDuration;
	public LoadingController.Scenes nextScene;

	private void Start()
	{
		StartCoroutine(GoToNextScene());
	}

	private IEnumerator GoToNextScene()
	{
		yield return new WaitForSeconds(screenDuration);
		LoadingController.LoadScene(nextScene);
	}
}
