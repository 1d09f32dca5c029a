/*
 * Checks scene one; it passes exactly when the base prop-position check passes.
 */
using UnityEngine;

public class TheaterSceneOneSolutionModel : TheaterSceneSolutionBaseModel {

    public override bool CheckSolution() {
        if (!base.CheckSolution()) {
            return false;
        }

        return true;

    }

}
