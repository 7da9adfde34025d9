using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

#if UNITY_EDITOR
using UnityEditor;
using System.Linq;
#else
using System;
#endif
//This extension has a lot to do with spritesheets, and mainly some neat things I've used for file formatting

public static class EditorExtension {
    public static Sprite[] GetSpritesFromSheet(string assetName, string fileName) {

#if UNITY_EDITOR
        //If the sheet exists (e.sg, the string === 'ace') then return all the sprites in the asset(e.g, ace_front_01, ace_front_02, ...ect.)
        return AssetDatabase.LoadAllAssetsAtPath(GeneralData.ASSET_PATH + fileName).OfType<Sprite>().Where(spr => spr.name.Contains(assetName)).ToArray();
#else
        return null;
#endif
        //Load all sprites within the asset path, which fileName can be e.g. "Assets/Sprites" or "Sprites" or whatever folder of assets
        //select the sprites and within that selection, the sprites that are named after it
    }

    //Optimize textures for atlases
    public static void SetReadability(this Texture2D texture, bool readable) {
#if UNITY_EDITOR
        string path = AssetDatabase.GetAssetPath(texture);
        TextureImporter ti = AssetImporter.GetAtPath(path) as TextureImporter;
        ti.isReadable = readable;
        AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceUpdate);
#endif
    }

    public static void ResizeImported(this Texture2D texture, int maxTextureSize) {
#if UNITY_EDITOR
        string path = AssetDatabase.GetAssetPath(texture);
        TextureImporter ti = AssetImporter.GetAtPath(path) as TextureImporter;
        ti.maxTextureSize = maxTextureSize;
        AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceUpdate);
#endif
    }

    public static void SetAtlas(this Texture2D texture, string atlasName) {
#if UNITY_EDITOR
        string path = AssetDatabase.GetAssetPath(texture);

        SerializedObject soTI = new SerializedObject(AssetImporter.GetAtPath(path));
        SerializedProperty spAtlasTag = soTI.FindProperty("m_SpritePackingTag");
        spAtlasTag.stringValue = atlasName;
        soTI.ApplyModifiedProperties();

        AssetDatabase.ImportAsset(path, ImportAssetOptions.ForceUpdate);
#endif
    }

    public static List<Color> GetResizedColors(this Texture2D texture, int width, int height) {

        List<Color> reducedColor = new List<Color>();

        float stepW = 1f / width;
        float stepH = 1f / height;

        float halfStepH = stepH / 2;
        float halfStepW = stepW / 2;

        //Scale the image down
        for (float y = halfStepH; y < 1; y += stepH) {
            for (float x = halfStepW; x < 1; x += stepW) {
                reducedColor.Add(texture.GetPixelBilinear(x, y));
            }
        }

        return reducedColor;
    }
}
