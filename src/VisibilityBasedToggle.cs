/*
 * Activates ObjectToToggle while this object's renderer is visible to any camera, and deactivates
 * it otherwise.
 */
using UnityEngine;

public class VisibilityBasedToggle : MonoBehaviour
{
    public GameObject ObjectToToggle;

    void OnBecameVisible()
    {
        ObjectToToggle.SetActive(true);
    }

    void OnBecameInvisible()
    {
        ObjectToToggle.SetActive(false);
    }
}
