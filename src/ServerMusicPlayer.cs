/*
 * Plays a server-side music playlist on two audio sources, starting entries once the escape
 * timer's remaining time reaches their trigger, chaining entries one into another, and fading out
 * the old track when a new one starts over it. Room start calls PlayMusic, and completion, failure
 * and reset stop and reset it. Each frame Update eases the source volumes toward their targets,
 * then starts newly due entries and advances finished ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerMusicPlayer : SingletonBehaviour<ServerMusicPlayer>, IEscapeRoomCore {
	[Serializable]
	public class PlaylistItem {
		public AudioClip music;
		public bool instantPlay;
		public bool loop;
		public float timeTrigger;
		public float playNextAfterSeconds;
		public int itemToPlayAfter = -1;
		public bool triggered;

		public bool HasNextItem () {
			return itemToPlayAfter >= 0;
		}
	}

	public AudioSource audioPlayer1, audioPlayer2;
	[ReadOnly]
	public int activePlayer;

	[ReadOnly]
	public float fadePlayer1, fadePlayer2;

	public float volumeNormal, volumeLowered;
	[Unit ("s")]
	public float fadeDuration;

	public bool playing;
	[ReadOnly]
	public int currentPlaylistItemIndex;
	public List<PlaylistItem> playlist = new List<PlaylistItem>();

	protected override void OnInitialize () {}
	protected override void OnEnabling () {}
	protected override void OnDestroying () {}

	public void OnEscapeRoomStart () {
		PlayMusic ();
	}

	public void OnEscapeRoomReset () {
		StopMusic ();
	}

	public void OnEscapeRoomPause () {
	}

	public void OnEscapeRoomFailed () {
		// technically we can just let the music continue playing, since we haven't really failed.
		// we're just waiting for the player to pause the game or restart it. but to be safe, stop the music anyway.
		StopMusic ();
	}

	public void OnEscapeRoomCompleted () {
		StopMusic ();
	}

	void ResetMusic () {
		foreach (var item in playlist) {
			item.triggered = false;
		}
		currentPlaylistItemIndex = 0;
		fadePlayer1 = 1f;
		fadePlayer2 = 1f;
		audioPlayer1.Stop ();
		audioPlayer2.Stop ();
		playing = false;
	}

	public void StopMusic () {
		ResetMusic ();
	}

	int FindUntriggered () {
		// Time left falls as the room runs, so an entry is due once time left drops to its
		// timeTrigger: with 600 s left, a trigger of 600 qualifies and one of 300 does not. The
		// first due entry in list order wins.
		var time = TimeManager.Get ().GetModifiedTimeLeft ();
		for (int i = 0; i < playlist.Count; i++) {
			var item = playlist[i];
			if (!item.triggered && item.timeTrigger >= time) { // start chronologically at beginning
				return i;
			}
		}
		return -1;
	}

	public void PlayMusic () {
		if (!playing) {
			playing = true;
			currentPlaylistItemIndex = FindUntriggered ();
			Play (currentPlaylistItemIndex);
		}
	}

	void Play (int playlistItemIndex) {
		StopAllCoroutines ();

		currentPlaylistItemIndex = playlistItemIndex;
		// With nothing due, playing stays true and UpdatePlay keeps polling until an entry becomes
		// due.
		if (currentPlaylistItemIndex < 0)
			return;
		
		var playlistItem = playlist[playlistItemIndex];
		playlistItem.triggered = true;
		if (playlistItem.instantPlay || (!audioPlayer1.isPlaying && !audioPlayer2.isPlaying)) {
			audioPlayer1.clip = playlistItem.music;
			audioPlayer1.loop = playlistItem.loop;
			audioPlayer1.Play ();
			audioPlayer2.Stop ();
			fadePlayer1 = 1f;
			fadePlayer2 = 0f;
		} else {
			// The source that is sounding moves to the second slot along with its fade factor, and
			// the new clip starts on the first.
			CodeUtils.Swap (ref audioPlayer1, ref audioPlayer2);
			CodeUtils.Swap (ref fadePlayer1, ref fadePlayer2);
			audioPlayer1.clip = playlistItem.music;
			audioPlayer1.loop = playlistItem.loop;
			audioPlayer1.Play ();
			fadePlayer1 = 0f;
			fadePlayer2 = 1f;

			StartCoroutine (performFadeSequence ());
		}
	}

	IEnumerator performFadeSequence () {
		var fadeTime = fadeDuration;
		while (fadeTime > 0) {
			var percent = fadeTime / fadeDuration;

			// This first step runs inside StartCoroutine, so the 0 that Play set for the new
			// source is replaced at once and only the old source fades, to 0.75 after 0.5 s of a 2
			// s fade.
			fadePlayer1 = 1f;
			fadePlayer2 = percent;

			yield return null;
			fadeTime -= Time.deltaTime;
		}

		fadePlayer1 = 1f;
		fadePlayer2 = 0f;
	}

	void Next () {
		if (currentPlaylistItemIndex < 0) return;

		var playlistItem = playlist[currentPlaylistItemIndex];
		if (playlistItem.HasNextItem ()) {
			Play (playlistItem.itemToPlayAfter);
		} else
			StopMusic ();
	}

	void UpdateVolume () {
		float p1volume = volumeNormal * fadePlayer1, p2volume = volumeNormal * fadePlayer2;
		var videoPlayer = ServerVideoPlayer.Get ();
		if (videoPlayer.IsPlaying ()) {
			p1volume = volumeLowered * fadePlayer1;
			p2volume = volumeLowered * fadePlayer2;
		}

		if (!playing) {
			audioPlayer1.volume = p1volume;
			audioPlayer2.volume = p2volume;
		} else {
			// While playing, volumes ease toward their targets instead of jumping, which smooths
			// fades and the lowering while video plays.
			audioPlayer1.volume += (p1volume - audioPlayer1.volume) * 2f.safeDelta ();
			audioPlayer2.volume += (p2volume - audioPlayer2.volume) * 2f.safeDelta ();
		}
	}

	void UpdatePlay () {
		if (!playing)
			return;
		
		var index = FindUntriggered ();
		if (index >= 0)
			Play (index);
		if (currentPlaylistItemIndex < 0)
			return;

		var playlistItem = playlist[currentPlaylistItemIndex];
		// A looping entry keeps its source playing, so it reaches its successor through
		// playNextAfterSeconds rather than through the silence check below.
		if (playlistItem.HasNextItem () && playlistItem.playNextAfterSeconds != 0 && audioPlayer1.time >= playlistItem.playNextAfterSeconds) {
			Next ();
		} else if (!audioPlayer1.isPlaying && !audioPlayer2.isPlaying) // neither of them is still playing
			Next ();
	}

	void Update () {
		UpdateVolume ();
		UpdatePlay ();
	}
}
