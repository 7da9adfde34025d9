/*
 * Named screen resolution presets for desktop and mobile displays.
 */
using UnityEngine.Networking;

public enum ScreenResolutionType
{
	FullHD, HDReady, UltraHD3K, UltraHD4K,
	iPhone4, iPhone5, iPhone6, iPhone6Plus,
	iPad, iPadHR, iPadPro
}
