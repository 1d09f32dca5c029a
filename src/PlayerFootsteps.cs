/*
 * Plays a footstep clip for the surface the CharacterController touches, chosen from the hit
 * object's tag and the controller's speed. OnControllerColliderHit tests a walk band and a run
 * band for each surface, and the first match plays a random clip from that surface's array and
 * starts WaitForFootSteps. The step flag that the coroutine clears blocks further steps until the
 * step length has passed, so steps come at a steady rate instead of on every contact. Volume is
 * read from the options model at Start and follows the SFX volume event after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour
{
    /// <summary>
    /// Each array needs at least one clip: Random.Range(0, 0) returns 0, and indexing an empty
    /// array throws.
    /// </summary>
    public AudioClip[] carpet;
    public AudioClip[] stone;
    public AudioClip[] wood;
    public AudioClip[] snow;
    public AudioClip[] grass;
    public AudioClip[] water;

    /// <summary>
    /// Seconds the step flag stays off after a step played by the walk helpers; the run value
    /// applies to the run helpers.
    /// </summary>
    public float audioStepLengthWalk = 0.45f;
    public float audioStepLengthRun = 0.25f;
    /// <summary>
    /// True when another step may play. It turns false as soon as StartCoroutine is called, because
    /// the coroutine runs up to its first yield at once.
    /// </summary>
    bool step = true;
    CharacterController controller;
    AudioSource ausdioSource;
    OptionsModel optionsModel;

    private void Start()
    {
        EventManager.StartListening("optionsSFXVolumeChanged", UpdateVolume);
        controller = GetComponent<CharacterController>();
        ausdioSource = GetComponent<AudioSource>();
        optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        // Sets the starting volume from the stored options; UpdateVolume takes over on each later
        // change.
        ausdioSource.volume = optionsModel.GetSoundFXVolume();
    }

    private void OnDestroy()
    {
        EventManager.StopListening("optionsSFXVolumeChanged", UpdateVolume);
    }

    private void UpdateVolume(object[] value)
    {
        // value[0] must be a float volume.
        ausdioSource.volume = (float)value[0];
    }

    /// <summary>
    /// Called while the controller moves and touches colliders. The walk band is a speed above 5
    /// and below 7, and the run band is above 8. From 7 to 8, or at 5 or less, no step plays on
    /// these surfaces, while water sounds at any speed above 2. Example: grounded at 6 on a
    /// Wood-tagged floor, every block before the Wood walk block fails on its tag, and WalkOnWood
    /// plays.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    // Untagged colliders use the stone clips.
                    if (hit.gameObject.tag == "Untagged" && step == true)
                    {
                        WalkOnStone();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude > 8)
            {
                // Every branch also needs step; while a step is still timing out, all of them fall
                // through and nothing plays.
                if ( step == true)
                {
                    if (hit.gameObject.tag == "Untagged")
                    {
                        RunOnStone();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    if (hit.gameObject.tag == "Carpet" && step == true)
                    {
                        WalkOnCarpet();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude > 8)
            {
                if (step == true)
                {
                    if (hit.gameObject.tag == "Carpet")
                    {
                        RunOnCarpet();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    if (hit.gameObject.tag == "Wood" && step == true)
                    {
                        WalkOnWood();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude > 8)
            {
                if (step == true)
                {
                    if (hit.gameObject.tag == "Wood")
                    {
                        RunOnWood();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    if (hit.gameObject.tag == "Snow" && step == true)
                    {
                        WalkOnSnow();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude > 8)
            {
                if (step == true)
                {
                    if (hit.gameObject.tag == "Snow")
                    {
                        RunOnSnow();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    if (hit.gameObject.tag == "Grass" && step == true)
                    {
                        WalkOnGrass();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude > 8)
            {
                if (step == true)
                {
                    if (hit.gameObject.tag == "Grass")
                    {
                        RunOnGrass();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    if (hit.gameObject.tag == "Stone" && step == true)
                    {
                        WalkOnStone();
                        return;
                    }
                }
            }
        }

        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude > 8)
            {
                if (step == true)
                {
                    if (hit.gameObject.tag == "Stone")
                    {
                        RunOnStone();
                        return;
                    }
                }
            }
        }

        // The run band lies inside the walk band (above 2), so it is tested first; a played step
        // blocks the walk branch below.
        if (controller.isGrounded)
        {
            if (controller.velocity.magnitude < 7)
            {
                if (controller.velocity.magnitude > 5)
                {
                    if (hit.gameObject.tag == "Water" && step == true)
                    {
                        RunInWater();
                    }
                }
            }
        }
        if (controller.isGrounded)
        {
            // Above 8 the block above is skipped, so fast movement in water plays here with the
            // walk step length; speeds above 2 and up to 5 also end here.
            if (controller.velocity.magnitude > 2)
            {
                if (step == true)
                {
                    if (hit.gameObject.tag == "Water")
                    {
                        WalkInWater();
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds step false for stepsLength seconds of scaled time, since WaitForSeconds follows
    /// Time.timeScale.
    /// </summary>
    IEnumerator WaitForFootSteps(float stepsLength)
    {
        step = false;
        yield return new WaitForSeconds(stepsLength);
        step = true;
    }

    void WalkOnStone()
    {
        // Random.Range with integer arguments excludes the upper bound, so the index runs from 0
        // to Length minus 1.
        ausdioSource.clip = stone[Random.Range(0, stone.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthWalk));
    }

    void RunOnStone()
    {
        ausdioSource.clip = stone[Random.Range(0, stone.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthRun));
    }

    void WalkOnCarpet()
    {
        ausdioSource.clip = carpet[Random.Range(0, carpet.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthWalk));
    }

    void RunOnCarpet()
    {
        ausdioSource.clip = carpet[Random.Range(0, carpet.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthRun));
    }

    void WalkOnWood()
    {
        ausdioSource.clip = wood[Random.Range(0, wood.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthWalk));
    }

    void RunOnWood()
    {
        ausdioSource.clip = wood[Random.Range(0, wood.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthRun));
    }

    void WalkOnSnow()
    {
        ausdioSource.clip = snow[Random.Range(0, snow.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthWalk));
    }

    void RunOnSnow()
    {
        ausdioSource.clip = snow[Random.Range(0, snow.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthRun));
    }

    void WalkOnGrass()
    {
        ausdioSource.clip = grass[Random.Range(0, grass.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthWalk));
    }

    void RunOnGrass()
    {
        ausdioSource.clip = grass[Random.Range(0, grass.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthRun));
    }

    void WalkInWater()
    {
        ausdioSource.clip = water[Random.Range(0, water.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthWalk));
    }

    /// <summary>
    /// Used for the 5 to 7 band in water, with the shorter run step length.
    /// </summary>
    void RunInWater()
    {
        ausdioSource.clip = water[Random.Range(0, water.Length)];
        ausdioSource.Play();
        StartCoroutine(WaitForFootSteps(audioStepLengthRun));
    }
}
