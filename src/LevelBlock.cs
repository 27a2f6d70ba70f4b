using UnityEngine;

/// <summary>
/// A ground block with its top at its y. Its children hold its oil cave and sign.
/// </summary>
public class LevelBlock : MonoBehaviour {

	public float width = 6f;
}
