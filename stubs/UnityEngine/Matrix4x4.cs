// Stand-in for UnityEngine.Matrix4x4: a 4x4 matrix acting on column vectors, field mRC is row R, column C.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Column-major index: row + column * 4.
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		// Translation * rotation * scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x2 = q.x * 2f;
			float y2 = q.y * 2f;
			float z2 = q.z * 2f;
			float xx = q.x * x2;
			float yy = q.y * y2;
			float zz = q.z * z2;
			float xy = q.x * y2;
			float xz = q.x * z2;
			float yz = q.y * z2;
			float wx = q.w * x2;
			float wy = q.w * y2;
			float wz = q.w * z2;
			Matrix4x4 m;
			m.m00 = (1f - (yy + zz)) * s.x;
			m.m10 = (xy + wz) * s.x;
			m.m20 = (xz - wy) * s.x;
			m.m30 = 0f;
			m.m01 = (xy - wz) * s.y;
			m.m11 = (1f - (xx + zz)) * s.y;
			m.m21 = (yz + wx) * s.y;
			m.m31 = 0f;
			m.m02 = (xz + wy) * s.z;
			m.m12 = (yz - wx) * s.z;
			m.m22 = (1f - (xx + yy)) * s.z;
			m.m32 = 0f;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = v.x;
			m.m11 = v.y;
			m.m22 = v.z;
			m.m33 = 1f;
			return m;
		}

		// General inverse by cofactors; a singular matrix gives the zero matrix.
		public Matrix4x4 inverse
		{
			get
			{
				double a00 = m00, a01 = m01, a02 = m02, a03 = m03;
				double a10 = m10, a11 = m11, a12 = m12, a13 = m13;
				double a20 = m20, a21 = m21, a22 = m22, a23 = m23;
				double a30 = m30, a31 = m31, a32 = m32, a33 = m33;

				double s0 = a00 * a11 - a10 * a01;
				double s1 = a00 * a12 - a10 * a02;
				double s2 = a00 * a13 - a10 * a03;
				double s3 = a01 * a12 - a11 * a02;
				double s4 = a01 * a13 - a11 * a03;
				double s5 = a02 * a13 - a12 * a03;

				double c5 = a22 * a33 - a32 * a23;
				double c4 = a21 * a33 - a31 * a23;
				double c3 = a21 * a32 - a31 * a22;
				double c2 = a20 * a33 - a30 * a23;
				double c1 = a20 * a32 - a30 * a22;
				double c0 = a20 * a31 - a30 * a21;

				double det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
				if (det == 0.0 || double.IsNaN(det) || double.IsInfinity(det))
				{
					return zero;
				}
				double inv = 1.0 / det;

				Matrix4x4 r;
				r.m00 = (float)((a11 * c5 - a12 * c4 + a13 * c3) * inv);
				r.m01 = (float)((-a01 * c5 + a02 * c4 - a03 * c3) * inv);
				r.m02 = (float)((a31 * s5 - a32 * s4 + a33 * s3) * inv);
				r.m03 = (float)((-a21 * s5 + a22 * s4 - a23 * s3) * inv);

				r.m10 = (float)((-a10 * c5 + a12 * c2 - a13 * c1) * inv);
				r.m11 = (float)((a00 * c5 - a02 * c2 + a03 * c1) * inv);
				r.m12 = (float)((-a30 * s5 + a32 * s2 - a33 * s1) * inv);
				r.m13 = (float)((a20 * s5 - a22 * s2 + a23 * s1) * inv);

				r.m20 = (float)((a10 * c4 - a11 * c2 + a13 * c0) * inv);
				r.m21 = (float)((-a00 * c4 + a01 * c2 - a03 * c0) * inv);
				r.m22 = (float)((a30 * s4 - a31 * s2 + a33 * s0) * inv);
				r.m23 = (float)((-a20 * s4 + a21 * s2 - a23 * s0) * inv);

				r.m30 = (float)((-a10 * c3 + a11 * c1 - a12 * c0) * inv);
				r.m31 = (float)((a00 * c3 - a01 * c1 + a02 * c0) * inv);
				r.m32 = (float)((-a30 * s3 + a31 * s1 - a32 * s0) * inv);
				r.m33 = (float)((a20 * s3 - a21 * s1 + a22 * s0) * inv);
				return r;
			}
		}

		// Full projective transform: divides by the resulting w.
		public Vector3 MultiplyPoint(Vector3 point)
		{
			float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
			float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
			float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
			float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		// Affine transform: ignores the bottom row.
		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}

		// Direction transform: ignores translation.
		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				m00 * vector.x + m01 * vector.y + m02 * vector.z,
				m10 * vector.x + m11 * vector.y + m12 * vector.z,
				m20 * vector.x + m21 * vector.y + m22 * vector.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					r[row, col] = lhs[row, 0] * rhs[0, col] + lhs[row, 1] * rhs[1, col]
						+ lhs[row, 2] * rhs[2, col] + lhs[row, 3] * rhs[3, col];
				}
			}
			return r;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 v)
		{
			return new Vector4(
				lhs.m00 * v.x + lhs.m01 * v.y + lhs.m02 * v.z + lhs.m03 * v.w,
				lhs.m10 * v.x + lhs.m11 * v.y + lhs.m12 * v.z + lhs.m13 * v.w,
				lhs.m20 * v.x + lhs.m21 * v.y + lhs.m22 * v.z + lhs.m23 * v.w,
				lhs.m30 * v.x + lhs.m31 * v.y + lhs.m32 * v.z + lhs.m33 * v.w);
		}

		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			// Compares all sixteen entries exactly, unlike Unity, whose operator compares the
			// columns with Vector4's approximate equality.
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return !lhs.Equals(rhs);
		}

		public bool Equals(Matrix4x4 other)
		{
			for (int i = 0; i < 16; i++)
			{
				if (this[i] != other[i])
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		public override int GetHashCode()
		{
			int h = 0;
			for (int i = 0; i < 16; i++)
			{
				h = h * 31 + this[i].GetHashCode();
			}
			return h;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture,
				"{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
