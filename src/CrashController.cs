/*
 * Exhausts memory to bring the application down. Each loop pass builds a 4096 by 4096 white
 * texture and keeps its pixel array in a list. That array is 16,777,216 Colors of 16 bytes, about
 * 256 MiB per pass, and the texture is assigned to a new copy of the prefab.
 */
using UnityEngine;
using System.Collections.Generic;
public class CrashController : MonoBehaviour
{
    public GameObject somePrefabWithAMeshRenderer;

    public void CrashApplication()
    {
        List<Color[]> texturesPleaseKillDeviceCrashPlease = new List<Color[]>();

        // The loop has no exit; it runs until an allocation fails or the process ends, so
        // CrashApplication never returns.
        while (true)
        {
            //Add tons of stuff to memory - Creates a 4096x4096 texture
            Texture2D textureNew = new Texture2D(4096, 4096, TextureFormat.ARGB32, true);

            Color[] pixels = new Color[4096 * 4096];

            //Set color to white
            for (int px = 0; px < pixels.Length; px++)
            {
                pixels[px] = new Color(1, 1, 1);
            }

            textureNew.SetPixels(pixels);

            //Update the texture
            textureNew.Apply();

            //Thank you GC
            texturesPleaseKillDeviceCrashPlease.Add(pixels);

            //Create and activate game object
            GameObject go = Instantiate(somePrefabWithAMeshRenderer);

            MeshRenderer meshRendererObject = go.GetComponent<MeshRenderer>();

            meshRendererObject.material.mainTexture = textureNew;
        }
    }
}
