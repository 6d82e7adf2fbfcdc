// Stand-in for UnityEngine.Bounds: an axis-aligned box given by its center and extents (half its size).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		/// <summary>
		/// Read-only in this stub; Unity's min and max have setters that move one corner and keep
		/// the other.
		/// </summary>
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		// Faces count as inside.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x
				&& point.y >= lo.y && point.y <= hi.y
				&& point.z >= lo.z && point.z <= hi.z;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		/// <summary>
		/// Private here, while Unity's SetMinMax is public.
		/// </summary>
		void SetMinMax(Vector3 lo, Vector3 hi)
		{
			m_Extents = (hi - lo) * 0.5f;
			m_Center = lo + m_Extents;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 otherLo = bounds.min;
			Vector3 otherHi = bounds.max;
			return lo.x <= otherHi.x && hi.x >= otherLo.x
				&& lo.y <= otherHi.y && hi.y >= otherLo.y
				&& lo.z <= otherHi.z && hi.z >= otherLo.z;
		}

		// Slab test. distance is where the ray enters the box; it is negative when the ray starts inside.
		// A box wholly behind the ray's origin is not hit.
		public bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 origin = ray.origin;
			Vector3 dir = ray.direction;
			Vector3 lo = min;
			Vector3 hi = max;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = axis == 0 ? origin.x : (axis == 1 ? origin.y : origin.z);
				float d = axis == 0 ? dir.x : (axis == 1 ? dir.y : dir.z);
				float l = axis == 0 ? lo.x : (axis == 1 ? lo.y : lo.z);
				float h = axis == 0 ? hi.x : (axis == 1 ? hi.y : hi.z);
				if (Math.Abs(d) < 1e-12f)
				{
					if (o < l || o > h)
					{
						return false;
					}
					continue;
				}
				float t1 = (l - o) / d;
				float t2 = (h - o) / d;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tMin)
				{
					tMin = t1;
				}
				if (t2 < tMax)
				{
					tMax = t2;
				}
				if (tMin > tMax || tMax < 0f)
				{
					return false;
				}
			}
			if (float.IsNegativeInfinity(tMin))
			{
				// Only possible for a zero direction with the origin inside.
				tMin = 0f;
			}
			distance = tMin;
			return true;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs)
		{
			return lhs.m_Center == rhs.m_Center && lhs.m_Extents == rhs.m_Extents;
		}

		public static bool operator !=(Bounds lhs, Bounds rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Bounds other)
		{
			return m_Center.Equals(other.m_Center) && m_Extents.Equals(other.m_Extents);
		}

		public override bool Equals(object other)
		{
			return other is Bounds && Equals((Bounds)other);
		}

		public override int GetHashCode()
		{
			return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
		}
	}
}
