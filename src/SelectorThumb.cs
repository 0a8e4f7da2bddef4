/*
 * Shows one scene thumbnail, loaded from thumbs/<id>.jpg in streaming assets. On click, it selects
 * that image in the menu logic and switches to nextMenu.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class SelectorThumb : MonoBehaviour
{
    public SingleMenuLogic menuLogic;
    public Transform nextMenu;

    private int id;

    public void LoadImage(int id)
    {
        this.id = id;
        StartCoroutine(__LoadImage(id));
    }

    private IEnumerator __LoadImage(int id)
    {
        string filePath = Path.Combine(Application.streamingAssetsPath, "thumbs/" + id + ".jpg");

        // A path with a scheme separator is fetched through WWW; a plain file path is read
        // synchronously from disk.
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            renderer.material.mainTexture = www.texture;
        }
        else
        {
            var imageBytes = File.ReadAllBytes(filePath);
            // Texture2D.LoadImage resizes the texture to the image's own size, so 256x256 is only
            // a starting size.
            Texture2D newTex = new Texture2D(256, 256);
            newTex.LoadImage(imageBytes);
            imageBytes = null;
            renderer.material.mainTexture = newTex;
        }
    }


    void OnMouseUpAsButton()
    {
        menuLogic.SelectGameImage(id);
        menuLogic.CurrentMenu = nextMenu;
    }
}
