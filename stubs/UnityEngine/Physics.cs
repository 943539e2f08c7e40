// Stand-in for Unity's 2D physics: bodies and colliders keep their values, nothing is simulated; OverlapAreaAll tests collider boxes.
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1f;
		public bool isKinematic;

		/// <summary>
		/// Velocity changes at once, with Force scaled by a fixed 0.02 s step, whereas Unity
		/// applies the force at its next physics step.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
			velocity += force / mass * (mode == ForceMode2D.Force ? 0.02f : 1f);
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal abstract (Vector2 min, Vector2 max) Box(Vector2 center, Vector2 scale);

		internal bool Overlaps(Vector2 a, Vector2 b)
		{
			var s = transform.lossyScale;
			var scale = new Vector2(System.Math.Abs(s.x), System.Math.Abs(s.y));
			var (min, max) = Box((Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y), scale);
			return min.x <= System.Math.Max(a.x, b.x) && max.x >= System.Math.Min(a.x, b.x) && min.y <= System.Math.Max(a.y, b.y) && max.y >= System.Math.Min(a.y, b.y);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal override (Vector2, Vector2) Box(Vector2 c, Vector2 scale)
		{
			var h = new Vector2(size.x * scale.x, size.y * scale.y) / 2;
			return (c - h, c + h);
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];

		/// <summary>
		/// Overlap tests use the points' bounding box here, not the polygon shape that Unity tests.
		/// </summary>
		internal override (Vector2, Vector2) Box(Vector2 c, Vector2 scale)
		{
			if (points.Length == 0) return (c, c);
			var xs = points.Select(p => c.x + p.x * scale.x).ToArray();
			var ys = points.Select(p => c.y + p.y * scale.y).ToArray();
			return (new Vector2(xs.Min(), ys.Min()), new Vector2(xs.Max(), ys.Max()));
		}
	}

	public class Collision2D
	{
		public Collider2D collider { get; }
		public Vector2 relativeVelocity { get; }
		public GameObject gameObject => collider.gameObject;
		public Collision2D(Collider2D collider, Vector2 relativeVelocity) { this.collider = collider; this.relativeVelocity = relativeVelocity; }
	}

	public static class Physics2D
	{
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) =>
			Engine.AllObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<Collider2D>()).Where(c => c.enabled && c.Overlaps(pointA, pointB)).ToArray();
	}
}
