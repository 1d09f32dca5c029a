/*
 * Checks one theater scene by comparing each prop's position index with the matching entry in
 * propCorrectPositionIndex. That array must have at least as many entries as sceneProps.
 */
using UnityEngine;

public abstract class TheaterSceneSolutionBaseModel : MonoBehaviour {

    public SceneProp[] sceneProps;
    public int[] propCorrectPositionIndex;

    public virtual bool CheckSolution() {
        bool sceneIsCorrect = true;
        for(int i = 0; i < sceneProps.Length; i++) {
            // A target of 0 accepts any position from 0 to 2, so a prop at 2 passes; a target of 3
            // with the prop at 2 fails. An empty sceneProps array passes.
            if(propCorrectPositionIndex[i] == 0 && sceneProps[i].currentPositionIndex >= 0 && sceneProps[i].currentPositionIndex <= 2) {
                continue;
            }

            if(sceneProps[i].currentPositionIndex != propCorrectPositionIndex[i]) {
                sceneIsCorrect = false;
                break;
            }            
        }
        return sceneIsCorrect;
    }

}
