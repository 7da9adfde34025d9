/*
 * Polls the attached AudioSource each frame, telling an optional listener about start, progress
 * and stop, then passes itself to Pool.put.
 */
using UnityEngine;

public class SFXMonitor : MonoBehaviour {
	public ISFXListener listener;

	private bool started, ended;
	private AudioSource source;

	/// <summary>
	/// Reset here so that a reused instance reports its start and end again.
	/// </summary>
	void OnEnable() {
		started = false;
		ended = false;
	}

	void Awake() {
		source = GetComponent<AudioSource>();
	}

	void Update() {
		if(!GetComponent<AudioSource>().isPlaying) {
			// This keeps the end callback and Pool.put to once per playback.
			if(ended)
				return;

			ended = true;
			if(listener != null)
				listener.OnSFXEnd(source);
			Pool.put(this);
		}
		else {
			if(listener != null) {
				if(!started) {
					listener.OnSFXStart(source);
					started = true;
				}
				listener.OnSFXUpdate(source, source.time);
			}
		}
	}
}
