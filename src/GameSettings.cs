/*
 * Holds the current puzzle's settings as static fields and writes or reads them in one fixed
 * binary order, so Save and Load must change together. Version 2 and later append saveId and
 * currentLevelCoins; pieceDepth, paused and the texture are not stored.
 */
using UnityEngine;
using System.IO;

public class GameSettings {
	public static int loadingSaveVersion;

	public static uint jigsawSeed;

	public static int selectedID;
	public static Texture2D selectedTexture;
	public static Vector2 selectedImageDimensions;
	public static string liveDefinition;
	
	public static int pieceWidth;
	public static int pieceHeight;
	public static float pieceDepth = 0.22f;
	public static float rotation = 0.720391f;
	public static float displacement = 0.1166688f;
	public static int tabStyle = 6;
	public static int sideMat = 1;
	
	public static bool paused = false;
	public static bool enableTilt = true;

	public static int currentLevelCoins = 0;
	public static int successOfferReward;
	public static int helperOfferReward;
	public static int neutralOfferReward;

	public static uint saveId = 0;

	public static string contactEmailAddress = "feedback@puzzlestudio.example";
	public static string contactEmailSubject;
	public static string contactEmailSuffix;

	/// <summary>
	/// Writes nothing when liveDefinition is null. saveId is made from the clock only while it is
	/// 0; the uint cast keeps only the low 32 bits in the default unchecked context.
	/// </summary>
	public static void Save(System.IO.BinaryWriter w, int version)
	{
		if(liveDefinition == null) return;
		
		Debug.Log(pieceWidth + ", " + pieceHeight);
		
		w.Write(jigsawSeed);
		w.Write(selectedID);
		w.Write(liveDefinition);
		w.Write(pieceWidth);
		w.Write(pieceHeight);
		w.Write(rotation);
		w.Write(displacement);
		w.Write(tabStyle);
		w.Write(sideMat);
		if (version >= 2)
		{
			if (saveId == 0) saveId = (uint)(System.DateTime.Now.Ticks / 1000);
			Debug.Log("Saving with ID = " + saveId);
			w.Write(saveId);
			w.Write(currentLevelCoins);
		}
		
	}
	
	
	public static BinaryReader partLoaded;
	public static System.IO.FileStream loadingStream;
	
	/// <summary>
	/// version must match the one the data was saved with, or the version 2 fields are misread.
	/// </summary>
	public static void Load(System.IO.BinaryReader r, int version)
	{
		loadingSaveVersion = version;
		jigsawSeed = r.ReadUInt32();
		selectedID = r.ReadInt32();
		liveDefinition = r.ReadString();
		pieceWidth = r.ReadInt32();
		pieceHeight = r.ReadInt32();
		rotation = r.ReadSingle();
		displacement = r.ReadSingle();
		tabStyle = r.ReadInt32();
		sideMat = r.ReadInt32();
		if (version >= 2)
		{
			saveId = r.ReadUInt32();
			currentLevelCoins = r.ReadInt32();
			Debug.Log("Save ID is " + saveId);
		}

		// Keeps the reader, positioned just after these fields, for reading the rest of the save.
		partLoaded = r;
		
		Debug.Log(pieceWidth + ", " + pieceHeight);
	}
}
