// Stand-in for UnityEngine.Physics: rays against the bounds of the enabled colliders of active objects, and the
// trigger messages that overlapping bounds raise each frame, and walls that stop a moving body. There is no other
// simulation and no collision message.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		// Every layer but "Ignore Raycast".
		internal const int DefaultRaycastLayers = ~(1 << 2);

		internal static readonly HashSet<long> ignored = new HashSet<long>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			bool found = false;
			hitInfo = new RaycastHit();
			foreach (Collider c in LiveColliders())
			{
				RaycastHit hit;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && Hit(c, ray, maxDistance, out hit)
					&& (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		// The pair raises no trigger messages from then on.
		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			ignored.Add(PairKey(collider1, collider2));
		}

		internal static List<Collider> LiveColliders()
		{
			return Engine.FindObjects(typeof(Collider)).Cast<Collider>().Where(c => c.Live).ToList();
		}

		internal static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID();
			int y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		// A ray against one collider's bounds; the normal is that of the face nearest to the point.
		internal static bool Hit(Collider c, Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			Bounds b = c.WorldBounds();
			float distance;
			if (!b.IntersectRay(ray, out distance) || distance < 0f || distance > maxDistance)
			{
				return false;
			}
			Vector3 point = ray.GetPoint(distance);
			Vector3 lo = b.min;
			Vector3 hi = b.max;
			float[] gaps = { point.x - lo.x, hi.x - point.x, point.y - lo.y, hi.y - point.y, point.z - lo.z, hi.z - point.z };
			Vector3[] normals = { Vector3.left, Vector3.right, Vector3.down, Vector3.up, Vector3.back, Vector3.forward };
			int face = 0;
			for (int i = 1; i < gaps.Length; i++)
			{
				if (Mathf.Abs(gaps[i]) < Mathf.Abs(gaps[face]))
				{
					face = i;
				}
			}
			hitInfo = new RaycastHit(c, point, normals[face], distance);
			return true;
		}
	}

	public static partial class Engine
	{
		// The pairs of colliders whose bounds overlapped in the last physics step, by Physics.PairKey.
		static readonly Dictionary<long, Collider[]> overlaps = new Dictionary<long, Collider[]>();

		static partial void ResetPhysics()
		{
			overlaps.Clear();
			Physics.ignored.Clear();
		}

		// A trigger and a collider with a Rigidbody or CharacterController (on its object or above), that are not
		// parts of one body, raise OnTriggerEnter when their bounds start to overlap, OnTriggerStay while they do
		// and OnTriggerExit when they stop. A pair that ends because a collider was destroyed, disabled or
		// deactivated ends without a message.
		static partial void StepPhysics()
		{
			// A body that is not kinematic moves by its velocity, with no gravity; a solid collider of an object
			// without a body (a wall) stops it along each axis that would take its collider into the wall.
			List<Bounds> walls = Physics.LiveColliders().Where(c => !c.isTrigger && c.Body() == null).Select(c => c.WorldBounds()).ToList();
			foreach (Rigidbody body in FindObjects(typeof(Rigidbody)))
			{
				if (!body.isKinematic)
				{
					Vector3 step = body.velocity * Time.deltaTime;
					Collider own = body.GetComponent<Collider>();
					Bounds box = own != null && own.Live ? own.WorldBounds() : new Bounds();
					foreach (Vector3 axis in own != null && own.Live ? new[] { Vector3.right, Vector3.up, Vector3.forward } : new Vector3[0])
					{
						Vector3 part = Vector3.Scale(step, axis);
						Bounds moved = new Bounds(box.center + part, box.size);
						if (walls.Any(w => !w.Intersects(box) && w.Intersects(moved)))
						{
							step -= part;
						}
						else
						{
							box = moved;
						}
					}
					body.transform.position += step;
				}
			}
			List<Collider> colliders = Physics.LiveColliders();
			Bounds[] bounds = colliders.Select(c => c.WorldBounds()).ToArray();
			Component[] bodies = colliders.Select(c => c.Body()).ToArray();
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j]
						&& bounds[i].Intersects(bounds[j]) && !Physics.ignored.Contains(Physics.PairKey(a, b)))
					{
						now[Physics.PairKey(a, b)] = new[] { a, b };
					}
				}
			}
			foreach (KeyValuePair<long, Collider[]> pair in overlaps)
			{
				Collider[] p = pair.Value;
				if (!now.ContainsKey(pair.Key) && p[0].Live && p[1].Live)
				{
					SendTrigger("OnTriggerExit", p[0], p[1]);
				}
			}
			foreach (KeyValuePair<long, Collider[]> pair in now)
			{
				if (!overlaps.ContainsKey(pair.Key))
				{
					SendTrigger("OnTriggerEnter", pair.Value[0], pair.Value[1]);
				}
			}
			foreach (KeyValuePair<long, Collider[]> pair in now)
			{
				if (overlaps.ContainsKey(pair.Key))
				{
					SendTrigger("OnTriggerStay", pair.Value[0], pair.Value[1]);
				}
			}
			overlaps.Clear();
			foreach (KeyValuePair<long, Collider[]> pair in now)
			{
				overlaps[pair.Key] = pair.Value;
			}
		}

		// Each side hears of the other: the scripts on the collider's object, and on its Rigidbody's object when
		// that is another one. Disabled scripts hear it too, as in Unity.
		static void SendTrigger(string message, Collider a, Collider b)
		{
			SendTriggerTo(message, a, b);
			SendTriggerTo(message, b, a);
		}

		static void SendTriggerTo(string message, Collider to, Collider other)
		{
			if (!to.Live || !other.Live)
			{
				return;
			}
			GameObject go = to.gameObject;
			SendMessageTo(go, message, other);
			Rigidbody rb = to.Body() as Rigidbody;
			if (rb != null && rb.gameObject != go)
			{
				SendMessageTo(rb.gameObject, message, other);
			}
		}
	}
}
