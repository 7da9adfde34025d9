using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PhotoPreviewController : MonoBehaviour
{
    public Image image;
    public Button openPhotoButton;
    public LoadingBar loadingBar;
    public string storagePath;

    public void SetPhoto(Sprite sprite)
    {
        image.gameObject.SetActive(true);
        openPhotoButton.gameObject.SetActive(true);
        loadingBar.gameObject.SetActive(false);

        this.image.sprite = sprite;
    }

    public void OpenPhotoExternal()
    {
        Application.OpenURL(storagePath);
    }

    internal void SetProgress(float completeness)
    {
        loadingBar.progress = completeness;
    }
}
