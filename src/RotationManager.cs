/*
 * Counts full turns of the look stick in quarter steps and reports progress through events. While
 * started, Update reads the stick angle each frame and anchors the first valid angle as
 * startPoint. It then checks whether the angle has moved into the next 90° sector, either up or
 * down from the current quarter; four quarter steps in the counted direction make one rotation.
 * When rotationsDone reaches totalRotations, it raises the completion event with itself as
 * argument and stops. OnStart must be called to begin, and it resets progress.
 */
using TeamUtility.IO;
using UnityEngine;

public class RotationManager : MonoBehaviour
{
	public int totalRotations = 1;

	/// <summary>
	/// RIGHT or LEFT counts only that direction, and a step the other way clears the partial
	/// quarters. BOTH counts either direction, but switching direction clears all progress.
	/// </summary>
	public RotationManager.ROTATION rotation = RotationManager.ROTATION.BOTH;

    public enum LOCALROTATION {RIGHT, LEFT};
    public LOCALROTATION localRotation = LOCALROTATION.RIGHT;
    /// <summary>
    /// Returned by CheckForAngle while the stick is inside the deadzone; any negative angle also
    /// clears startPoint.
    /// </summary>
    public const double IDLE_VALUE = -1;
	private double startPoint = -1;
    /// <summary>
    /// Quarter turns made since the last full rotation or reset, from 0 to 4.
    /// </summary>
    private int partialCounter = 0;
    private int rotationsDone = 0;
	private bool _onStart = false;
	private double nextAngle;
	private double prevAngle;
	
	public double angle = IDLE_VALUE;

	public bool onStart
	{
		get { return _onStart; }
		set { _onStart = value; }
	}

	public void OnStart()
	{
		//Reset vars to restart function
		rotationsDone = 0;
		startPoint = -1;
		onStart = true;
	}

	public void OnStop()
	{
		onStart = false;
	}

	void Update()
	{
		if (!onStart) return;

		angle = CheckForAngle();

		// Releasing the stick clears startPoint, so the next push anchors a new start and
		// partialCounter returns to 0.
		if (angle < 0)
		{
			startPoint = -1;
			return;
		}

		if (startPoint < 0)
		{
			startPoint = angle;
			partialCounter = 0;
		}

		double localStartpoint;
		switch(localRotation)
		{
			case LOCALROTATION.RIGHT:
				// Gives the start of the current quarter. For example, startPoint 30 with 3
				// quarters gives 300, and startPoint 300 with 1 quarter gives 390, which wraps to
				// 30.
				localStartpoint = startPoint + partialCounter * 90;
				if (localStartpoint >= 360)
				{
					localStartpoint -= 360;
				}
				break;
			case LOCALROTATION.LEFT:
				localStartpoint = startPoint - partialCounter * 90;
				// For example, startPoint 30 with 1 quarter gives -60, which wraps to 300.
				if (localStartpoint <= 0)
				{
					localStartpoint += 360;
				}
				break;
			default:
				localStartpoint = startPoint;
				break;

		}

		// These can fall outside 0–360; RotateRight and RotateLeft wrap them before comparing.
		nextAngle = localStartpoint + 90;
		prevAngle = localStartpoint - 90;

		switch(rotation)
		{
			case RotationManager.ROTATION.RIGHT:

                if (RotateRight(angle))
                {
                    partialCounter++;
                    localRotation = LOCALROTATION.RIGHT;
                }
                
                // In RIGHT mode, a step back clears the partial quarters but keeps rotationsDone.
                if (RotateLeft(angle))
                {
                    partialCounter = 0;
                }
            break;
            case RotationManager.ROTATION.LEFT:

                if (RotateLeft(angle))
                {
                    partialCounter++;
                    localRotation = LOCALROTATION.LEFT;
                }
                
                if (RotateRight(angle))
                {
                    partialCounter = 0;
                }
            break;
            case RotationManager.ROTATION.BOTH:
                if (RotateRight(angle))
                {
                    if (localRotation == LOCALROTATION.RIGHT)
                        partialCounter++;
                    else
                    {
                        partialCounter = 0;
                        // Reversing in BOTH mode discards completed rotations as well as partial
                        // quarters.
                        rotationsDone = 0;
                        localRotation = LOCALROTATION.RIGHT;
                    }
                }

                if (RotateLeft(angle))
                {
                    if (localRotation == LOCALROTATION.LEFT)
                        partialCounter++;
                    else
                    {
                        partialCounter = 0;
                        localRotation = LOCALROTATION.LEFT;
                        rotationsDone = 0;
                    }
                }
            break;
		}

		// For example, with totalRotations 2, the second full turn raises the completion event and
		// calls OnStop, and the single-rotation event still follows it.
		if (partialCounter == 4)
		{
			partialCounter = 0;
			rotationsDone++;
            if (rotationsDone >= totalRotations)
            {
                rotationsDone = 0;
                EventManager.TriggerEvent("HANDLE_ROTATIONS_COMPLETE", this);
                OnStop();
            }
            EventManager.TriggerEvent("HANDLE_SINGLE_ROTATION_COMPLETE", this, localRotation);
		}
	}

