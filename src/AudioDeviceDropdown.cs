/*
 * Mirrors AudioDeviceManager's device list and selected index in a Dropdown whenever its two
 * handler methods are called.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class AudioDeviceDropdown : MonoBehaviour {
	public Dropdown dropdown;
	private bool ready;

	private void Awake() {
		if (dropdown == null) {
			dropdown = GetComponent<Dropdown>();
		}
		// Both handlers do nothing until this runs, so calls arriving before Awake are ignored.
		ready = true;
	}

	public void OnAvailableDevicesUpdated() {
		if (!ready) {
			return;
		}
		PopulateDropdown();
	}

	public void OnSelectedAudioDeviceChanged(int deviceIdx) {
		if (!ready) {
			return;
		}
		dropdown.value = deviceIdx;
	}

	private void PopulateDropdown() {
		var availableDevices = AudioDeviceManager.Get().availableDevices;
		dropdown.ClearOptions();
		// Options are rebuilt from scratch, and the value is then reapplied to match the manager.
		dropdown.AddOptions(availableDevices.Select(a => new Dropdown.OptionData(a)).ToList());
		dropdown.value = AudioDeviceManager.Get().selectedOutputDeviceIdx;
	}

}
