using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

public class WalkingZombieController : MonoBehaviour
{
    public enum ANIMATION { CRAWL, WALK }
    public Transform destination;
    public NavMeshAgent agent;
    public GameObject playerModel;
    public Animator playerAnimator;
    public ANIMATION animationForModel;
    private bool playedOnce;
    
    // Start is called before the first frame update
    void Start()
    {
        // Enum order must match the Animator "state" integers, since the enum value is passed
        // straight in.
        switch (animationForModel){
            case ANIMATION.CRAWL:
                agent.speed = 2;
                break;
            case ANIMATION.WALK:
                agent.speed = 6f;
                break;
        }

        playerModel.SetActive(false);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Player" || collider.gameObject.tag == "VrPlayer")
            startZombieEffect();
    }

    void startZombieEffect()
    {
        // playedOnce makes the walk-by happen at most once per object life.
        if (!playerModel.GetActive() && !playedOnce)
        {
            playerModel.SetActive(true);
            playerAnimator.SetInteger("state", (int)animationForModel);
            agent.destination = destination.position;
            playedOnce = true;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Hides the model on arrival once the path is found; the 0.01 threshold counts as reached.
        if (playerModel.GetActive() && !agent.pathPending && agent.remainingDistance < 0.01f)
            playerModel.SetActive(false);
    }
}
