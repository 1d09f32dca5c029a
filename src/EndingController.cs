/*
 * Once the object is enabled, plays the outro text one line at a time and then brings in the game
 * title.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(PhotonView))]
public class EndingController : MonoBehaviour
{
    public Text outroText;
    public Animator outroTextAnimator;

    public OutroLinesModel textSequence;

    public Image gameTitle;
    
    void OnEnable()
    {
        StartCoroutine("ShowOutroTextSequence");
    }

    IEnumerator ShowOutroTextSequence()
    {
        for (int i = 0; i < textSequence.lines.Length; i++)
        {
            outroText.text = textSequence.lines[i].line;
            outroTextAnimator.SetTrigger("In");
            
            // Each line stays delayFadeOut seconds after fading in, then the view waits
            // delayFadeIn seconds before the next line; values of 3 and 1 give four seconds per
            // line.
            yield return new WaitForSeconds(textSequence.lines[i].delayFadeOut);
            outroTextAnimator.SetTrigger("Out");

            yield return new WaitForSeconds(textSequence.lines[i].delayFadeIn);
        }
        
        // Trigger game title to show up
        gameTitle.GetComponent<Animator>().SetTrigger("In");
    }
}
