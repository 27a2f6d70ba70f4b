/*
 * Shows the oil level of the OilCave under the same parent LevelBlock as a rounded whole number,
 * refreshed each frame after Update.
 */
using UnityEngine;

public class OilCaveSign : MonoBehaviour {

	public tk2dTextMesh OilCaveText;

	private OilCave oilCave;

	private void Start () {
		LevelBlock block = GetComponentInParent<LevelBlock>();
		if(block != null) {
			oilCave = block.GetComponentInChildren<OilCave>();
		}
	}

	private void LateUpdate () {
		if (oilCave != null && OilCaveText != null ) {
			OilCaveText.text = Mathf.RoundToInt(oilCave.GetOilLevel()).ToString();
		}
	}

}
