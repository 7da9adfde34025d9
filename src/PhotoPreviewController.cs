/*
 * Preview panel for one incoming photo. While parts arrive it shows a loading bar with the
 * received fraction. When the photo completes, it decodes the JPEG bytes into a sprite, shows it
 * with an open button, and tracks the photo's storage path for that button.
 */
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

    public void OnRetrievedPhotoPart(PhotoData photo)
    {
        image.gameObject.SetActive(false);
        openPhotoButton.gameObject.SetActive(false);
        loadingBar.gameObject.SetActive(true);

        SetProgress(photo.Completeness);
    }

    public void OnPhotoDataComplete(PhotoData photo)
    {
        // LoadImage replaces this placeholder size with the decoded image's size.
        var texture = new Texture2D(2, 2);
        texture.LoadImage(photo.RawData);
        SetPhoto(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));

        storagePath = photo.StoragePath;
        // The path may be set later, when the photo is saved, so later changes are followed.
        photo.StoragePathSet += (sender, args) => storagePath = photo.StoragePath;
    }
}
