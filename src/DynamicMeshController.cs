/*
 * Shows and hides groups of scene objects by area, switching each object on or off in turn using
 * growing coroutine delays. A TOGGLE_MESH_AREAS event carries the areas that should be visible.
 * OnMeshAreasToggled stops every pending coroutine, compares each model's state with that list,
 * and starts enabling or disabling from where the model stands. Each delayed switch reports
 * progress to its model, and the step at the far end of the list marks the model ENABLED or
 * DISABLED and raises AREA_STATE_UPDATED. OnGUI can draw which areas are enabled and how far each
 * running toggle has got.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicMeshController : MonoBehaviour
{
    [Header("Drag 'n drop all mesh mesh models used in the scene in this list.")]
    public DynamicMeshModel[] meshAreas;

    /// <summary>
    /// Turns on the OnGUI overlay.
    /// </summary>
    public bool displayDebugInfo;
    /// <summary>
    /// Objects carrying this tag are never switched by a toggle.
    /// </summary>
    public string ignoreObjectTag;

    private void Start()
    {
        EventManager.StartListening(DynamicMeshEventTypes.TOGGLE_MESH_AREAS, OnMeshAreasToggled);
    }

    private void OnDestroy()
    {
        EventManager.StopListening(DynamicMeshEventTypes.TOGGLE_MESH_AREAS, OnMeshAreasToggled);
    }

    private void OnGUI()
    {
        if(!displayDebugInfo) return;

        GUILayout.BeginArea(new Rect(0, 0, 4000, 20));
        string enabledAreas = "";

        foreach (DynamicMeshModel model in meshAreas)
        {
            if (model.GetMeshState() == DynamicMeshModel.MeshState.ENABLED)
            {
                // Each entry is prefixed with a comma, so two areas read as "{ , A, B }".
                enabledAreas += ", " + model.area.ToString();
            }
        }

        GUILayout.Label("Enabled areas { " + enabledAreas + " }");
        GUILayout.EndArea();
        
        GUILayout.BeginArea(new Rect(0, 15, 4000, 20));
        string toggles = "";

        foreach (DynamicMeshModel model in meshAreas)
        {
            if (model.GetMeshState() == DynamicMeshModel.MeshState.ENABLING || model.GetMeshState() == DynamicMeshModel.MeshState.DISABLING)
            {
                toggles += ", " +
                           model.area.ToString() +
                           " {" +
                           GetProcessPercentage(model, model.GetMeshState()) +
                           "%}";
            }
        }

        GUILayout.Label("Active toggles { " + toggles + " }");
        GUILayout.EndArea();
    }

    /// <summary>
    /// Converts progress over the list length into a whole percent: 50 of 200 objects gives 25.
    /// </summary>
    private int GetProcessPercentage(DynamicMeshModel model, DynamicMeshModel.MeshState state)
    {
        return (int) Mathf.Round((model.GetProgress() / (float) model.linearMeshList.Length) * 100f);
    }

    private void OnMeshAreasToggled(object[] arg0)
    {
        // Stopping every coroutine cancels all running toggles in all areas, so each model below
        // is rescheduled from its current progress.
        StopAllCoroutines();
        
        // arg0[0] must be a DynamicMeshArea array; wrapping it in an ArrayList gives the Contains
        // checks below.
        ArrayList visibleAreas = new ArrayList((DynamicMeshArea[]) arg0[0]);

        foreach (DynamicMeshModel model in meshAreas)
        {
            switch (model.GetMeshState())
            {
                case DynamicMeshModel.MeshState.ENABLED:
                    // An enabled area missing from the list is hidden from its last index down to
                    // 0.
                    if (!visibleAreas.Contains(model.area))
                    {
                        ToggleMeshArea(model, false, model.toggleInterval, model.linearMeshList.Length - 1);
                    }

                    break;
                case DynamicMeshModel.MeshState.DISABLED:
                    if (visibleAreas.Contains(model.area))
                    {
                        // A disabled area in the list is shown from index 0 upward.
                        ToggleMeshArea(model, true, model.toggleInterval);
                    }

                    break;
                case DynamicMeshModel.MeshState.ENABLING:
                case DynamicMeshModel.MeshState.DISABLING:
                    // A half-done toggle uses the model's progress count as its starting index, in
                    // whichever direction the list now asks for. For example, an area that has
                    // enabled 40 objects and then drops out of the list is disabled from index 40
                    // downward.
                    if (visibleAreas.Contains(model.area))
                    {
                        ToggleMeshArea(model, true, model.toggleInterval, model.GetProgress());
                    }
                    else
                    {
                        ToggleMeshArea(model, false, model.toggleInterval, model.GetProgress());
                    }

                    break;
            }
        }
    }

    private void ToggleMeshArea(DynamicMeshModel model, bool enable, float interval, int startingIndex = 0)
    {
        // Progress is reset and then set to the starting index, so the count follows the position
        // reached in the list.
        DynamicMeshModel.MeshState state = enable ? DynamicMeshModel.MeshState.ENABLING : DynamicMeshModel.MeshState.DISABLING;
        model.SetMeshState(state);
        model.ResetProgress();
        model.ReportProgress(startingIndex);

        if (state == DynamicMeshModel.MeshState.DISABLING)
        {
            // Disabling walks down from startingIndex, and each object waits in proportion to its
            // distance from the start: with an interval of 0.01 and a start of 9, index 6 waits
            // 0.03 s.
            for (int i = startingIndex; i >= 0 ; i--)
            {
                bool isLast = i == 0;
                
                // Null, already-matching and ignore-tagged objects are skipped. If the final index
                // is skipped, completion fires after the delay it would have had, so it follows the
                // pending objects; otherwise it fires from the last coroutine.
                if(model.linearMeshList[i] == null || model.linearMeshList[i].activeSelf == enable || model.linearMeshList[i].tag == ignoreObjectTag)
                {
                    if (isLast)
                    {
                        StartCoroutine(ToggleCompletedDelayed(model, enable, (startingIndex - i) * interval));
                    }
                }
                else
                {
                    StartCoroutine(ToggleObjectDelayed(model.linearMeshList[i], enable, (startingIndex - i) * interval, model, isLast));
                }
            }            
        }
        else
        {
            // Enabling walks up to the end of the list with the same spacing; with a start of 2,
            // index 5 waits three intervals.
            for (int i = startingIndex; i < model.linearMeshList.Length; i++)
            {
                bool isLast = i == model.linearMeshList.Length - 1;
                
                if(model.linearMeshList[i] == null || model.linearMeshList[i].activeSelf == enable || model.linearMeshList[i].tag == ignoreObjectTag)
                {
                    if (isLast)
                    {
                        StartCoroutine(ToggleCompletedDelayed(model, enable, (i - startingIndex) * interval));
                    }
                }
                else
                {
                    StartCoroutine(ToggleObjectDelayed(model.linearMeshList[i], enable, (i - startingIndex) * interval, model, isLast));
                }
            }            
        }

    }

    /// <summary>
    /// Switches one object after its delay and moves the model's progress one step in the toggle's
    /// direction. The end-of-list object also completes the toggle.
    /// </summary>
    private IEnumerator ToggleObjectDelayed(GameObject obj, bool enable, float delay, DynamicMeshModel model, bool isLast)
    {
        yield return new WaitForSeconds(delay);
        obj.SetActive(enable);
        model.ReportProgress(enable ? 1 : -1);

        if (isLast)
        {
            OnMeshAreaToggleCompleted(model, enable);
        }
    }

    /// <summary>
    /// Completes a toggle without switching an object; it is used when the end-of-list object was
    /// skipped.
    /// </summary>
    private IEnumerator ToggleCompletedDelayed(DynamicMeshModel model, bool enable, float delay)
    {
        yield return new WaitForSeconds(delay);
        OnMeshAreaToggleCompleted(model, enable);
    }

    /// <summary>
    /// Sets the final state and announces the area and whether it is now enabled.
    /// </summary>
    private void OnMeshAreaToggleCompleted(DynamicMeshModel model, bool enable)
    {
        DynamicMeshModel.MeshState state = enable ? DynamicMeshModel.MeshState.ENABLED : DynamicMeshModel.MeshState.DISABLED;
        model.SetMeshState(state);
        
        EventManager.TriggerEvent(DynamicMeshEventTypes.AREA_STATE_UPDATED, model.area, enable);
    }
}
