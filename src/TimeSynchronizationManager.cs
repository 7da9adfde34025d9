/*
 * On the server only, broadcasts the current time to all clients through SyncTimeManager every
 * syncTimeout seconds, so each client's extrapolated clock is corrected repeatedly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TimeSynchronizationManager : NetworkBehaviour
{
    public float syncTimeout = 2;
    
    public void Start()
    {
        if (isServer)
        {
            StartCoroutine(TimeSync());
        }
    }

    private IEnumerator TimeSync()
    {
        while (true)
        {
            SyncTimeManager.Instance.SendTimeToAll();
            yield return new WaitForSeconds(syncTimeout);
        }
    }
}
