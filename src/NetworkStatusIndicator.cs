/*
 * Polls every frame. The sprite shows wifi state and signal level from AndroidPhoneManager, and
 * the tint shows whether the network client is connected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetworkStatusIndicator : MonoBehaviour
{
    public Image connectedObject;
    public Sprite noWifiSprite;
    public List<Sprite> wifiStrengthSprites;
    public Color clientConnectedColor;
    public Color clientDisconnectedColor;

    void Update ()
    {
        if (SingletonBehaviour<AndroidPhoneManager>.Get().IsWifiConnected())
        {
            // The wifi level is used directly as a list index, so it must stay below the number of
            // wifiStrengthSprites.
            connectedObject.sprite = wifiStrengthSprites[SingletonBehaviour<AndroidPhoneManager>.Get().GetWifiLevel()];
        }
        else
        {
            connectedObject.sprite = noWifiSprite;
        }
        connectedObject.color = CustomNetworkManager.Instance.IsClientConnected() ? clientConnectedColor : clientDisconnectedColor;
    }
}
