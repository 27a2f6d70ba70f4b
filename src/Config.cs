/*
 * Wraps a parsed JSON object and answers typed lookups by dotted key, falling back to the default
 * when a key is absent or the type is not handled. Load reads a text resource, and a missing
 * resource or JSON that is not an object both give an empty config. ApplyUpdatedConfig merges
 * another config's data into this one in place. Enumeration yields the top-level keys with their
 * raw JSON nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// JSON config values read by dotted keys, such as "Gameplay.OilRewardRange.Min".
/// </summary>
public class Config : IEnumerable<KeyValuePair<string, object>> {

	private JSONClass data;

	public Config(JSONClass data) {
		// A null object becomes an empty one, so lookups and merges never need a null check.
		this.data = data ?? new JSONClass();
	}

	public static Config Load(string resourcePath) {
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		return new Config(asset != null ? JSON.Parse(asset.text) as JSONClass : null);
	}

	public T Get<T>(string key, T defaultValue) {
		JSONNode node = data;
		foreach (string part in key.Split('.')) {
			// Each part steps one level down: "Gameplay.OilRewardRange.Min" reads Gameplay, then
			// OilRewardRange, then Min. Reaching a value that is not an object before the last
			// part gives the default.
			node = node is JSONClass ? node[part] : null;
			if (node == null) {
				return defaultValue;
			}
		}
		return (T)Convert(node, typeof(T), defaultValue);
	}

	private static object Convert(JSONNode node, Type type, object defaultValue) {
		if (type == typeof(string)) return node.Value;
		if (type == typeof(bool)) return node.AsBool;
		if (type == typeof(int)) return node.AsInt;
		if (type == typeof(float)) return node.AsFloat;
		if (type == typeof(Config)) return new Config(node as JSONClass);
		// Arrays convert item by item with a null default, so an array of objects becomes one
		// Config per item.
		if (type == typeof(int[]) || type == typeof(Config[])) {
			Type itemType = type.GetElementType();
			Array items = Array.CreateInstance(itemType, node.Count);
			for (int i = 0; i < node.Count; i++) {
				items.SetValue(Convert(node[i], itemType, null), i);
			}
			return items;
		}
		return defaultValue;
	}

	/// <summary>
	/// Deep-merges the newer values in; objects merge key by key, anything else is replaced.
	/// </summary>
	public void ApplyUpdatedConfig(Config updated) {
		Merge(data, updated.data);
	}

	private static void Merge(JSONClass into, JSONClass from) {
		foreach (KeyValuePair<string, JSONNode> pair in from) {
			if (into[pair.Key] is JSONClass && pair.Value is JSONClass) {
				Merge((JSONClass)into[pair.Key], (JSONClass)pair.Value);
			} else {
				into.Add(pair.Key, pair.Value);
			}
		}
	}

	public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
		foreach (KeyValuePair<string, JSONNode> pair in data) {
			yield return new KeyValuePair<string, object>(pair.Key, pair.Value);
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}
}
