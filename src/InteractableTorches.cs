using UnityEngine;

/// <summary>
/// Toggles flame particles and light. OnInteraction changes only this local copy and makes no RPC.
/// </summary>
public class InteractableTorches : MonoBehaviour, IInteractable
{
     public GameObject particles;
     public GameObject torchLight;

     public bool isOn;

     public float interactionDistance;
     public string useIndicator;

     void Awake()
     {
          // The starting state comes from isOn as set in the inspector.
          particles.SetActive(isOn);
          torchLight.SetActive(isOn);
     }

     public float GetInteractDistance()
     {
          return interactionDistance;
     }

     public string GetUseIndicator()
     {
          return useIndicator;
     }

     public bool IsInteractable()
     {
          // Torches can always be used, unlike pickups.
          return true;
     }

     public void OnInteraction(int playerPhotonId)
     {
          // The sound is chosen from the state before the toggle: it plays the extinguish sound if
          // the torch was lit.
          if (isOn)
          {
               OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.EXTINGUISH_TORCH, transform.position);
          }
          else
          {
               OneShotAudioManager.instance.PlaySound(SoundEffectTypes.instance.LIT_TORCH, transform.position);
          }
          isOn = !isOn;
          particles.SetActive(isOn);
          torchLight.SetActive(isOn);
     }

     public void OnPointedAt()
     {
     }

     public void OnPointedAtLeave()
     {
     }
}
