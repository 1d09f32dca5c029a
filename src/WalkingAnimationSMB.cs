/*
 * Each frame while its animator state runs, reads player one's movement axes, normalizes them into
 * a direction and passes them to the animator as damped Horizontal and Vertical parameters.
 */
using TeamUtility.IO;
using UnityEngine;

public class WalkingAnimationSMB : StateMachineBehaviour
{
    private float damping = 0.15f;
    private int hashHorizontal = Animator.StringToHash("Horizontal");
    private int hashVertical = Animator.StringToHash("Vertical");

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float horizontal = InputManager.GetAxis("Horizontal", PlayerID.One);
        float vertical = InputManager.GetAxis("Vertical", PlayerID.One);
        // Normalizing turns diagonal input (1, 1) into about (0.71, 0.71), so diagonals are no
        // stronger than straight moves; no input stays (0, 0).
        Vector2 input = new Vector2(horizontal, vertical).normalized;

        animator.SetFloat(hashHorizontal, input.x, damping, Time.deltaTime);
        animator.SetFloat(hashVertical, input.y, damping, Time.deltaTime);
    }
}
