// Stands in for the Unity engine (written from the game's calls, not from Unity's code):
// a simple physics of boxes, bodies that fall and rest, contacts and ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		internal Vector3? move_to;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		// Moves in the next physics step.
		public void MovePosition(Vector3 target) { move_to = target; }

		/// <summary>
		/// This stub takes the mass as 1 and adds no spin, unlike Unity, which divides the force by
		/// the body's mass and can also turn the body.
		/// </summary>
		public void AddExplosionForce(float force, Vector3 at, float radius)
		{
			var away = position - at;
			if (away.magnitude < radius)
				velocity += away.normalized * force * (1f - away.magnitude / radius) * Time.fixedDeltaTime;
		}

		public void AddTorque(Vector3 torque) { angularVelocity += torque * Time.fixedDeltaTime; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		internal Vector3 Middle { get { return transform.position + transform.rotation * center; } }

		/// <summary>
		/// This stub compares the boxes as if they were unrotated and unscaled, while Unity's box
		/// colliders turn and scale with their transform.
		/// </summary>
		internal bool Touches(BoxCollider other)
		{
			var d = Middle - other.Middle;
			var reach = (size + other.size) * 0.5f;
			return Math.Abs(d.x) <= reach.x + 1e-3f && Math.Abs(d.y) <= reach.y + 1e-3f && Math.Abs(d.z) <= reach.z + 1e-3f;
		}

		// The body that carries this collider: on its object or above it.
		internal Rigidbody Body
		{
			get
			{
				Rigidbody body = null;
				for (var t = transform; body == null && t != null; t = t.parent)
					body = t.GetComponent<Rigidbody>();
				return body;
			}
		}
	}

	public class Collision
	{
		public GameObject gameObject;
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
		static HashSet<(int, int)> ignored = new HashSet<(int, int)>();

		// The project's layer collision matrix: these two layers pass through each other.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			// Passing false does nothing in this stub; in Unity it makes the two layers collide
			// again.
			if (ignore)
				ignored.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
		}

		static bool Meet(BoxCollider a, BoxCollider b)
		{
			return a.Body != b.Body && !ignored.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer))) && a.Touches(b);
		}

		static BoxCollider[] Live()
		{
			return Object.FindObjectsOfType<BoxCollider>().Where(c => c.enabled).ToArray();
		}

		// Finds the nearest enabled collider on a layer of the mask.
		public static bool Raycast(Ray ray, out RaycastHit hit, float max_distance, int layer_mask)
		{
			// A ray that starts inside a box hits that box at distance 0 in this stub, whereas
			// Unity does not detect colliders that contain the ray's origin.
			hit = new RaycastHit { distance = max_distance };
			bool found = false;
			foreach (var c in Live().Where(c => (layer_mask & (1 << c.gameObject.layer)) != 0))
			{
				float near = 0f, far = max_distance;
				var low = c.Middle - c.size * 0.5f;
				var high = c.Middle + c.size * 0.5f;
				float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] lo = { low.x, low.y, low.z }, hi = { high.x, high.y, high.z };
				for (int i = 0; i < 3 && near <= far; i++)
				{
					if (Math.Abs(d[i]) < 1e-8f)
					{
						if (o[i] < lo[i] || o[i] > hi[i])
							far = -1f;
						continue;
					}
					float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < hit.distance)
				{
					hit = new RaycastHit { point = ray.origin + ray.direction * near, distance = near };
					found = true;
				}
			}
			return found;
		}

		// Moves every body, then tells both sides of each contact that has just begun.
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var colliders = Live();
			var met = new HashSet<(BoxCollider, BoxCollider)>();
			foreach (var body in Object.FindObjectsOfType<Rigidbody>())
			{
				var move = Vector3.zero;
				if (body.move_to.HasValue)
					move = body.move_to.Value - body.position;
				body.move_to = null;
				if (!body.isKinematic)
				{
					if (body.useGravity)
						body.velocity += gravity * dt;
					move += body.velocity * dt;
				}
				var own = body.GetComponent<BoxCollider>();
				if (own == null || !own.enabled)
				{
					body.position += move;
					continue;
				}
				float was = own.Middle.y;
				// A fast body goes in small steps, so it still meets what lies on its path.
				int steps = Math.Max(1, (int)Math.Ceiling(move.magnitude / Math.Max(0.1f, Math.Min(own.size.x, Math.Min(own.size.y, own.size.z)) * 0.5f)));
				for (int i = 0; i < steps; i++)
				{
					body.position += move / steps;
					if (steps > 1)
						foreach (var c in colliders.Where(c => Meet(own, c)))
							met.Add(Pair(own, c));
				}
				// A falling body comes to rest on top of a fixed collider under it.
				if (body.isKinematic || own.isTrigger)
					continue;
				foreach (var floor in colliders.Where(c => !c.isTrigger && c.Body == null && own.Touches(c)))
				{
					float top = floor.Middle.y + floor.size.y * 0.5f;
					if (was > top)
					{
						body.position = new Vector3(body.position.x, top + own.size.y * 0.5f - (body.transform.rotation * own.center).y, body.position.z);
						body.velocity = Vector3.zero;
					}
				}
			}

			var now = new HashSet<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					BoxCollider a = colliders[i], b = colliders[j];
					var pair = Pair(a, b);
					if (a.Body == null && b.Body == null || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy || !(met.Contains(pair) || Meet(a, b)))
						continue;
					now.Add(pair);
					if (touching.Contains(pair))
						continue;
					// This stub sends only enter messages; Unity also sends stay and exit
					// messages.
					if (a.isTrigger || b.isTrigger)
					{
						a.gameObject.SendMessage("OnTriggerEnter", b);
						b.gameObject.SendMessage("OnTriggerEnter", a);
					}
					else
					{
						a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject });
						b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject });
					}
				}
			}
			touching = now;
		}

		static (BoxCollider, BoxCollider) Pair(BoxCollider a, BoxCollider b)
		{
			return a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
		}

		internal static void Forget() { touching.Clear(); }
	}
}
