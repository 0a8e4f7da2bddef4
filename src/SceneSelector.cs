/*
 * Lays out a grid of thumbnail quads under this transform, one for each scene up to maxImages.
 * Each thumbnail gets its index, the menu logic and the next menu. Every thumbnail takes its width
 * from the aspect ratio of the first scene.
 */
using UnityEngine;

public class SceneSelector : MonoBehaviour
{
    public Transform QuadPrefab;
    public Transform nextMenu;
    public SingleMenuLogic menuLogic;

    public Transform BackgroundRoot;

    public float width = 1.1f, height = 1.6f, spacing = 0.2f;
    public int thumbnailsPerRow = 4;
    public int maxImages = 16;

    public void SetupThumbs()
    {
        int imageCount = JigsawLoader.SceneDimensions.Length;
        // Rounds up so a partial last row counts, e.g. 15 shown images at 4 per row give 4 rows.
        int rows = Mathf.CeilToInt(Mathf.Min(imageCount, maxImages) / (float)(thumbnailsPerRow));
        float fRows = 1;
        if (GameFeatures.instance != null && GameFeatures.instance.MenuVerticalCentering)
        {
            // The background grows in height with the row count; 4 rows give 0.85.
            fRows = rows / 5f + 0.05f;
        }
        // width = height * x / y; with height 1.6 and a 1024x768 scene, width is about 2.13.
        width = height / (JigsawLoader.SceneDimensions[0].y / JigsawLoader.SceneDimensions[0].x);
        BackgroundRoot.localScale = new Vector3(((width * 5) + (spacing * 6)) / 6.5f, fRows, 1);
        // The left edge of a centred row: width 1, spacing 0.2 and 4 per row give -(4 + 0.6) / 2 =
        // -2.3.
        float rowX = -((width * thumbnailsPerRow) + (spacing * (thumbnailsPerRow - 1))) / 2.0f;
        Debug.Log("We have " + imageCount + " scenes");
        for (int i = 0; i < imageCount; i++)
        {
            if (i >= maxImages)
            {
                break;
            }

            Transform newQuad = (Transform)GameObject.Instantiate(QuadPrefab);
            Vector3 newQuadScale = new Vector3(width, height, 1);
            newQuad.parent = transform;
            newQuad.localScale = newQuadScale;
            // Column is i % thumbnailsPerRow and row is the integer quotient; i = 5 at 4 per row
            // lands at column 1, row 1, with rows going downward.
            newQuad.localPosition = new Vector3(
                rowX + (width / 2.0f) + ((i % thumbnailsPerRow) * (width + spacing)),
                (-height / 2.0f) - ((Mathf.Floor(i / thumbnailsPerRow)) * (height + spacing)),
                0);
            SelectorThumb thumb = newQuad.GetComponent<SelectorThumb>();
            thumb.LoadImage(i);
            thumb.menuLogic = menuLogic;
            thumb.nextMenu = nextMenu;
        }
    }
}
