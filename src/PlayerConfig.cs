/*
 * Keeps player values as invariant-culture strings in memory. Set changes only memory until Save
 * writes the whole map as JSON under the PlayerPrefs key "PlayerConfig". Load replaces the map
 * with the one stored under that key, or with an empty one when nothing is stored, and then calls
 * LoadComplete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player's own values, held in memory and kept in PlayerPrefs by Save.
/// </summary>
public static class PlayerConfig {

	public static Action LoadComplete;

	private static Dictionary<string, string> values = new Dictionary<string, string>();

	public static T Get<T>(string key, T defaultValue) {
		string value;
		if (!values.TryGetValue(key, out value)) {
			return defaultValue;
		}
		// Set("AdsEnabled", false) stores "False", and Get<bool> parses it back to false.
		return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public static void Set<T>(string key, T value) {
		values[key] = System.Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public static bool IsSet(string key) {
		return values.ContainsKey(key);
	}

	public static void Load() {
		string saved = PlayerPrefs.GetString("PlayerConfig", null);
		values = saved != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(saved) : new Dictionary<string, string>();
		if (LoadComplete != null) {
			LoadComplete();
		}
	}

	public static void Save() {
		PlayerPrefs.SetString("PlayerConfig", JsonSerializer.Serialize(values));
		PlayerPrefs.Save();
	}
}
