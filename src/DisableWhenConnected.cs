using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class DisableWhenConnected : MonoBehaviour {
    public CustomNetworkDiscovery customDiscoveryManager;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {

        if(!customDiscoveryManager.waitingForConnection) {
            gameObject.SetActive(false);
        }
	}
}
