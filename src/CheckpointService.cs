using UnityEngine;

/// <summary>
/// The caves of the main panner are the checkpoints the player walks between.
/// </summary>
public class CheckpointService : Cydalor.Core.Service<CheckpointService> {

	private OilCave[] caves = new OilCave[0];

	public void Reset() {
		caves = LevelPanner.MainPanner.GetComponentsInChildren<OilCave>();
	}

	/// <summary>
	/// The position of the nearest cave ahead of the player.
	/// </summary>
	public Vector3 GetNextCheckpointPosition() {
		float playerX = GetContext().GetService<GameplayService>().player.transform.position.x;
		Vector3 next = Vector3.zero;
		float nearest = Mathf.Infinity;
		foreach (OilCave cave in caves) {
			float ahead = cave.transform.position.x - playerX;
			if (ahead > 0.01f && ahead < nearest) {
				nearest = ahead;
				next = cave.transform.position;
			}
		}
		return next;
	}
}
