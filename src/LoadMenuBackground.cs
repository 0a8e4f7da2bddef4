/*
 * Loads menu.jpg from the streaming assets folder into the assigned UITexture when the component
 * starts, using a coroutine so the URL case can wait for the download.
 */
using UnityEngine;
using System.Collections;

public class LoadMenuBackground : MonoBehaviour
{
    public UITexture texture;

    void Start()
    {
        StartCoroutine(LoadTexture());
    }

    IEnumerator LoadTexture()
    {
        string filePath = System.IO.Path.Combine (Application.streamingAssetsPath, "menu.jpg");
        // Paths containing "://" are URL-style and must be fetched through WWW; plain paths are
        // read directly from disk.
        if (filePath.Contains("://"))
        {
            var www = new WWW(filePath);
            yield return www;
            texture.mainTexture = www.texture;
        }
        else
        {
            byte[] imageBytes = System.IO.File.ReadAllBytes(filePath);           
            // LoadImage resizes the texture to the image's real dimensions, so the 1024 size only
            // serves as an initial placeholder.
            Texture2D newTex = new Texture2D(1024, 1024);
            newTex.LoadImage(imageBytes);
            imageBytes = null;
            texture.mainTexture = newTex;
        }
    }
}
