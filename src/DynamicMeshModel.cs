using UnityEngine;

public class DynamicMeshModel : MonoBehaviour
{
    public enum MeshState
    {
        ENABLED,
        DISABLED,
        ENABLING,
        DISABLING
    }
    
    public DynamicMeshArea area;
    
    [Header("Drag 'n drop the root objects of groups that belong to this model")]
    public GameObject[] meshes;

    [Header("Do not edit this manually. Use the 'Build Linear Lists' button on the DynamicMeshController script.")]
    public GameObject[] linearMeshList;
    
    [Header("Determines the speed this area is toggled. (in seconds)")]
    public float toggleInterval = 0.001f;
    
    private MeshState currentState;

    public int currentProgress;

    private void Awake()
    {
        currentState = linearMeshList[0].activeInHierarchy ? MeshState.ENABLED : MeshState.DISABLED;
    }

    public MeshState GetMeshState()
    {
        return currentState;
    }

    public void SetMeshState(MeshState newState)
    {
        currentState = newState;
    }

    public int GetProgress()
    {
        return currentProgress;
    }

    public void ReportProgress(int mod)
    {
        currentProgress += mod;
    }

    public void ResetProgress()
    {
        currentProgress = 0;
    }
}
