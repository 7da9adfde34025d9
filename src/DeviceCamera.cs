using System.Collections;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

public class DeviceCamera : MonoBehaviour
{
    WebCamTexture webcam;

	public RawImage rawImage;
	public RectTransform webcamTransform;
	public int	padding;
	public int height;

	// Use this for initialization
	IEnumerator Start()
	{
		int scale = 4;
		webcam = new WebCamTexture(1920 / scale, 1080 / scale);
		rawImage.texture = webcam;
		rawImage.texture.filterMode = FilterMode.Trilinear;
		webcam.Play();
		rawImage.color = Color.white;
		// Until the first frame arrives the webcam reports a placeholder size and rotation.
		while (!webcam.didUpdateThisFrame) yield return null;
		webcamTransform.localEulerAngles = new Vector3(0, 0, -1) * webcam.videoRotationAngle;
		webcamTransform.sizeDelta = new Vector2(webcam.width, webcam.height);
		webcamTransform.sizeDelta = webcamTransform.sizeDelta * ((height + padding) / webcamTransform.sizeDelta.y);
	}
}
