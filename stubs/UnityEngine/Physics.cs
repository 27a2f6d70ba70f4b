// Stand-in for the Unity engine: 2D boxes and ray casts; no 3D colliders, no camera image.
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}

	/// <summary>
	/// An axis-aligned box at its transform.
	/// </summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 offset;
		public Vector2 size = new Vector2(1, 1);
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		/// <summary>
		/// The nearest active box the ray meets; a ray starting inside or on the edge hits at 0.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			var hit = new RaycastHit2D();
			float nearest = float.PositiveInfinity;
			foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
			{
				if (!box.enabled) continue;
				Vector3 center = box.transform.position;
				float near = 0, far = float.PositiveInfinity;
				if (Slab(origin.x, direction.x, center.x + box.offset.x, box.size.x / 2, ref near, ref far)
					&& Slab(origin.y, direction.y, center.y + box.offset.y, box.size.y / 2, ref near, ref far)
					&& near < nearest)
				{
					nearest = near;
					hit.collider = box;
				}
			}
			return hit;
		}

		static bool Slab(float origin, float direction, float center, float half, ref float near, ref float far)
		{
			if (direction == 0) return Math.Abs(origin - center) <= half;
			float t1 = (center - half - origin) / direction, t2 = (center + half - origin) / direction;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
	}

	public class Camera
	{
		public static Camera main = new Camera();

		public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName) { return layerName == "UI" ? 5 : -1; }
	}
}
