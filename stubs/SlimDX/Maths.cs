// Stand-in for SlimDX (managed DirectX; no package registry serves it), holding only what the 3D viewer
// (001_3DViewer) calls. The maths here (vectors, matrices, quaternions, colours, bounds, rays) does the real
// work, in Direct3D's conventions: row vectors, v' = v * M, left-handed. Direct3D9.cs and DirectInput.cs are
// plain stand-ins: the device accepts every call and draws nothing; the mesh keeps its triangles for ray tests.
using System;

namespace SlimDX
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public static readonly Vector3 Zero = new Vector3();

		public Vector3(float value)
		{
			X = Y = Z = value;
		}

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public void Normalize()
		{
			float length = Length();
			if (length > 0)
			{
				X /= length;
				Y /= length;
				Z /= length;
			}
		}

		public static Vector3 Normalize(Vector3 v)
		{
			v.Normalize();
			return v;
		}

		public static Vector3 Multiply(Vector3 v, float scale)
		{
			return new Vector3(v.X * scale, v.Y * scale, v.Z * scale);
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static Vector3 Minimize(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
		}

		public static Vector3 Maximize(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
		}

		// (x, y, z, 1) * m, divided by the resulting w.
		public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
		{
			float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
			return Multiply(new Vector3(
				v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
				v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
				v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43), 1 / w);
		}

		// (x, y, z, 0) * m: a direction, translation left out.
		public static Vector3 TransformNormal(Vector3 v, Matrix m)
		{
			return new Vector3(
				v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
				v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
				v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 v, float scale)
		{
			return Multiply(v, scale);
		}
	}

	public struct Quaternion
	{
		public float X, Y, Z, W;

		public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);

		public Quaternion(float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public static Quaternion RotationAxis(Vector3 axis, float angle)
		{
			axis.Normalize();
			float s = (float)Math.Sin(angle / 2);
			return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle / 2));
		}
	}

	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static readonly Matrix Identity = new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

		/// <summary>
		/// Indices outside 0 to 3 are not checked in this stub. The getter and setter both pick a
		/// field by row * 4 + column, so (1, 5) reaches M32, and any sum below 0 or above 15 falls
		/// through to M44. SlimDX's Matrix indexer instead throws ArgumentOutOfRangeException when
		/// a row or column is outside 0 to 3.
		/// </summary>
		public float this[int row, int column]
		{
			get
			{
				switch (row * 4 + column)
				{
				case 0: return M11; case 1: return M12; case 2: return M13; case 3: return M14;
				case 4: return M21; case 5: return M22; case 6: return M23; case 7: return M24;
				case 8: return M31; case 9: return M32; case 10: return M33; case 11: return M34;
				case 12: return M41; case 13: return M42; case 14: return M43; default: return M44;
				}
			}
			set
			{
				switch (row * 4 + column)
				{
				case 0: M11 = value; break; case 1: M12 = value; break; case 2: M13 = value; break; case 3: M14 = value; break;
				case 4: M21 = value; break; case 5: M22 = value; break; case 6: M23 = value; break; case 7: M24 = value; break;
				case 8: M31 = value; break; case 9: M32 = value; break; case 10: M33 = value; break; case 11: M34 = value; break;
				case 12: M41 = value; break; case 13: M42 = value; break; case 14: M43 = value; break; default: M44 = value; break;
				}
			}
		}

		public static Matrix Scaling(Vector3 scale)
		{
			return new Matrix { M11 = scale.X, M22 = scale.Y, M33 = scale.Z, M44 = 1 };
		}

		public static Matrix Translation(Vector3 v)
		{
			Matrix m = Identity;
			m.M41 = v.X;
			m.M42 = v.Y;
			m.M43 = v.Z;
			return m;
		}

		public static Matrix RotationQuaternion(Quaternion q)
		{
			float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
			float xy = q.X * q.Y, xz = q.X * q.Z, yz = q.Y * q.Z;
			float xw = q.X * q.W, yw = q.Y * q.W, zw = q.Z * q.W;
			return new Matrix {
				M11 = 1 - 2 * (yy + zz), M12 = 2 * (xy + zw), M13 = 2 * (xz - yw),
				M21 = 2 * (xy - zw), M22 = 1 - 2 * (xx + zz), M23 = 2 * (yz + xw),
				M31 = 2 * (xz + yw), M32 = 2 * (yz - xw), M33 = 1 - 2 * (xx + yy),
				M44 = 1 };
		}

		public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up)
		{
			Vector3 z = Vector3.Normalize(target - eye);
			Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
			Vector3 y = Vector3.Cross(z, x);
			return new Matrix {
				M11 = x.X, M12 = y.X, M13 = z.X,
				M21 = x.Y, M22 = y.Y, M23 = z.Y,
				M31 = x.Z, M32 = y.Z, M33 = z.Z,
				M41 = -Vector3.Dot(x, eye), M42 = -Vector3.Dot(y, eye), M43 = -Vector3.Dot(z, eye), M44 = 1 };
		}

		public static Matrix PerspectiveFovLH(float fov, float aspect, float znear, float zfar)
		{
			float yScale = (float)(1 / Math.Tan(fov / 2));
			return new Matrix {
				M11 = yScale / aspect, M22 = yScale, M33 = zfar / (zfar - znear), M34 = 1,
				M43 = -znear * zfar / (zfar - znear) };
		}

		public static Matrix Multiply(Matrix a, Matrix b)
		{
			Matrix r = new Matrix();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
				}
			}
			return r;
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			return Multiply(a, b);
		}

		// Gauss-Jordan elimination with partial pivoting; a singular matrix comes back unchanged.
		public static Matrix Invert(Matrix m)
		{
			Matrix a = m, r = Identity;
			for (int c = 0; c < 4; c++)
			{
				int pivot = c;
				for (int i = c + 1; i < 4; i++)
				{
					if (Math.Abs(a[i, c]) > Math.Abs(a[pivot, c]))
						pivot = i;
				}
				if (a[pivot, c] == 0)
					return m;
				for (int j = 0; j < 4; j++)
				{
					float t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t;
					t = r[c, j]; r[c, j] = r[pivot, j]; r[pivot, j] = t;
				}
				float d = a[c, c];
				for (int j = 0; j < 4; j++)
				{
					a[c, j] /= d;
					r[c, j] /= d;
				}
				for (int i = 0; i < 4; i++)
				{
					float f = a[i, c];
					if (i == c || f == 0)
						continue;
					for (int j = 0; j < 4; j++)
					{
						a[i, j] -= f * a[c, j];
						r[i, j] -= f * r[c, j];
					}
				}
			}
			return r;
		}

		public void Invert()
		{
			this = Invert(this);
		}
	}

	public struct Color3
	{
		public float Red, Green, Blue;

		public Color3(float red, float green, float blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}
	}

	public struct Color4
	{
		public float Alpha, Red, Green, Blue;

		public Color4(float red, float green, float blue)
			: this(1, red, green, blue)
		{
		}

		public Color4(float alpha, float red, float green, float blue)
		{
			Alpha = alpha;
			Red = red;
			Green = green;
			Blue = blue;
		}

		public int ToArgb()
		{
			return (int)(Alpha * 255) << 24 | (int)(Red * 255) << 16 | (int)(Green * 255) << 8 | (int)(Blue * 255);
		}

		public static implicit operator Color4(System.Drawing.Color c)
		{
			return new Color4(c.A / 255f, c.R / 255f, c.G / 255f, c.B / 255f);
		}
	}

	public struct BoundingBox
	{
		public Vector3 Minimum, Maximum;

		public BoundingBox(Vector3 minimum, Vector3 maximum)
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		public static BoundingBox Merge(BoundingBox a, BoundingBox b)
		{
			return new BoundingBox(Vector3.Minimize(a.Minimum, b.Minimum), Vector3.Maximize(a.Maximum, b.Maximum));
		}
	}

	public struct BoundingSphere
	{
		public Vector3 Center;
		public float Radius;

		public BoundingSphere(Vector3 center, float radius)
		{
			Center = center;
			Radius = radius;
		}
	}

	public struct Ray
	{
		public Vector3 Position, Direction;

		public Ray(Vector3 position, Vector3 direction)
		{
			Position = position;
			Direction = direction;
		}

		// distance is the ray parameter t of the nearest point in front: Position + t * Direction.
		public static bool Intersects(Ray ray, BoundingSphere sphere, out float distance)
		{
			Vector3 m = ray.Position - sphere.Center;
			float a = Vector3.Dot(ray.Direction, ray.Direction);
			float b = Vector3.Dot(m, ray.Direction);
			float c = Vector3.Dot(m, m) - sphere.Radius * sphere.Radius;
			float disc = b * b - a * c;
			distance = 0;
			if (a == 0 || disc < 0 || (c > 0 && b > 0))
				return false;
			distance = Math.Max(0, (-b - (float)Math.Sqrt(disc)) / a);
			return true;
		}

		// Moeller-Trumbore: a hit in front of the ray's position, from either side of the triangle.
		public static bool Intersects(Ray ray, Vector3 v1, Vector3 v2, Vector3 v3, out float distance)
		{
			distance = 0;
			Vector3 e1 = v2 - v1, e2 = v3 - v1;
			Vector3 p = Vector3.Cross(ray.Direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Math.Abs(det) < 1e-12f)
				return false;
			Vector3 s = ray.Position - v1;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0 || u > 1)
				return false;
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(ray.Direction, q) / det;
			if (v < 0 || u + v > 1)
				return false;
			distance = Vector3.Dot(e2, q) / det;
			return distance >= 0;
		}
	}
}
