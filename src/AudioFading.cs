using System.Collections;
using UnityEngine;

/// <summary>
/// Fades for an AudioSource, run with StartCoroutine. Each step is taken once per frame.
/// </summary>
public static class AudioFading
{
    /// <summary>
    /// Starts playback at volume 0 and raises it to the volume the source had before the call. It
    /// stops where something else sets the volume meanwhile: an option change or a later fade.
    /// </summary>
    public static IEnumerator FadeIn(AudioSource audioSource, float seconds)
    {
        float targetVolume = audioSource.volume;
        audioSource.volume = seconds > 0f ? 0f : targetVolume;
        audioSource.Play();

        while (audioSource.volume < targetVolume)
        {
            float volume = Mathf.MoveTowards(audioSource.volume, targetVolume, targetVolume * Time.deltaTime / seconds);
            audioSource.volume = volume;
            yield return null;
            if (audioSource.volume != volume) yield break;
        }
    }

    /// <summary>
    /// Lowers the volume to 0 over the given seconds, then stops playback.
    /// </summary>
    public static IEnumerator FadeOut(AudioSource audioSource, float seconds)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0f && seconds > 0f)
        {
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, 0f, startVolume * Time.deltaTime / seconds);
            yield return null;
        }
        audioSource.volume = 0f;
        audioSource.Stop();
    }
}
