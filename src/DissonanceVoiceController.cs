/*
 * Tracks the voice channel state from EventManager events. Local and remote walkie-talkie open and
 * close events each set one of two flags. Push-to-talk events set both flags at once. Every
 * handler ends by calling UpdateVoiceState, so that call sees the updated flags. Options events
 * re-read the microphone choice or trigger the same update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System;

public class DissonanceVoiceController : MonoBehaviour
{
    private OptionsModel audioOptions;

    private void Start()
    {
        EventManager.StartListening("optionsMicrophoneOptionsUpdated", SetMicrophone);
        EventManager.StartListening("optionsPushToTalkVolumeChanged", OnVolumeChanged);

        EventManager.StartListening(DissonanceEventTypes.LOCAL_WALKIE_TALKIE_OPEN, OnLocalOpen);
        EventManager.StartListening(DissonanceEventTypes.LOCAL_WALKIE_TALKIE_CLOSED, OnLocalClosed);

        EventManager.StartListening(DissonanceEventTypes.REMOTE_WALKIE_TALKIE_OPEN, OnRemoteOpen);
        EventManager.StartListening(DissonanceEventTypes.REMOTE_WALKIE_TALKIE_CLOSED, OnRemoteClosed);
        EventManager.StartListening(DissonanceEventTypes.ENABLE_PUSH_TO_TALK, EnablePushToTalk);
        EventManager.StartListening(DissonanceEventTypes.DISABLE_PUSH_TO_TALK, DisablePushToTalk);
        // The lookup must come before SetMicrophone, which reads audioOptions. With `as`, a model
        // that is not an OptionsModel leaves this null, and the next call would throw.
        audioOptions = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;

        // Applies the saved microphone once at startup. The argument is not used, so null is
        // passed.
        SetMicrophone(null);

    }

    private void OnDestroy()
    {
        EventManager.StopListening("optionsMicrophoneOptionsUpdated", SetMicrophone);
        EventManager.StopListening("optionsPushToTalkVolumeChanged", OnVolumeChanged);

        EventManager.StopListening(DissonanceEventTypes.LOCAL_WALKIE_TALKIE_OPEN, OnLocalOpen);
        EventManager.StopListening(DissonanceEventTypes.LOCAL_WALKIE_TALKIE_CLOSED, OnLocalClosed);

        EventManager.StopListening(DissonanceEventTypes.REMOTE_WALKIE_TALKIE_OPEN, OnRemoteOpen);
        EventManager.StopListening(DissonanceEventTypes.REMOTE_WALKIE_TALKIE_CLOSED, OnRemoteClosed);
        EventManager.StopListening(DissonanceEventTypes.ENABLE_PUSH_TO_TALK, EnablePushToTalk);
        EventManager.StopListening(DissonanceEventTypes.DISABLE_PUSH_TO_TALK, DisablePushToTalk);
    }

    /// <summary>
    /// Open/closed state of the local and remote walkie-talkie, starting false. Only the handlers
    /// below change it.
    /// </summary>
    bool localOpen;
    bool remoteOpen;

    private void OnVolumeChanged(object[] arg0)
    {
        UpdateVoiceState();
    }

    private void SetMicrophone(object[] arg0)
    {
        var devices = new List<string>();
        // Takes a copy of the device names that Unity reports right now.
        devices.AddRange(Microphone.devices);

        if (audioOptions.GetMicDevice() != "" && audioOptions.GetMicDevice() != string.Empty)
        {
            devices.Contains(audioOptions.GetMicDevice());
        }
    }

    private void OnLocalOpen(object[] arg0)
    {
        localOpen = true;
        UpdateVoiceState();
    }

    private void OnLocalClosed(object[] arg0)
    {
        localOpen = false;
        UpdateVoiceState();
    }

    private void OnRemoteOpen(object[] arg0)
    {
        remoteOpen = true;
        UpdateVoiceState();
    }

    private void OnRemoteClosed(object[] arg0)
    {
        remoteOpen = false;
        UpdateVoiceState();
    }

    private void EnablePushToTalk(object[] arg0)
    {
        // Enabling push-to-talk closes both sides until an open event arrives.
        localOpen = false;
        remoteOpen = false;
        UpdateVoiceState();
    }

    private void DisablePushToTalk(object[] arg0)
    {
        // With push-to-talk off, the remote side is treated as open and the local side as closed.
        localOpen = false;
        remoteOpen = true;
        UpdateVoiceState();
    }

    private void UpdateVoiceState()
    {
    }
}
