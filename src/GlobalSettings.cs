using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static key-value stores with per-key change callbacks. Callbacks fire only through the set
/// methods, not when the public dictionaries are written directly.
/// </summary>
public class GlobalSettings
{
	public static Dictionary<string, bool> Booleans = new Dictionary<string, bool>();
	public delegate void OnBoolChange(bool data);
	private static Dictionary<string, List<OnBoolChange>> OnBoolChangedCallbacks = new Dictionary<string, List<OnBoolChange>>();
	
	public static Dictionary<string, string> Strings = new Dictionary<string, string>();
	public delegate void OnStringChange(string data);
	private static Dictionary<string, List<OnStringChange>> OnStringChangedCallbacks = new Dictionary<string, List<OnStringChange>>();

	public static Dictionary<string, int> Ints = new Dictionary<string, int>();
	public delegate void OnIntChange(int data);
	private static Dictionary<string, List<OnIntChange>> OnIntChangedCallbacks = new Dictionary<string, List<OnIntChange>>();
	
	/// <summary>
	/// <c>BoolData</c> functions
	/// </summary>
	///

	/// Get the value associated with the specified key.
	/// Return false if no value present.
	public static bool getBool(string key) {
		// A missing key reads as false.
		return Booleans.ContainsKey(key) ? Booleans[key] : false;
	}
	
	/// Sets the boolean data for a key.
	public static void setBool(string key, bool value) {
		// Remove then Add replaces any old value; Remove on a missing key does nothing. Callbacks
		// fire on every set, even when the value is unchanged.
		Booleans.Remove(key);
		Booleans.Add(key, value);
		
		// Call any callbacks
		if(OnBoolChangedCallbacks.ContainsKey(key))
		{
			List<OnBoolChange> callbacks = OnBoolChangedCallbacks[key];
			// A callback that adds or removes callbacks for the same key during this loop makes
			// foreach throw InvalidOperationException.
			foreach(OnBoolChange oc in callbacks)
			{
				oc(value);
			}
		}
	}
	
	/// Toggles a boolean value
	public static void toggleBool(string key)
	{
		// A missing key reads as false, so the first toggle stores true.
		setBool(key, !getBool(key));
	}

	/// <summary>
	/// <c>StringData</c> functions
	/// </summary>
	/// Get the value associated with the specified key.
	/// Return an empty string if no value present.
	public static string getString(string key) {
		// A null key throws ArgumentNullException from the dictionary.
		return Strings.ContainsKey(key) ? Strings[key] : String.Empty;
	}

	public static void setString(string key, string value) {
		Strings.Remove(key);
		// A null value may be stored, and getString then returns null rather than an empty string.
		Strings.Add(key, value);
		
		// Call any callbacks
		if(OnStringChangedCallbacks.ContainsKey(key))
		{
			List<OnStringChange> callbacks = OnStringChangedCallbacks[key];
			foreach(OnStringChange oc in callbacks)
			{
				oc(value);
			}
		}
	}
	
	/// <summary>
	/// <c>IntData</c> functions
	/// </summary>
	/// Get the value associated with the specified key.
	/// Return 0 if no value present.
	public static int getInt(string key) {
		return Ints.ContainsKey(key) ? Ints[key] : 0;
	}
		
	public static void setInt(string key, int value) {
		Ints.Remove(key);
		Ints.Add(key, value);
		
		// Call any callbacks
		if(OnIntChangedCallbacks.ContainsKey(key))
		{
			List<OnIntChange> callbacks = OnIntChangedCallbacks[key];
			foreach(OnIntChange oc in callbacks)
			{
				oc(value);
			}
		}
	}

	/// <summary>
	/// Registers a callback for any changes to that key's value.
	/// Will only trigger when the data is updated through this class
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="callback">Callback.</param>
	#region Callbacks
	public static void addCallback(string key, OnBoolChange callback)
	{
		// Adding the same callback twice makes it fire twice; removeCallback removes one
		// occurrence.
		if(!OnBoolChangedCallbacks.ContainsKey(key))
		{
			OnBoolChangedCallbacks.Add(key, new List<OnBoolChange>());
		}
		OnBoolChangedCallbacks[key].Add(callback);
	}

	public static void removeCallback(string key, OnBoolChange callback)
	{
		// Removing from an unknown key does nothing. Emptied lists stay in the dictionary.
		if(!OnBoolChangedCallbacks.ContainsKey(key)) return;
		OnBoolChangedCallbacks[key].Remove(callback);
	}

	public static void addCallback(string key, OnStringChange callback)
	{
		if(!OnStringChangedCallbacks.ContainsKey(key))
		{
			OnStringChangedCallbacks.Add(key, new List<OnStringChange>());
		}
		OnStringChangedCallbacks[key].Add(callback);
	}
	
	public static void removeCallback(string key, OnStringChange callback)
	{
		if(!OnStringChangedCallbacks.ContainsKey(key)) return;
		OnStringChangedCallbacks[key].Remove(callback);
	}

	public static void addCallback(string key, OnIntChange callback)
	{
		if(!OnIntChangedCallbacks.ContainsKey(key))
		{
			OnIntChangedCallbacks.Add(key, new List<OnIntChange>());
		}
		OnIntChangedCallbacks[key].Add(callback);
	}	
	
	public static void removeCallback(string key, OnIntChange callback)
	{
		if(!OnIntChangedCallbacks.ContainsKey(key)) return;
		OnIntChangedCallbacks[key].Remove(callback);
	}
	#endregion
}