	public double CheckForAngle()
	{
		double angle = IDLE_VALUE;

		float hDir = InputManager.GetAxis("LookHorizontal", PlayerID.One);
		float vDir = InputManager.GetAxis("LookVertical", PlayerID.One);

		// Deadzone: an angle is produced only when either axis exceeds 0.65 in magnitude.
		if (Mathf.Abs(hDir) > 0.65 || Mathf.Abs(vDir) > 0.65)
		{
			angle = CorrectedAtan2(vDir,hDir);
		}

		return angle;
	}

	public double CorrectedAtan2(double y, double x)
	{
		// The arguments are swapped, so the angle is measured from the vertical axis toward the
		// horizontal one; negatives shifted by 2π give 0–360°. For example, h=1, v=0 gives 90, and
		// h=-1, v=0 gives 270.
		double angle = System.Math.Atan2(x,y);

		if (angle < 0)
		 	angle += 2 * System.Math.PI;

		return angle * Mathf.Rad2Deg;
	}

    public bool RotateRight(double angle)
    {
        bool rotateRight = false;

        // The target sector crosses 0 here, so nextAngle 300 accepts angles from 300 to 359 and
        // from 0 up to 29.
        if (nextAngle > 270 && nextAngle < 360)
        {
            if (angle >= nextAngle || angle < nextAngle-270)
            {
                rotateRight = true;
            }
        }
        else if (nextAngle >= 360)
        {
            // This changes the field itself; Update recomputes nextAngle on the next frame.
            nextAngle -= 360;
            if (angle >= nextAngle && angle < nextAngle+90)
            {
                rotateRight = true;
            }
        }
        else if (angle >= nextAngle && angle < nextAngle+90)
        {
            rotateRight = true;
        }

        return rotateRight;
    }

    public bool RotateLeft(double angle)
    {
        bool rotateLeft = false;

        // The sector below prevAngle wraps past 0, so prevAngle 30 accepts angles from 0 up to 29
        // and from 300 to 359.
        if (prevAngle < 90 && prevAngle > 0)
        {
            if (angle < prevAngle || angle >= prevAngle+270)
            {
                rotateLeft = true;
            }
        }
        else if (prevAngle <= 0)
        {
            // For example, prevAngle -60 becomes 300, which accepts angles from 210 up to 300.
            prevAngle += 360;
            if (angle < prevAngle && angle >= prevAngle-90)
            {
                rotateLeft = true;
            }
        }
        else if (angle < prevAngle && angle >= prevAngle-90)
        {
            rotateLeft = true;
        }

        return rotateLeft;
    }

    public enum ROTATION {RIGHT, LEFT, BOTH}
}
