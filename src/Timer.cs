/*
 * Counts down from countdownSeconds, computing time left from the time elapsed since startTime.
 */
using UnityEngine.Networking;

public class Timer : NetworkBehaviour {
    public float countdownSeconds;

    private float startTime;

	public float Timeleft {
		get {
			 return countdownSeconds - (UnityEngine.Time.time - startTime);
		}
	}

	// Use this for initialization
	void Start () {
		startTime = UnityEngine.Time.time;
    }
	
	// Update is called once per frame
	void Update () {
		if (!isServer) return;

        // On the server, each frame folds the elapsed time into countdownSeconds and restarts the
        // reference, so the field holds the remainder; elsewhere both fields stay as Start left
        // them.
        countdownSeconds = Timeleft;
        startTime = UnityEngine.Time.time;
	}

	public void ResetTimer ()
	{
		startTime = UnityEngine.Time.time;
	}
}
