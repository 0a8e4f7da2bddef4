/*
 * Reports entering the named screen to AdsorbAds on Start by default, passing whether overlays are
 * allowed, and can report leaving when destroyed.
 */
using UnityEngine;

public class SceneEnter : MonoBehaviour {
    
    public bool TriggerOnDestroy = false;
    public string SceneName = "main_menu";
    public bool AllowOverlays = true;
    public bool TriggerOnStart = true;
    
    private void Start() {
        if (TriggerOnStart) {
            TriggerEnter();
        }
    }
    
    private void OnDestroy() {
        if (TriggerOnDestroy) {
            TriggerExit();
        }
    }

    public void TriggerEnter() {
        AdsorbAds.EnterGameScreen(SceneName, AllowOverlays);
    }

    /// <summary>
    /// Takes no scene name, so the exit call does not say which screen is left.
    /// </summary>
    public void TriggerExit() {
        AdsorbAds.LeaveGameScreen();
    }
}
