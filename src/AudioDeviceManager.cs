/*
 * Keeps one selected output index across every registered ControlledAudioSourceOutputDevice and
 * shares that choice with other players by device name. The first output to register supplies the
 * device list. A change reaches all outputs, raises SelectedAudioDeviceChanged and is broadcast on
 * the server. Incoming messages apply only when they carry this device's unique identifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

public class AudioDeviceManager : SingletonBehaviour<AudioDeviceManager> {

	// The audio device IDX we select.
	public IntEvent SelectedAudioDeviceChanged;
	public UnityEvent AvailableDevicesUpdated;

	// The available audio devices
	public List<string> availableDevices;
	public int selectedOutputDeviceIdx;
	[ReadOnly]
	public int registeredDevices;
	
	// All of our registered output devices.
	private List<ControlledAudioSourceOutputDevice> outputDevices = new List<ControlledAudioSourceOutputDevice>();
	
	public void RegisterControllerAudioSourceOutputDevice(ControlledAudioSourceOutputDevice outputDevice) {
		// Only the first registration fills availableDevices, notifies listeners and broadcasts
		// the current selection. Later ones just receive the current index.
		if (outputDevices.Count == 0) {
			availableDevices = outputDevice.AvailableOutputs();
			if (AvailableDevicesUpdated != null) {
				AvailableDevicesUpdated.Invoke();
			}
			SendAudioDeviceSelectedMessage();
		}
		outputDevices.Add(outputDevice);
		outputDevice.SetOutput(selectedOutputDeviceIdx);
		registeredDevices = outputDevices.Count;
	}

	public void SetAudioDevice(int audioDeviceIdx) {
		Debug.Log("Setting audio output device to " + audioDeviceIdx);
		// Re-selecting the current index does nothing, so events and messages fire only on a
		// change.
		if (selectedOutputDeviceIdx != audioDeviceIdx) {
			outputDevices.ForEach(a => {
				try {
					// Outputs that are not ready are skipped, and a failing output is logged
					// without stopping the rest.
					if (a.ready) {
						a.SetOutput(audioDeviceIdx);
					}
				} catch (Exception e) {
					Debug.LogError("Error while setting output device for " + a.gameObject.name + ", continuing: " + e);
				}
			});
			selectedOutputDeviceIdx = audioDeviceIdx;
			if (SelectedAudioDeviceChanged != null) {
				SelectedAudioDeviceChanged.Invoke(audioDeviceIdx);
			}
			if (CustomNetworkManager.Instance.IsServer) {
				SendAudioDeviceSelectedMessage();
			}
		}
	}

	private void SendAudioDeviceSelectedMessage() {
		// Sends the name at the selected index, e.g. index 1 of [A, B] sends B.
		if (availableDevices != null && availableDevices.Count > selectedOutputDeviceIdx) {
			SingletonBehaviour<NetworkMessageManager>.Get().SendToAll(new AudioDeviceSelectedMessage(availableDevices[selectedOutputDeviceIdx], SystemInfo.deviceUniqueIdentifier));
		}
	}

	private void OnAudioDeviceSelectedMessage(AudioDeviceSelectedMessage audioDeviceSelectedMessage, int connId) {
		if (audioDeviceSelectedMessage.deviceUniqueIdentifier == SystemInfo.deviceUniqueIdentifier && availableDevices != null) {
			// The received name is mapped back to an index in this device's own list; a name it lacks is ignored.
			int audioDeviceIdx = availableDevices.IndexOf(audioDeviceSelectedMessage.audioDeviceName);
			if (audioDeviceIdx >= 0) {
				SetAudioDevice(audioDeviceIdx);
			}
		}
	}

	protected override void OnInitialize() {
		SingletonBehaviour<NetworkMessageManager>.Get().OnClientAudioDeviceSelectedMessage.AddListener(OnAudioDeviceSelectedMessage);
	}

	protected override void OnEnabling() {
	}

	protected override void OnDestroying() {
	}
}
