using UnityEngine;

/// <summary>
/// Tilts the piece preview toward targetRotation while the slider is being dragged, and back to
/// originalRotation otherwise. Each frame closes 14% of the remaining angle.
/// </summary>
public class PiecePreviewFlipOnSlide : MonoBehaviour {

	public UISlider slider;
	public Vector3 targetRotation;
	public Vector3 originalRotation;
	
	Quaternion target;
	Quaternion original;
	
	void Start () 
	{
		target = Quaternion.Euler(targetRotation);
		original = Quaternion.Euler(originalRotation);
	}
	
	void Update () 
	{
		if(slider.isChanging)
		{
			transform.localRotation = Quaternion.Slerp(transform.localRotation, target, 0.14f);
		}
		else
		{
			transform.localRotation = Quaternion.Slerp(transform.localRotation, original, 0.14f);
		}
	}
}
