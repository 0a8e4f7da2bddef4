/*
 * Turns the slider into a grid, m wide by n high, whose product first reaches the requested count
 * while staying close to the selected image's aspect.
 */
using UnityEngine;

public class PieceCountSelector : MonoBehaviour 
{
	public UISlider Slider;
	public UILabel PieceCountLabel;
	
	public UIWidget Star1;
	public UIWidget Star2;
	public UIWidget Star3;
	
	public float MaxPieces = 700.0f;
	
	public float Star1Threshold = 4.0f;
	public float Star2Threshold = 100.0f;
	public float Star3Threshold = 300.0f;
	
	public void OnSliderChanged()
	{
		// The 2.5 power gives finer steps at small counts. A slider value of 0.5 gives about 0.177
		// times 700, near 124, and a square image then grows from 2 by 2 up to 12 by 12, which is
		// 144 pieces.
		var sliderN = Mathf.Pow(Slider.value, 2.5f);
		var proposed = sliderN * MaxPieces;
		var ar = 0.728132373326f;
		if(GameSettings.selectedImageDimensions.magnitude > 0.0f)
			ar = GameSettings.selectedImageDimensions.x / GameSettings.selectedImageDimensions.y;
			
		if(float.IsNaN(ar) || ar <= 0.0f)
		{
			if(ar == 0.0f)
				ar = 1.0f;
		}
		
		var n = 2;
		var m = 2;		
		
		// Caps the loops at 10000 steps; if they run out, the grid falls back to 4 rows.
		var s = 10000;
		
		if(ar < 1.0f)
		{
			while(m * n < proposed && s>0)
			{
				n++;
				m = Mathf.RoundToInt(n * ar);
				s--;
			}
		}
		else
		{
			while(m * n < proposed && s>0)
			{
				m++;
				n = Mathf.RoundToInt(m / ar);
				s--;
			}
		}
		
		if(s <= 0)
		{
			n = 4;			
			m = Mathf.RoundToInt(n * ar);
		}
		
		var total = m * n; 
		
		
		if(GameSettings.partLoaded != null)
		{
			//No changing the count, its already set
			return;
		}
		
		
		Star1.gameObject.SetActive(total >= Star1Threshold);
		Star2.gameObject.SetActive(total >= Star2Threshold);
		Star3.gameObject.SetActive(total >= Star3Threshold);				
		
		GameSettings.pieceWidth = m;
		GameSettings.pieceHeight = n;
		
		PieceCountLabel.text = total + " Pieces";
	}	
}
