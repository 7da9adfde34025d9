/*
 * Draws each finished camera frame to the output through material mat.
 */
using UnityEngine;

public class RetroScreen : MonoBehaviour
{
    public Material mat;
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // The frame reaches the screen only through this write to dest.
        Graphics.Blit(src, dest, mat);
    }

}
