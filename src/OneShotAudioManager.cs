/*
 * Keeps a single static instance that plays sound effects at world positions and spawns positioned
 * AudioSources from a prefab loaded from Resources.
 */
using System;
using UnityEngine;
using Object = System.Object;

public class OneShotAudioManager : MonoBehaviour
{
    public static OneShotAudioManager instance;

    private OptionsModel audioModel;

    private void Awake()
    {
        // The first instance to wake claims the static slot; any later instance destroys its whole
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }
    }
    
    void Start()
    {
        audioModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
    }

    public void PlaySound(AudioClip clip, Vector3 position)
    {
        // Reads the volume through the static instance, whichever object the call is made on, so
        // that instance's Start must already have run.
        AudioSource.PlayClipAtPoint(clip, position, instance.audioModel.GetSoundFXVolume());
    }

    public AudioSource CreateAudioSourceOnLocation(AudioClip audioClip, Vector3 position, GameObject parentObject)
    {
        // The source comes back with its clip set but not playing, so the caller must start it.
        var audioSourceObject = (GameObject) Instantiate(Resources.Load("Prefabs/AudioSourcePrefab"), position, Quaternion.identity);

        if (parentObject != null)
            audioSourceObject.transform.parent = parentObject.transform;

        var audioSource = audioSourceObject.GetComponent<AudioSource>();
        
        audioSource.clip = audioClip;
        
        return audioSource;
    }
}
