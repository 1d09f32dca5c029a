/*
 * Steps a puppet through a list of positions over a set time once an activation event gives that
 * time. Each move shows the pose with the same index, plays a random movement sound and, while a
 * player is inside the sphere trigger, sends the darkness event again so it follows the puppet.
 * After the last move it plays the final sentence and stops updating.
 */
using Assets.Scripts.Managers.EventManager;
using Assets.Scripts.Managers.Model;
using Assets.Scripts.Models;
using UnityEngine;

public class TheaterPuppetView : MonoBehaviour
{
    public Transform[] positions;
    public GameObject[] poses;
    public AudioClip[] movementSounds;
    public AudioClip lastSentenceAudio;

    private float totalTime;
    private float timeLeft;
    private float step;
    private float nextTransitionOn;
    private int currentIndex;
    private bool puppetActive;
    private AudioSource audioSource;
    private OptionsModel optionsModel;
    private SphereCollider sphereCollider;
    private Collider playerCollider;

    private void Start()
    {
        EventManager.StartListening("THEATER_PUZZLE_ACTIVATE_THEATER_PUPPET", OnPuppetActivated);

        audioSource = GetComponent<AudioSource>();
        optionsModel = (OptionsModel)ModelManager.instance.GetModel("OptionsModel");
        sphereCollider = GetComponent<SphereCollider>();
    }

    private void OnDestroy()
    {
        EventManager.StopListening("THEATER_PUZZLE_ACTIVATE_THEATER_PUPPET", OnPuppetActivated);
    }

    private void Update()
    {
        if (!puppetActive)
        {
            return;
        }

        // One transition at most happens per frame, so a very long frame delays the later moves
        // rather than skipping them.
        timeLeft -= Time.deltaTime;

        if (timeLeft <= nextTransitionOn)
        {
            currentIndex++;

            // Example: totalTime 10 with 5 positions gives a step of 2. Index 1 comes at 8 s left,
            // 2 at 6, 3 at 4 and 4 at 2, which is Length-1 and ends the run with 2 s still unused.
            if(currentIndex >= (positions.Length - 1))
            {
                SetPuppetToIndex(currentIndex);
                audioSource.volume = optionsModel.GetSoundFXVolume();
                // SetPuppetToIndex has just started a movement sound, and this clip replaces it.
                audioSource.clip = lastSentenceAudio;
                audioSource.Play();
                puppetActive = false;
                return;
            }

            SetPuppetToIndex(currentIndex);
            nextTransitionOn -= step;
        }
    }

    private void OnPuppetActivated(object[] arg0)
    {
        totalTime = (float)arg0[0];
        timeLeft = totalTime;
        // The time is split by the full position count even though the last move happens one step
        // early, as in the example above.
        step = (totalTime / positions.Length);
        nextTransitionOn = timeLeft - step;
        currentIndex = 0;
        SetPuppetToIndex(0);
        puppetActive = true;
    }

    private void SetPuppetToIndex(int positionIndex)
    {
        for (int i = 0; i < poses.Length; i++)
        {
            poses[i].SetActive(i == positionIndex);
            // All poses move to the new position, not only the active one.
            poses[i].transform.position = positions[positionIndex].position;
        }
        transform.position = positions[positionIndex].position;
        audioSource.clip = movementSounds[Random.Range(0, movementSounds.Length)];
        audioSource.Play();

        // The sphere radius is passed so the listener can size the darkness area around the new
        // position.
        if (playerCollider != null)
        {
            EventManager.TriggerEvent("THEATER_PUZZLE_TOGGLE_PUPPET_DARKNESS", true, transform.position, sphereCollider.radius);
        }
    }

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Player" || coll.tag == "VrPlayer")
        {
            playerCollider = coll;
            EventManager.TriggerEvent("THEATER_PUZZLE_TOGGLE_PUPPET_DARKNESS", true, transform.position, sphereCollider.radius);
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        if (coll.tag == "Player" || coll.tag == "VrPlayer")
        {
            playerCollider = null;
            EventManager.TriggerEvent("THEATER_PUZZLE_TOGGLE_PUPPET_DARKNESS", false, transform.position, sphereCollider.radius);
        }
    }
}
