/*
 * Drives the main menu. Each panel slides toward its active position while it is CurrentMenu and
 * toward a shared off-screen point otherwise. Start records each panel's scene position, with x
 * set to zero, as its active position, so panels must be placed before play starts. Other scripts
 * switch panels by assigning CurrentMenu. Selecting an image loads the full picture into
 * GameSettings and then notifies the preview and the load button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class SingleMenuLogic : MonoBehaviour
{
    public Transform GameTitle;
    public Vector3 GameTitleInactivePos;
    private Vector3 GameTitleActivePos;

    public GameObject PieceStyleRenderContainer;
    public SinglePieceCreator PieceCreator;
    public Transform PlayMenu;
    private Vector3 PlayMenuActivePos;

    public Transform SelectImage;
    private Vector3 SelectImageActivePos;

    public Transform GameSettingsSlate;
    private Vector3 GameSettingsActivePos;

    public Transform PieceStyle;
    private Vector3 PieceStyleActivePos;

    public Transform CurrentMenu;

    /// <summary>
    /// One shared parking spot for every hidden panel.
    /// </summary>
    private Vector3 InactivePos = new Vector3(0, -10, 0);

    public LoadGameButton LoadCallback;

    void Awake()
    {
        if (GoogleAnalytics.instance)
        {
            GoogleAnalytics.instance.LogScreen("Main Menu");
        }
    }

    void Start()
    {
        // The Play menu is the first panel shown.
        CurrentMenu = PlayMenu;
        PlayMenuActivePos = PlayMenu.position;
        SelectImageActivePos = SelectImage.position;
        GameSettingsActivePos = GameSettingsSlate.position;
        if (PieceStyle != null)
        {
            PieceStyleActivePos = PieceStyle.position;
        }
        // Zeroing x centres every panel horizontally, wherever it was placed in the scene.
        PlayMenuActivePos.x = 0;
        SelectImageActivePos.x = 0;
        GameSettingsActivePos.x = 0;
        if (PieceStyle != null)
        {
            PieceStyleActivePos.x = 0;
        }

        PlayMenu.position = InactivePos;
        SelectImage.position = InactivePos;
        GameSettingsSlate.position = InactivePos;
        if (PieceStyle != null)
        {
            PieceStyle.position = InactivePos;
        }

        if (GameTitle != null)
        {
            GameTitleActivePos = GameTitle.position;
        }
    }

    void Update()
    {
        if (GameTitle != null)
        {
            // The title moves to its inactive position while the image list is open and there are
            // more than 20 scenes.
            if (CurrentMenu == SelectImage && JigsawLoader.SceneDimensions.Length > 20)
            {
                // A fixed factor of 0.18 per frame covers 18% of the remaining distance, so the
                // easing depends on the frame rate.
                GameTitle.position = Vector3.Lerp(GameTitle.position, GameTitleInactivePos, 0.18f);
            }
            else
            {
                GameTitle.position = Vector3.Lerp(GameTitle.position, GameTitleActivePos, 0.18f);
            }
        }
        if (PieceStyle != null)
        {
            // The piece-style render container is active only while that menu is current, and it
            // is toggled only when this state changes.
            if (PieceStyleRenderContainer.activeSelf && CurrentMenu != PieceStyle)
            {
                PieceStyleRenderContainer.SetActive(false);
            }
            else if (!PieceStyleRenderContainer.activeSelf && CurrentMenu == PieceStyle)
            {
                PieceStyleRenderContainer.SetActive(true);
            }
        }

        Vector3 selectImageActivePos = SelectImageActivePos;
        if (GameFeatures.instance != null && GameFeatures.instance.MenuVerticalCentering && JigsawLoader.SceneDimensions != null)
        {
            // Rows are counted at 5 per row. 12 scenes give 3 rows, which shift the panel by -1.25
            // * (6 - 3) = -3.75, so fewer rows sit lower.
            int rows = Mathf.CeilToInt(JigsawLoader.SceneDimensions.Length / 5.0f);
            selectImageActivePos = SelectImageActivePos + new Vector3(0, -1.25f, 0) * (6 - rows);
        }

        PlayMenu.transform.position = Vector3.Lerp(PlayMenu.transform.position, CurrentMenu == PlayMenu ? PlayMenuActivePos : InactivePos, 0.14f);
        SelectImage.transform.position = Vector3.Lerp(SelectImage.transform.position, CurrentMenu == SelectImage ? selectImageActivePos : InactivePos, 0.14f);
        GameSettingsSlate.transform.position = Vector3.Lerp(GameSettingsSlate.transform.position, CurrentMenu == GameSettingsSlate ? GameSettingsActivePos : InactivePos, 0.14f);
        if (PieceStyle != null)
        {
            PieceStyle.transform.position = Vector3.Lerp(PieceStyle.transform.position, CurrentMenu == PieceStyle ? PieceStyleActivePos : InactivePos, 0.14f);
        }
    }

    public void SelectGameImage(int id)
    {
        StartCoroutine(__LoadPreviewImage(id));
    }

    /// <summary>
    /// GameSettings gets the id and scene data at once, but the texture only after loading. The old
    /// texture is destroyed just before it is replaced, and the preview and callback are told last.
    /// </summary>
    private IEnumerator __LoadPreviewImage(int id)
    {
        GameSettings.selectedID = id;
        // SceneDimensions and LiveDefinitions are both indexed by the same scene id.
        GameSettings.selectedImageDimensions = JigsawLoader.SceneDimensions[id];
        GameSettings.liveDefinition = JigsawLoader.LiveDefinitions[id];
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, "images/" + id + ".jpg");
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            Destroy(GameSettings.selectedTexture);
            GameSettings.selectedTexture = www.texture;
        }
        else
        {
            var imageBytes = File.ReadAllBytes(filePath);
            Texture2D newTex = new Texture2D(1024, 1024);
            newTex.LoadImage(imageBytes);
            imageBytes = null;
            Destroy(GameSettings.selectedTexture);
            GameSettings.selectedTexture = newTex;
        }
        // Applied in both branches, to whichever texture was just loaded.
        GameSettings.selectedTexture.anisoLevel = 3;
        if (PieceCreator != null)
        {
            PieceCreator.SetPreviewImage(GameSettings.selectedTexture);
        }
        // The Unity object check is false when no callback is assigned.
        if(LoadCallback)
        {
            LoadCallback.ReadyToContinueLoading();
        }
    }
}
