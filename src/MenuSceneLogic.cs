/*
 * Runs the main menu: Start writes default PlayerPrefs, offers the daily reward and syncs the
 * option toggles. LoadGame opens a save through OpenSave, which fills GameSettings including
 * selectedID. It then loads that image's preview; because BootGameOnceLoaded is set, the game
 * scene starts once the texture is in place. CurrentInstance is set in Start, and other menu
 * scripts use it to reach this object.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class MenuSceneLogic : MonoBehaviour 
{		
	public static MenuSceneLogic CurrentInstance;
	
	private const uint MAGIC = 0x75256533;
	private const int SAVE_VERSION = 2;
	
	public UIToggle[] Music;
	public UIToggle[] SoundEffects;
	public UIToggle[] RaisedPieces;
	public UIToggle[] PieceTilting;
	
	public TweenPosition DailyReward;
	
	public GameObject EdgeStyleSlider;
	public Renderer PiecePreview;

	/// <summary>
	/// Set while toggles are changed from code, so the onChange callbacks they fire return early in
	/// UpdateOptions.
	/// </summary>
	bool Locked = false;
	
	
	private bool BootGameOnceLoaded;
	
	[ContextMenu("Reset PlayerPrefs")]
	void ResetPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}
	
	void Start()
	{
		int lastReward = PlayerPrefs.GetInt("lastDailyReward");
		// GetInt gives 0 when the key is missing and DayOfYear starts at 1, so the reward also
		// shows on first run.
		if(lastReward != DateTime.Now.DayOfYear)
		{
			DailyReward.Toggle();
		}
		
		GameSettings.saveId = 0;
		GameSettings.jigsawSeed = 0;
		CurrentInstance = this;
		if(!PlayerPrefs.HasKey("coins"))
		{
			PlayerPrefs.SetInt("coins", 0);
		}
		
		if(!PlayerPrefs.HasKey("music"))
		{
			PlayerPrefs.SetInt("music", 1);
		}
		
		if(!PlayerPrefs.HasKey("sound"))
		{
			PlayerPrefs.SetInt("sound", 1);
		}
		
		if(!PlayerPrefs.HasKey("3d"))
		{
			PlayerPrefs.SetInt("3d", 1);
		}
		
		if(!PlayerPrefs.HasKey("tilt"))
		{
			PlayerPrefs.SetInt("tilt", 1);
		}
		
		UpdateCoins();
		
		// Callbacks are added before SetCheckboxes, but its Set calls pass through Locked, so they
		// don't write the prefs back.
		RegisterCallbacks(RaisedPieces);
		RegisterCallbacks(PieceTilting);
		RegisterCallbacks(SoundEffects);
		RegisterCallbacks(Music);
					
		SetCheckboxes("music", Music);
		SetCheckboxes("sound", SoundEffects);
		SetCheckboxes("3d", RaisedPieces);
		SetCheckboxes("tilt", PieceTilting);
		OnSettingChanged();
	}
	
	public void UpdateCoins()
	{
		var labels = FindObjectsOfType<CoinLabel>();
		
		foreach(var label in labels)
		{
			label.Refresh(false);
		}
	}

	/// <summary>
	/// Awake runs before Start writes the defaults, so the music pref is read with Start's default
	/// of 1.
	/// </summary>
	void Awake()
	{
		var sources = FindObjectsOfType<AudioSource>();
		
		foreach(var source in sources)
		{
			if(source.gameObject.tag == "Music")
			{
				if(source.clip == null)
				{
					StartCoroutine(__LoadMusic());
				}
				
				source.mute = PlayerPrefs.GetInt("music", 1) == 0;
			}
		}
		
	}
	
	/// <summary>
	/// Checkboxes are inverted against their prefs: a pref of 1 leaves the toggle unchecked, and
	/// DisableToggle checks it for a pref of 0.
	/// </summary>
	void EnableToggle(UIToggle toggle)
	{
		Locked = true;
		toggle.Set(false);
		Locked = false;
	}
	
	void DisableToggle(UIToggle toggle)
	{
		Locked = true;
		toggle.Set(true);
		Locked = false;
	}

	
	void CallMultiple(Action<UIToggle> toggle, UIToggle[] Toggles)
	{
		for(var i=0;i<Toggles.Length;i++)
		{
			toggle(Toggles[i]);
		}
	}
	
	void RegisterCallbacks (UIToggle[] Toggles)
	{
		for(var i = 0; i < Toggles.Length; i++)
		{
			Toggles[i].onChange.Add(new EventDelegate(this, "UpdateOptions"));
		}			
	}
	
	public void StartGame()
	{
		Application.LoadLevel(1);
	}
	
	public void Quit()
	{
		Application.Quit();
	}
	
	public void LoadGame(string file)
	{
		Debug.Log (file);		
		if(!OpenSave(file))
			return;
		
		BootGameOnceLoaded = true;
		SelectGameImage(GameSettings.selectedID);
	}
	
	/// <summary>
	/// Opens a save and reads its settings, or refuses it and answers false. The 3D menu's
	/// LoadGameButton opens the autosave through it too.
	/// </summary>
	public static bool OpenSave(string file)
	{
		// The stream stays open in GameSettings for the game scene to keep reading; it is
		// closed when the checks here fail.
		GameSettings.loadingStream = File.OpenRead(file);
		var reader = new BinaryReader(GameSettings.loadingStream);
		
		if(reader.ReadUInt32() != MAGIC)
		{
			//invalid save file
			Debug.LogError("Invalid save file");
			GameSettings.loadingStream.Close();
			return false;
		}
		
		// Versions up to SAVE_VERSION are accepted, and the version read is passed on to
		// GameSettings.Load.
		var version = reader.ReadInt32();
		
		//Check for incompatible savegame version
		if(version > SAVE_VERSION)
		{
			Debug.LogError("Save version too high!");
			GameSettings.loadingStream.Close();
			return false;
		}
		
		GameSettings.Load (reader, version);
		return true;
	}
	
	public void UpdateOptions()
	{
		if(Locked)
			return;
			
		CheckSettingChanged("music", Music);
		CheckSettingChanged("sound", SoundEffects);
		CheckSettingChanged("3d", RaisedPieces);
		CheckSettingChanged("tilt", PieceTilting);				
	}
	
	void CheckSettingChanged (string setting, UIToggle[] toggles)
	{
		// With the inverted mapping, a toggle whose value equals the pref's truth is out of step,
		// so the first such toggle flips the pref. Example: music is 1 and all toggles are
		// unchecked. Checking one gives true == true, so music becomes 0, the sources mute and
		// SetCheckboxes checks every toggle in the group.
		var v = PlayerPrefs.GetInt(setting) == 1;
	
		for(var i = 0; i < toggles.Length; i++)
		{
			if(toggles[i].value == v)
			{
				Debug.Log(setting + " changed");
				PlayerPrefs.SetInt(setting, v ? 0 : 1);
				PlayerPrefs.Save();
				OnSettingChanged();
				SetCheckboxes(setting, toggles);
				if(setting == "music")
				{
					var sources = FindObjectsOfType<AudioSource>();
					
					foreach(var source in sources)
					{
						if(source.gameObject.tag == "Music")
						{
							source.mute = PlayerPrefs.GetInt("music") == 0;
						}
					}
				}
				return;
			}			
		}
	}

	void SetCheckboxes (string setting, UIToggle[] toggles)
	{
		if(PlayerPrefs.GetInt(setting) == 1)
		{
			CallMultiple(EnableToggle, toggles);			
		}
		else
		{
			CallMultiple(DisableToggle, toggles);			
		}
	}	
	
	public void SelectGameImage(int id)
	{
		StartCoroutine(__LoadPreviewImage(id));
	}
	
	void OnSettingChanged()
	{
		EdgeStyleSlider.SetActive(PlayerPrefs.GetInt("3d") == 1);
		GameSettings.enableTilt = PlayerPrefs.GetInt("tilt") == 1;		
	}
				
	IEnumerator __LoadPreviewImage(int id)
	{
		GameSettings.selectedID = id;
		GameSettings.selectedImageDimensions = JigsawLoader.SceneDimensions[id];
		// Dimensions are stored before the piece-count selector recalculates, so its grid follows
		// the new image's aspect.
		FindObjectOfType<PieceCountSelector>().OnSliderChanged();
		GameSettings.liveDefinition = JigsawLoader.LiveDefinitions[id];
		
		var filePath = Path.Combine(Application.streamingAssetsPath, "images/" + id.ToString() + ".jpg");
		
		if(filePath.Contains("://"))
		{
			var www = new WWW(filePath);
			yield return www;
		
			// The previous preview texture is destroyed before the new one replaces it in
			// GameSettings.
			Destroy(GameSettings.selectedTexture);
			GameSettings.selectedTexture = www.texture;
		}
		else
		{
			var imageBytes = File.ReadAllBytes(filePath);
		
			var newTex = new Texture2D(1024, 1024);		
			newTex.LoadImage(imageBytes);
			imageBytes = null;
		
			Destroy(GameSettings.selectedTexture);
			GameSettings.selectedTexture = newTex;
		}
		
		GameSettings.selectedTexture.anisoLevel = 3;
		
		PiecePreview.material.SetTexture(0, GameSettings.selectedTexture);
		
		// Set only by LoadGame, and cleared before StartGame so that a later image change doesn't
		// start the game again.
		if(BootGameOnceLoaded)
		{
			BootGameOnceLoaded = false;
			StartGame();
		}
	}
	
	IEnumerator __LoadMusic()
	{
		var filePath = Path.Combine(Application.streamingAssetsPath, "music.mp3");		
		
		Debug.Log(filePath);
		
		if(!filePath.Contains("://"))
		{
			filePath = "file://" + filePath;
		}
		
		var www = new WWW(filePath);
		
		yield return www;
		
		var possibleMusicSources = FindObjectsOfType<AudioSource>();
		
		foreach(var s in possibleMusicSources)
		{
			if(s.gameObject.tag == "Music")
			{
				// Awake can start this coroutine once per music source that has no clip. A later
				// run stops as soon as it reaches a source that already holds a clip.
				if(s.clip != null)
					yield break;
				
				s.clip = www.GetAudioClip(false, false, AudioType.MPEG);
				
				if(!s.isPlaying)
					s.Play();
			}
		}
	}
}
