/*
 * Checks scene five: the base prop positions must be correct and the red light must be on, as last
 * reported by RED_LIGHT_SWITCH_TOGGLED events.
 */
using UnityEngine;

public class TheaterSceneFiveSolutionModel : TheaterSceneSolutionBaseModel {

    /// <summary>
    /// Starts false, so the scene fails until a toggle event turns the light on.
    /// </summary>
    bool redLightIsOn;

	// Use this for initialization
	void Start () {
        EventManager.StartListening(TheaterEventTypes.RED_LIGHT_SWITCH_TOGGLED, OnRedLightSwitchToggled);
	}

    private void OnDestroy() {
        EventManager.StopListening(TheaterEventTypes.RED_LIGHT_SWITCH_TOGGLED, OnRedLightSwitchToggled);
    }

    public override bool CheckSolution() {
        if (!base.CheckSolution()) {
            return false;
        }

        if(!redLightIsOn) {
            return false;
        }

        return true;
        
    }

    void OnRedLightSwitchToggled(object[] arg0) {
        redLightIsOn = (bool)arg0[0];
    }

}
