/*
 * Static holder for the chosen scene, textures and piece shape before a game starts. Clear drops
 * the references, sets the dimensions to one and restores the shape defaults that the field
 * initializers give.
 */
using UnityEngine;

public class PreGameSetup 
{
	public static string sceneId;
	public static Texture2D thumbnailTexture;	
	public static Texture2D sceneTexture;	
	public static Vector2 sceneImageDimensions;
	public static string liveDefinition;
	
	public static int pieceWidth, pieceHeight;
	
	public static float pieceCurve = 0.720391f;
	public static float pieceDisplacement = 0.1166688f;
	
	public static int pieceTabStyle = 6;
	public static int pieceSideMat = 1;
	
	public static void Clear()
	{
		sceneId = null;
		sceneTexture = null;
		thumbnailTexture = null;
		liveDefinition = null;
		sceneImageDimensions = Vector2.one;
		
		pieceWidth = pieceHeight = 0;
		
		//Use our defaults
		pieceCurve = 0.720391f;
		pieceDisplacement = 0.1166688f;
		pieceTabStyle = 6;
		pieceSideMat = 1;
	}
}
