/*
 * Moves this object toward one of two marker objects, chosen by whichever of two named events
 * fired last, at moveSpeed units per second. The target starts at the object's own position, so
 * nothing moves until a command arrives.
 */
using UnityEngine;

public class MoveOnCommandUtil : MonoBehaviour
{
    public GameObject positionOne;
    public GameObject positionTwo;
    [Space(5)]
    public string commandOne;
    public string commandTwo;
    [Space(5)]
    public float moveSpeed;

    protected Vector3 targetPosition;

    protected virtual void Start()
    {
        targetPosition = transform.position;

        EventManager.StartListening(commandOne, OnCommandOneDispatched);
        EventManager.StartListening(commandTwo, OnCommandTwoDispatched);
    }

    protected virtual void OnDestroy()
    {
        EventManager.StopListening(commandOne, OnCommandOneDispatched);
        EventManager.StopListening(commandTwo, OnCommandTwoDispatched);
    }

    void OnCommandOneDispatched(object[] arg0)
    {
        // The marker's position is copied when the event fires; later movement of the marker is
        // not followed.
        targetPosition = positionOne.transform.position;
    }

    void OnCommandTwoDispatched(object[] arg0)
    {
        targetPosition = positionTwo.transform.position;
    }

    protected virtual void Update()
    {
        if (transform.position != targetPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
        }
    }
}
