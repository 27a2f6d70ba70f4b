/*
 * Builds in code the object trees of the "Loading" and "Game" scenes when the scene manager asks
 * for them by name; any other name builds nothing. Each tree is made under an inactive root, wired
 * up fully and only then activated, so every component's Awake finds its children and settings
 * already in place. The game tree holds the services, an inactive player and straw template, the
 * menus under a UIManager, a main level panner with six blocks, and the player spawn point.
 */
using System.Collections.Generic;
using UnityEngine;
using Cydalor.Core.UI;

/// <summary>
/// Builds what the engine's scene files would hold. The art is missing: every player is a blank placeholder.
/// </summary>
public static class Scenes {

	public static void Build(string sceneName) {
		if (sceneName == "Loading") {
			Loading();
		} else if (sceneName == "Game") {
			Game();
		}
	}

	private static void Loading() {
		GameObject root = Root("Loading");
		GameObject splash = Child(root, "Splash");
		// The splash starts hidden; the splash manager turns each of its screens on and off in
		// turn.
		splash.SetActive(false);
		Child(root, "SplashScreenManager").AddComponent<SplashScreenManager>().splashScreens.Add(splash);
		Child(root, "LoadingFlow").AddComponent<LoadingFlow>();
		root.SetActive(true);
	}

	private static void Game() {
		GameObject root = Root("Game");
		GameObject services = Child(root, "Services");
		services.AddComponent<CheckpointService>();
		UnlockablesService unlockables = services.AddComponent<UnlockablesService>();
		services.AddComponent<PlayerLevelService>();
		services.AddComponent<GameplayService>();

		// Prefabs are inactive objects; their copies are active.
		GameObject strawPrefab = Child(root, "Straw");
		strawPrefab.SetActive(false);
		strawPrefab.AddComponent<Straw>();
		GameObject playerPrefab = Child(root, "Player");
		playerPrefab.SetActive(false);
		Player player = playerPrefab.AddComponent<Player>();
		playerPrefab.AddComponent<Animator>();
		// The player gets two separate spawn points, both pointing at the same straw template.
		player.strawSpawn = StrawSpawn(playerPrefab, strawPrefab);
		player.strawSpawnCarrying = StrawSpawn(playerPrefab, strawPrefab);
		unlockables.players.Add(new UnlockablePlayer { Id = "default", prefab = playerPrefab });
		// Every store item whose Handler is "PurchasePlayerHandler" becomes an unlockable player
		// under the item's key, and all of them share the one player template. With no store
		// items, only "default" is listed.
		foreach (KeyValuePair<string, object> item in AppConfig.Get<Config>("Store.StoreItems", new Config(null))) {
			if (AppConfig.Get<string>("Store.StoreItems." + item.Key + ".Handler", null) == "PurchasePlayerHandler") {
				unlockables.players.Add(new UnlockablePlayer { Id = item.Key, prefab = playerPrefab });
			}
		}

		UIManager ui = Child(root, "UI").AddComponent<UIManager>();
		AddMenu<LoadingMenu>(ui);
		AddMenu<PlayScreenMenu>(ui);
		AddMenu<GameUIMenu>(ui);
		AddMenu<TutorialMenu>(ui);
		AddMenu<RewardMenu>(ui);
		AddMenu<RatePromoMenu>(ui);
		AddMenu<StorePromoMenu>(ui);
		AddMenu<GameOverMenu>(ui);

		GameObject panner = Child(root, "LevelPanner");
		// Set before activation, so the panner's Awake sees the flag and registers itself as the
		// main panner.
		panner.AddComponent<LevelPanner>().isMainPanner = true;
		for (int i = 0; i < 6; i++) {
			GameObject block = Child(panner, "LevelBlock" + i);
			block.AddComponent<LevelBlock>();
			BoxCollider2D box = block.AddComponent<BoxCollider2D>();
			// A 6 by 20 box moved down by 10 spans local y 0 to -20, so its top sits at the
			// block's origin; the width of 6 matches LevelBlock's default width.
			box.size = new Vector2(6, 20);
			box.offset = new Vector2(0, -10);
			Child(block, "OilCave").AddComponent<OilCave>();
			GameObject sign = Child(block, "OilCaveSign" + i);
			// The sign's text mesh is put on the same object as the sign and handed to it
			// directly.
			sign.AddComponent<OilCaveSign>().OilCaveText = sign.AddComponent<tk2dTextMesh>();
		}
		Child(root, "PlayerSpawn").AddComponent<SpawnPoint>().id = "player";
		// Activating last runs every Awake in one go, service registration included, as a scene
		// load would.
		root.SetActive(true);
	}

	private static SpawnPoint StrawSpawn(GameObject playerPrefab, GameObject strawPrefab) {
		SpawnPoint spawnPoint = Child(playerPrefab, "StrawSpawn").AddComponent<SpawnPoint>();
		spawnPoint.prefab = strawPrefab;
		return spawnPoint;
	}

	private static void AddMenu<T>(UIManager ui) where T : Menu {
		// Each menu gets its own child under the UI, named after the menu type, and joins the
		// manager's list in call order, which is the order GetMenu searches.
		ui.menus.Add(Child(ui.gameObject, typeof(T).Name).AddComponent<T>());
	}

	/// <summary>
	/// Inactive while it is built, so Awake runs once it is wired, as on a scene load.
	/// </summary>
	private static GameObject Root(string name) {
		GameObject root = new GameObject(name);
		root.SetActive(false);
		return root;
	}

	private static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
