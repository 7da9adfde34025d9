/*
 * Toggles this object's own request on the shared, counted torch.
 */
using UnityEngine;

public class TorchToggler : MonoBehaviour {
	public bool torchEnabled;

	public void ToggleTorch () {
		torchEnabled = !torchEnabled;
		ARFlashlightManager.Get ().SetTorchEnabled (torchEnabled);
	}
}
