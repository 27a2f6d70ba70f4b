using UnityEngine;

/// <summary>
/// A band of oil under the top of its block.
/// </summary>
public class OilCave : MonoBehaviour {

	public static int NumCavesSpawned;

	public float minDepth = 2f;
	public float maxDepth = 8f;
	public float minThickness = 0.6f;
	public float maxThickness = 1.5f;
	public float minOil = 10f;
	public float maxOil = 40f;

	private float depth;
	private float thickness;
	private float oil;

	public void Spawn() {
		NumCavesSpawned++;
		depth = Random.Range(minDepth, maxDepth);
		thickness = Random.Range(minThickness, maxThickness);
		oil = Random.Range(minOil, maxOil);
	}

	/// <summary>
	/// World y of the top of the oil band.
	/// </summary>
	public float OilHeight() {
		return transform.position.y - depth;
	}

	/// <summary>
	/// World y of the bottom of the oil band.
	/// </summary>
	public float OilBase() {
		return OilHeight() - thickness;
	}

	public float GetOilLevel() {
		return oil;
	}

	/// <summary>
	/// Takes up to amount and returns what was taken.
	/// </summary>
	public float Drain(float amount) {
		float taken = Mathf.Min(amount, oil);
		oil -= taken;
		return taken;
	}
}
