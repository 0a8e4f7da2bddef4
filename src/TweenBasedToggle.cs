/*
 * When CheckTweener is called, shows ObjectToToggle if the tween factor is above 0.9 and hides it
 * otherwise.
 */
using UnityEngine;

public class TweenBasedToggle : MonoBehaviour
{
    public UITweener Tweener;
    public GameObject ObjectToToggle;
	
	public void CheckTweener()
    {
        if (Tweener.tweenFactor > 0.9)
        {
            ObjectToToggle.SetActive(true);
        }
        else
        {
            ObjectToToggle.SetActive(false);
        }
    }
}
