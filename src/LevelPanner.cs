using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolls its blocks as the player walks. The main panner moves blocks that fall behind to the front
/// with a new cave.
/// </summary>
public class LevelPanner : MonoBehaviour {

	public static List<LevelPanner> AllPanners = new List<LevelPanner>();
	public static LevelPanner MainPanner;

	public bool isMainPanner;
	public bool IsTutorialMode;

	private Vector3 startPosition;
	private LevelBlock[] blocks;
	private List<Transform> addedChildren = new List<Transform>();

	private void Awake() {
		startPosition = transform.position;
		blocks = GetComponentsInChildren<LevelBlock>();
		if (isMainPanner) {
			MainPanner = this;
		}
	}

	private void OnEnable() {
		AllPanners.Add(this);
	}

	private void OnDisable() {
		AllPanners.Remove(this);
	}

	public void Pan(float distance) {
		transform.position = transform.position - new Vector3(distance, 0);
		if (!isMainPanner) {
			return;
		}
		foreach (LevelBlock block in blocks) {
			if (block.transform.position.x <= -2 * block.width) {
				float frontX = block.transform.localPosition.x;
				foreach (LevelBlock other in blocks) {
					frontX = Mathf.Max(frontX, other.transform.localPosition.x);
				}
				block.transform.localPosition = new Vector3(frontX + block.width, block.transform.localPosition.y);
				block.GetComponentInChildren<OilCave>().Spawn();
			}
		}
	}

	public void AddChild(Transform child) {
		child.parent = transform;
		addedChildren.Add(child);
	}

	/// <summary>
	/// Back to the start: added children go, blocks are laid one width apart from one width ahead of x 0,
	/// and every cave is spawned anew.
	/// </summary>
	public void Reset() {
		transform.position = startPosition;
		foreach (Transform child in addedChildren) {
			if (child != null) {
				Destroy(child.gameObject);
			}
		}
		addedChildren.Clear();
		for (int i = 0; i < blocks.Length; i++) {
			blocks[i].transform.position = new Vector3((i + 1) * blocks[i].width, transform.position.y);
			blocks[i].GetComponentInChildren<OilCave>().Spawn();
		}
	}
}
