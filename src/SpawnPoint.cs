using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place where prefabs are spawned, parented to it. One with an id can be found by it.
/// </summary>
public class SpawnPoint : MonoBehaviour {

	private static Dictionary<string, SpawnPoint> spawnPoints = new Dictionary<string, SpawnPoint>();

	public string id;
	public GameObject prefab;

	private void Awake() {
		if (!string.IsNullOrEmpty(id)) {
			spawnPoints[id] = this;
		}
	}

	public static SpawnPoint GetSpawnPoint(string id) {
		SpawnPoint spawnPoint;
		return spawnPoints.TryGetValue(id, out spawnPoint) ? spawnPoint : null;
	}

	public T Spawn<T>() where T : Component {
		return Spawn<T>(prefab);
	}

	public T Spawn<T>(GameObject prefab) where T : Component {
		GameObject instance = Instantiate(prefab);
		instance.transform.parent = transform;
		instance.transform.localPosition = Vector3.zero;
		return instance.GetComponent<T>();
	}
}
