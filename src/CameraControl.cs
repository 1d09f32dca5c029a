/*
 * Registers itself as the shared camera controller on Awake and finds the Camera on this object or
 * its children; Start does nothing.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public static CameraControl sInstance;

	public float m_DampTime = 0.2f;
	public float m_ScreenEdgeBuffer = 4f;
	public float m_MinSize = 6.5f;

    private Camera m_Camera;
	private float m_ZoomSpeed;
	private Vector3 m_MoveVelocity;
	private float m_ConvertDistanceToSize;


	private void Awake()
	{
		// Whichever instance wakes last holds the static slot.
		sInstance = this;
		m_Camera = GetComponentInChildren<Camera>();
	}


	private void Start()
	{
	}
}
