/*
 * Shows a confirmation label for a few seconds when a scanned tag's text matches the expected test
 * content.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// Provides a method for Android to call to pass the scanned TAG string back to Unity
public class NFCTesterManager : SingletonBehaviour<AndroidPhoneManager> {

    public GameObject nfcScannerWorksLabel;
    public string expectedNfcContent = "DortezaNFCTestTag";
    public float nfcScannerWorksLabelShowTime = 2f;

    /// <summary>
    /// Content that is not exactly expectedNfcContent is ignored. Each match starts its own
    /// coroutine, so when scans overlap the earlier one can hide the label early.
    /// </summary>
    public void OnNfcDetected(string nfcContent)
    {
        if(nfcContent == expectedNfcContent)
        {
            StartCoroutine(ShowNfcScannerWorksLabel());
        }
    }

    public IEnumerator ShowNfcScannerWorksLabel()
    {
        nfcScannerWorksLabel.SetActive(true);
        yield return new WaitForSeconds(nfcScannerWorksLabelShowTime);
        nfcScannerWorksLabel.SetActive(false);
    }

    protected override void OnDestroying()
    {
    }

    protected override void OnEnabling()
    {
    }

    protected override void OnInitialize()
    {
    }
}
