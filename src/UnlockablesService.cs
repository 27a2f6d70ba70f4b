/*
 * Tracks the players the user owns in player prefs. Each unlocked id has an "Unlocked.<id>" flag,
 * and the chosen id is stored as ActivePlayer. Unlock sets both and saves. The first entry of
 * players counts as unlocked without a flag and is the fallback when no known active id is stored,
 * so the list must not be empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UnlockablePlayer {
	public string Id;
	public GameObject prefab;
}

/// <summary>
/// The players that can be unlocked; the first is free.
/// </summary>
public class UnlockablesService : Cydalor.Core.Service<UnlockablesService> {

	public List<UnlockablePlayer> players = new List<UnlockablePlayer>();

	public UnlockablePlayer ActivePlayer() {
		string activeId = PlayerConfig.Get<string>("ActivePlayer", null);
		UnlockablePlayer active = players.Find((p) => p.Id == activeId);
		return active ?? players[0];
	}

	public GameObject GetCurrentPlayerPrefab() {
		return ActivePlayer().prefab;
	}

	public int GetNumUnlockedCharacters() {
		return players.FindAll(IsUnlocked).Count;
	}

	public UnlockablePlayer GetRandomNewPlayer() {
		return RandomPlayer(players.FindAll((p) => !IsUnlocked(p)));
	}

	public UnlockablePlayer GetRandomOldPlayer() {
		return RandomPlayer(players.FindAll(IsUnlocked));
	}

	public static void Unlock(string id) {
		PlayerConfig.Set("Unlocked." + id, true);
		PlayerConfig.Set("ActivePlayer", id);
		PlayerConfig.Save();
	}

	private bool IsUnlocked(UnlockablePlayer player) {
		return player == players[0] || PlayerConfig.Get("Unlocked." + player.Id, false);
	}

	private UnlockablePlayer RandomPlayer(List<UnlockablePlayer> candidates) {
		// Range with int bounds excludes the max, so three candidates give an index from 0 to 2.
		// An empty list gives null.
		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
	}
}
