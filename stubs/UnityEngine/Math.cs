// Stand-in for the Unity engine's math types (vectors, quaternion, matrix, Mathf, colors, rects,
// bounds, rays, planes, random numbers, animation curves, gradients and layer masks).
// Left-handed space, angles in degrees, Euler order Z then X then Y. Only what the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		// 0 is x, 1 is y
		public float this[int index]
		{
			// This indexer can only be read here; Unity's Vector2 indexer can also be set.
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
				}
				throw new IndexOutOfRangeException("Invalid Vector2 index");
			}
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 Scale(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x * b.x, a.y * b.y);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3
	{
		// Below this squared length a vector counts as zero
		private const float kEpsilonSqr = 1e-10f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y)
		{
			this.x = x;
			this.y = y;
			z = 0f;
		}

		// 0 is x, 1 is y, 2 is z
		public float this[int index]
		{
			// This indexer can only be read here; Unity's Vector3 indexer can also be set.
			get
			{
				switch (index)
				{
					case 0: return x;
					case 1: return y;
					case 2: return z;
				}
				throw new IndexOutOfRangeException("Invalid Vector3 index");
			}
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }

		public Vector3 normalized
		{
			get
			{
				Vector3 v = this;
				v.Normalize();
				return v;
			}
		}

		// Unit length, or zero when too short to have a direction
		public void Normalize()
		{
			float fMag = magnitude;
			if (fMag > 1e-5f)
			{
				x /= fMag;
				y /= fMag;
				z /= fMag;
			}
			else
			{
				x = y = z = 0f;
			}
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public static float SqrMagnitude(Vector3 v)
		{
			return v.sqrMagnitude;
		}

		public static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// Unsigned angle in degrees
		public static float Angle(Vector3 from, Vector3 to)
		{
			float fDen = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (fDen < 1e-15f)
			{
				return 0f;
			}
			float fCos = Mathf.Clamp(Dot(from, to) / fDen, -1f, 1f);
			return MathF.Acos(fCos) * Mathf.Rad2Deg;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		// Turns the direction along the arc and blends the length linearly
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float fMagA = a.magnitude;
			float fMagB = b.magnitude;
			if (fMagA < 1e-6f || fMagB < 1e-6f)
			{
				return Lerp(a, b, t);
			}
			Vector3 vDirA = a / fMagA;
			Vector3 vDirB = b / fMagB;
			float fCos = Mathf.Clamp(Dot(vDirA, vDirB), -1f, 1f);
			float fAngle = MathF.Acos(fCos);
			float fMag = fMagA + (fMagB - fMagA) * t;
			if (fAngle < 1e-5f)
			{
				return Lerp(vDirA, vDirB, t).normalized * fMag;
			}
			Vector3 vAxis = Cross(vDirA, vDirB);
			if (vAxis.sqrMagnitude < 1e-12f)
			{
				// Opposite directions: any axis at right angles will do
				vAxis = Cross(vDirA, Mathf.Abs(vDirA.x) < 0.9f ? right : up);
			}
			Quaternion qTurn = Quaternion.AngleAxis(fAngle * t * Mathf.Rad2Deg, vAxis);
			return (qTurn * vDirA) * fMag;
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 vDelta = target - current;
			float fDist = vDelta.magnitude;
			if (fDist <= maxDistanceDelta || fDist == 0f)
			{
				return target;
			}
			return current + vDelta / fDist * maxDistanceDelta;
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity);
		}

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
		{
			float fDeltaTime = Mathf.FrameDeltaTime();
			if (fDeltaTime <= 0f)
			{
				return current;
			}
			// Critically damped spring, the same as Mathf.SmoothDamp but on the vector
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float fOmega = 2f / smoothTime;
			float fX = fOmega * fDeltaTime;
			float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
			Vector3 vChange = current - target;
			Vector3 vOriginalTo = target;
			float fMaxChange = maxSpeed * smoothTime;
			if (vChange.sqrMagnitude > fMaxChange * fMaxChange)
			{
				vChange = vChange.normalized * fMaxChange;
			}
			target = current - vChange;
			Vector3 vTemp = (currentVelocity + vChange * fOmega) * fDeltaTime;
			currentVelocity = (currentVelocity - vTemp * fOmega) * fExp;
			Vector3 vOutput = target + (vChange + vTemp) * fExp;
			// No overshoot past the original target
			if (Dot(vOriginalTo - current, vOutput - vOriginalTo) > 0f)
			{
				vOutput = vOriginalTo;
				currentVelocity = (vOutput - vOriginalTo) / fDeltaTime;
			}
			return vOutput;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		// Approximate, like the engine: equal when closer than 1e-5
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < kEpsilonSqr; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees in [0, 360)
		public Vector3 eulerAngles
		{
			// This property can only be read here; in Unity eulerAngles can also be set, which
			// replaces the rotation with the one the angles describe.
			get
			{
				// Rotation matrix entries needed for R = Ry * Rx * Rz
				float r02 = 2f * (x * z + w * y);
				float r10 = 2f * (x * y + w * z);
				float r11 = 1f - 2f * (x * x + z * z);
				float r12 = 2f * (y * z - w * x);
				float r22 = 1f - 2f * (x * x + y * y);
				float fSinX = Mathf.Clamp(-r12, -1f, 1f);
				float fX = MathF.Asin(fSinX);
				float fY;
				float fZ;
				if (MathF.Abs(fSinX) < 0.99999f)
				{
					fY = MathF.Atan2(r02, r22);
					fZ = MathF.Atan2(r10, r11);
				}
				else
				{
					// Gimbal lock: put all the turn about Y
					float r00 = 1f - 2f * (y * y + z * z);
					float r20 = 2f * (x * z - w * y);
					fY = MathF.Atan2(-r20, r00);
					fZ = 0f;
				}
				return new Vector3(WrapDegrees(fX * Mathf.Rad2Deg), WrapDegrees(fY * Mathf.Rad2Deg), WrapDegrees(fZ * Mathf.Rad2Deg));
			}
		}

		private static float WrapDegrees(float fAngle)
		{
			fAngle %= 360f;
			if (fAngle < 0f)
			{
				fAngle += 360f;
			}
			return fAngle >= 360f ? 0f : fAngle;
		}

		// Rotates z degrees about Z, then x about X, then y about Y
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 vAxis = axis.normalized;
			if (vAxis.sqrMagnitude == 0f)
			{
				return identity;
			}
			float fHalf = angle * Mathf.Deg2Rad * 0.5f;
			float fSin = MathF.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, MathF.Cos(fHalf));
		}

		// Rotation whose forward is the given direction and whose up is as near world up as it can be
		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// Rotation whose forward is the given direction and whose up is as near the given up as it can be
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 vZ = forward.normalized;
			// A zero forward gives identity silently here; Unity also returns identity, but logs
			// that the viewing vector is zero.
			if (vZ.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 vX = Vector3.Cross(upwards, vZ);
			if (vX.sqrMagnitude < 1e-12f)
			{
				// Looking along the up direction
				return FromToRotation(Vector3.forward, vZ);
			}
			vX.Normalize();
			Vector3 vY = Vector3.Cross(vZ, vX);
			return FromAxes(vX, vY, vZ);
		}

		// Quaternion of the rotation matrix whose columns are the given unit axes
		private static Quaternion FromAxes(Vector3 vX, Vector3 vY, Vector3 vZ)
		{
			float fTrace = vX.x + vY.y + vZ.z;
			Quaternion q;
			if (fTrace > 0f)
			{
				float s = MathF.Sqrt(fTrace + 1f) * 2f;
				q = new Quaternion((vY.z - vZ.y) / s, (vZ.x - vX.z) / s, (vX.y - vY.x) / s, 0.25f * s);
			}
			else if (vX.x > vY.y && vX.x > vZ.z)
			{
				float s = MathF.Sqrt(1f + vX.x - vY.y - vZ.z) * 2f;
				q = new Quaternion(0.25f * s, (vY.x + vX.y) / s, (vZ.x + vX.z) / s, (vY.z - vZ.y) / s);
			}
			else if (vY.y > vZ.z)
			{
				float s = MathF.Sqrt(1f + vY.y - vX.x - vZ.z) * 2f;
				q = new Quaternion((vY.x + vX.y) / s, 0.25f * s, (vZ.y + vY.z) / s, (vZ.x - vX.z) / s);
			}
			else
			{
				float s = MathF.Sqrt(1f + vZ.z - vX.x - vY.y) * 2f;
				q = new Quaternion((vZ.x + vX.z) / s, (vZ.y + vY.z) / s, 0.25f * s, (vX.y - vY.x) / s);
			}
			return Normalized(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 vFrom = fromDirection.normalized;
			Vector3 vTo = toDirection.normalized;
			if (vFrom.sqrMagnitude == 0f || vTo.sqrMagnitude == 0f)
			{
				return identity;
			}
			float fDot = Vector3.Dot(vFrom, vTo);
			if (fDot < -0.999999f)
			{
				// Half turn about any axis at right angles to the start
				Vector3 vAxis = Vector3.Cross(vFrom, MathF.Abs(vFrom.x) < 0.9f ? Vector3.right : Vector3.up);
				return AngleAxis(180f, vAxis);
			}
			Vector3 vCross = Vector3.Cross(vFrom, vTo);
			return Normalized(new Quaternion(vCross.x, vCross.y, vCross.z, 1f + fDot));
		}

		public void SetFromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			this = FromToRotation(fromDirection, toDirection);
		}

		public void SetLookRotation(Vector3 view)
		{
			this = LookRotation(view);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float fNorm = Dot(rotation, rotation);
			if (fNorm == 0f)
			{
				return rotation;
			}
			return new Quaternion(-rotation.x / fNorm, -rotation.y / fNorm, -rotation.z / fNorm, rotation.w / fNorm);
		}

		// Angle in degrees between two rotations
		public static float Angle(Quaternion a, Quaternion b)
		{
			float fDot = MathF.Min(MathF.Abs(Dot(a, b)), 1f);
			return fDot > 0.999999f ? 0f : MathF.Acos(fDot) * 2f * Mathf.Rad2Deg;
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float fDot = Dot(a, b);
			if (fDot < 0f)
			{
				// Take the short way round
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				fDot = -fDot;
			}
			if (fDot > 0.9995f)
			{
				return Lerp(a, b, t);
			}
			float fTheta = MathF.Acos(fDot);
			float fSin = MathF.Sin(fTheta);
			float fA = MathF.Sin((1f - t) * fTheta) / fSin;
			float fB = MathF.Sin(t * fTheta) / fSin;
			return Normalized(new Quaternion(a.x * fA + b.x * fB, a.y * fA + b.y * fB, a.z * fA + b.z * fB, a.w * fA + b.w * fB));
		}

		// Blends the components along the short way and normalizes
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float fSign = Dot(a, b) < 0f ? -1f : 1f;
			float fA = 1f - t;
			float fB = t * fSign;
			return Normalized(new Quaternion(a.x * fA + b.x * fB, a.y * fA + b.y * fB, a.z * fA + b.z * fB, a.w * fA + b.w * fB));
		}

		private static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		private static Quaternion Normalized(Quaternion q)
		{
			float fMag = MathF.Sqrt(Dot(q, q));
			if (fMag < 1e-12f)
			{
				return identity;
			}
			return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
		}

		// Rotation b first, then a
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			// v' = v + w t + q x t, with t = 2 (q x v)
			Vector3 vQ = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 vT = Vector3.Cross(vQ, point) * 2f;
			return point + vT * rotation.w + Vector3.Cross(vQ, vT);
		}
	}

	// 4x4 matrix of floats; mRC is row R, column C. Points are columns (M * v)
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = m.m11 = m.m22 = m.m33 = 1f;
				return m;
			}
		}

		public float this[int row, int column]
		{
			get
			{
				if (row < 0 || row > 3 || column < 0 || column > 3)
				{
					throw new IndexOutOfRangeException("Invalid matrix index");
				}
				switch (row * 4 + column)
				{
					case 0: return m00;
					case 1: return m01;
					case 2: return m02;
					case 3: return m03;
					case 4: return m10;
					case 5: return m11;
					case 6: return m12;
					case 7: return m13;
					case 8: return m20;
					case 9: return m21;
					case 10: return m22;
					case 11: return m23;
					case 12: return m30;
					case 13: return m31;
					case 14: return m32;
					default: return m33;
				}
			}
			set
			{
				if (row < 0 || row > 3 || column < 0 || column > 3)
				{
					throw new IndexOutOfRangeException("Invalid matrix index");
				}
				switch (row * 4 + column)
				{
					case 0: m00 = value; break;
					case 1: m01 = value; break;
					case 2: m02 = value; break;
					case 3: m03 = value; break;
					case 4: m10 = value; break;
					case 5: m11 = value; break;
					case 6: m12 = value; break;
					case 7: m13 = value; break;
					case 8: m20 = value; break;
					case 9: m21 = value; break;
					case 10: m22 = value; break;
					case 11: m23 = value; break;
					case 12: m30 = value; break;
					case 13: m31 = value; break;
					case 14: m32 = value; break;
					case 15: m33 = value; break;
				}
			}
		}

		public void SetRow(int index, Vector4 row)
		{
			this[index, 0] = row.x;
			this[index, 1] = row.y;
			this[index, 2] = row.z;
			this[index, 3] = row.w;
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
					{
						m[r, c] = this[c, r];
					}
				}
				return m;
			}
		}

		// The inverse by cofactors; a singular matrix gives the zero matrix
		public Matrix4x4 inverse
		{
			get
			{
				float[] a = new float[16];
				for (int i = 0; i < 16; i++)
				{
					a[i] = this[i / 4, i % 4];
				}
				float[] inv = new float[16];
				inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
				inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
				inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
				inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
				inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
				inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
				inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
				inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
				inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
				inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
				inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
				inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
				inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
				inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
				inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
				inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
				float fDet = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
				Matrix4x4 m = new Matrix4x4();
				if (fDet == 0f)
				{
					return m;
				}
				for (int i = 0; i < 16; i++)
				{
					m[i / 4, i % 4] = inv[i] / fDet;
				}
				return m;
			}
		}

		// Translation, rotation and scale: scales first, then rotates, then moves
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 vX = q * Vector3.right * s.x;
			Vector3 vY = q * Vector3.up * s.y;
			Vector3 vZ = q * Vector3.forward * s.z;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = vX.x; m.m01 = vY.x; m.m02 = vZ.x; m.m03 = pos.x;
			m.m10 = vX.y; m.m11 = vY.y; m.m12 = vZ.y; m.m13 = pos.y;
			m.m20 = vX.z; m.m21 = vY.z; m.m22 = vZ.z; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 Scale(Vector3 vector)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = vector.x;
			m.m11 = vector.y;
			m.m22 = vector.z;
			m.m33 = 1f;
			return m;
		}

		// Orthographic projection to the -1..1 clip cube
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			m.m33 = 1f;
			return m;
		}

		// Perspective projection; fov is the vertical angle in degrees
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float fCot = 1f / MathF.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float fDepth = zNear - zFar;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = fCot / aspect;
			m.m11 = fCot;
			m.m22 = (zFar + zNear) / fDepth;
			m.m23 = 2f * zFar * zNear / fDepth;
			m.m32 = -1f;
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
				}
			}
			return m;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}
	}

	public static class Mathf
	{
		public const float PI = MathF.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;

		// Smallest float step near zero, for Approximately
		private const float kEpsilon = float.Epsilon;

		public static float Sin(float f) { return MathF.Sin(f); }
		public static float Cos(float f) { return MathF.Cos(f); }
		public static float Asin(float f) { return MathF.Asin(f); }
		public static float Acos(float f) { return MathF.Acos(f); }
		public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
		public static float Sqrt(float f) { return MathF.Sqrt(f); }
		public static float Pow(float f, float p) { return MathF.Pow(f, p); }
		public static float Ceil(float f) { return MathF.Ceiling(f); }

		public static float Abs(float f) { return MathF.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		// 1 for zero and positive numbers, else -1
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		// Halves go to the even number
		public static int RoundToInt(float f) { return (int)MathF.Round(f); }
		public static int FloorToInt(float f) { return (int)MathF.Floor(f); }
		public static int CeilToInt(float f) { return (int)MathF.Ceiling(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			return value > max ? max : value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				return min;
			}
			return value > max ? max : value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		// Where value lies between a and b, as 0..1
		public static float InverseLerp(float a, float b, float value)
		{
			if (a == b)
			{
				return 0f;
			}
			return Clamp01((value - a) / (b - a));
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		// Loops t into 0..length
		public static float Repeat(float t, float length)
		{
			return Clamp(t - MathF.Floor(t / length) * length, 0f, length);
		}

		// Goes 0..length and back
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), kEpsilon * 8f);
		}

		// Shortest signed difference of two angles in degrees
		private static float DeltaAngle(float current, float target)
		{
			// Unity exposes this as the public Mathf.DeltaAngle; here it is private, and only
			// SmoothDampAngle uses it.
			float fDelta = Repeat(target - current, 360f);
			if (fDelta > 180f)
			{
				fDelta -= 360f;
			}
			return fDelta;
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			float fDeltaTime = FrameDeltaTime();
			if (fDeltaTime <= 0f)
			{
				return current;
			}
			// Critically damped spring; the exponential is approximated by a polynomial
			smoothTime = Max(0.0001f, smoothTime);
			float fOmega = 2f / smoothTime;
			float fX = fOmega * fDeltaTime;
			float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
			float fChange = current - target;
			float fOriginalTo = target;
			target = current - fChange;
			float fTemp = (currentVelocity + fOmega * fChange) * fDeltaTime;
			currentVelocity = (currentVelocity - fOmega * fTemp) * fExp;
			float fOutput = target + (fChange + fTemp) * fExp;
			// No overshoot past the original target
			if (fOriginalTo - current > 0f == fOutput > fOriginalTo)
			{
				fOutput = fOriginalTo;
				currentVelocity = (fOutput - fOriginalTo) / fDeltaTime;
			}
			return fOutput;
		}

		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
		{
			target = current + DeltaAngle(current, target);
			return SmoothDamp(current, target, ref currentVelocity, smoothTime);
		}

		// The frame's time step for the calls that take none.
		internal static float FrameDeltaTime()
		{
			// Inside FixedUpdate this is still the frame step here, while Unity's Time.deltaTime
			// there is fixedDeltaTime, so a SmoothDamp called from FixedUpdate moves by a
			// different amount than it would in Unity.
			return Time.deltaTime;
		}

		// Gradient noise on a unit grid, 0..1, 0.5 on the grid points
		public static float PerlinNoise(float x, float y)
		{
			// The noise comes from this file's own permutation, so values do not match Unity's for
			// the same coordinates; Unity's result can also stray slightly below 0 or above 1,
			// where this one is clamped to 0..1.
			int nX = (int)MathF.Floor(x);
			int nY = (int)MathF.Floor(y);
			float fX = x - nX;
			float fY = y - nY;
			nX &= 255;
			nY &= 255;
			float fU = Fade(fX);
			float fV = Fade(fY);
			int[] p = NoisePerm;
			float n00 = NoiseGrad(p[p[nX] + nY], fX, fY);
			float n10 = NoiseGrad(p[p[nX + 1] + nY], fX - 1f, fY);
			float n01 = NoiseGrad(p[p[nX] + nY + 1], fX, fY - 1f);
			float n11 = NoiseGrad(p[p[nX + 1] + nY + 1], fX - 1f, fY - 1f);
			float n0 = n00 + (n10 - n00) * fU;
			float n1 = n01 + (n11 - n01) * fU;
			float n = n0 + (n1 - n0) * fV;
			return Clamp01(0.5f + n * 0.5f);
		}

		private static float Fade(float t)
		{
			return t * t * t * (t * (t * 6f - 15f) + 10f);
		}

		// One of eight directions picked by the hash, dotted with the offset
		private static float NoiseGrad(int nHash, float x, float y)
		{
			switch (nHash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		// Fixed shuffle of 0..255, doubled so that p[i + 1] never wraps
		private static int[] s_vNoisePerm;

		private static int[] NoisePerm
		{
			get
			{
				if (s_vNoisePerm == null)
				{
					int[] vPerm = new int[256];
					for (int i = 0; i < 256; i++)
					{
						vPerm[i] = i;
					}
					uint nState = 2463534242u;
					for (int i = 255; i > 0; i--)
					{
						nState ^= nState << 13;
						nState ^= nState >> 17;
						nState ^= nState << 5;
						int j = (int)(nState % (uint)(i + 1));
						int nTmp = vPerm[i];
						vPerm[i] = vPerm[j];
						vPerm[j] = nTmp;
					}
					int[] vDouble = new int[512];
					for (int i = 0; i < 512; i++)
					{
						vDouble[i] = vPerm[i & 255];
					}
					s_vNoisePerm = vDouble;
				}
				return s_vNoisePerm;
			}
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator -(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		public static Color operator *(Color a, float b) { return new Color(a.r * b, a.g * b, a.b * b, a.a * b); }

		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static byte ToByte(float f)
		{
			return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		// Moving one edge keeps the opposite edge in place
		public float xMin
		{
			get { return x; }
			set
			{
				float fMax = xMax;
				x = value;
				width = fMax - x;
			}
		}

		public float xMax
		{
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMin
		{
			get { return y; }
			set
			{
				float fMax = yMax;
				y = value;
				height = fMax - y;
			}
		}

		public float yMax
		{
			get { return y + height; }
			set { height = value - y; }
		}

		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }

		// Setting the center keeps the size
		public Vector2 center
		{
			get { return new Vector2(x + width * 0.5f, y + height * 0.5f); }
			set
			{
				x = value.x - width * 0.5f;
				y = value.y - height * 0.5f;
			}
		}
	}

	// Axis-aligned box
	public struct Bounds
	{
		private Vector3 m_vCenter;
		private Vector3 m_vExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_vCenter = center;
			m_vExtents = size * 0.5f;
		}

		public Vector3 center
		{
			get { return m_vCenter; }
			set { m_vCenter = value; }
		}

		// Half the size
		public Vector3 extents
		{
			get { return m_vExtents; }
			set { m_vExtents = value; }
		}

		public Vector3 size
		{
			get { return m_vExtents * 2f; }
			set { m_vExtents = value * 0.5f; }
		}

		public Vector3 min { get { return m_vCenter - m_vExtents; } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_vExtents = (max - min) * 0.5f;
			m_vCenter = min + m_vExtents;
		}
	}

	public struct Ray
	{
		private Vector3 m_vOrigin;
		private Vector3 m_vDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_vOrigin = origin;
			m_vDirection = direction.normalized;
		}

		public Vector3 origin { get { return m_vOrigin; } }

		// Unit length
		public Vector3 direction { get { return m_vDirection; } }
	}

	// The points p with Dot(normal, p) + distance == 0
	public struct Plane
	{
		private Vector3 m_vNormal;
		private float m_fDistance;

		public Plane(Vector3 inNormal, float d)
		{
			m_vNormal = inNormal.normalized;
			m_fDistance = d;
		}

		public Vector3 normal
		{
			get { return m_vNormal; }
			set { m_vNormal = value; }
		}

		public float distance
		{
			get { return m_fDistance; }
			set { m_fDistance = value; }
		}

		// Signed: positive on the side the normal points to
		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(m_vNormal, point) + m_fDistance;
		}

		// Distance along the ray to the plane; false when parallel or behind the origin
		public bool Raycast(Ray ray, out float enter)
		{
			float fDirDot = Vector3.Dot(ray.direction, m_vNormal);
			float fOriginDist = -Vector3.Dot(ray.origin, m_vNormal) - m_fDistance;
			if (Mathf.Approximately(fDirDot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = fOriginDist / fDirDot;
			return enter > 0f;
		}
	}

	public static class Random
	{
		/// <summary>
		/// Values come from System.Random, so no seed reproduces Unity's sequence; the seed can
		/// only be set through the internal Reseed (EngineLoop.Reset passes 0), not through Unity's
		/// Random.InitState.
		/// </summary>
		private static System.Random s_Rnd = new System.Random();

		// A new run starts the same sequence again, so that runs repeat.
		internal static void Reseed(int seed)
		{
			s_Rnd = new System.Random(seed);
		}

		// 0..1, both ends included
		public static float value
		{
			get { return s_Rnd.Next(0x1000001) / (float)0x1000000; }
		}

		// min..max, both ends included
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1; min when the range is empty
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max > min)
			{
				return (int)(min + (long)(s_Rnd.NextDouble() * ((long)max - min)));
			}
			// Reversed range: max+1..min
			return (int)(min - (long)(s_Rnd.NextDouble() * ((long)min - max)));
		}

		// Uniform on the unit sphere
		public static Vector3 onUnitSphere
		{
			get
			{
				float fZ = (float)(s_Rnd.NextDouble() * 2.0 - 1.0);
				float fPhi = (float)(s_Rnd.NextDouble() * 2.0 * Math.PI);
				float fR = MathF.Sqrt(MathF.Max(0f, 1f - fZ * fZ));
				return new Vector3(fR * MathF.Cos(fPhi), fR * MathF.Sin(fPhi), fZ);
			}
		}

		// Uniform inside the unit ball
		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * MathF.Cbrt((float)s_Rnd.NextDouble()); }
		}
	}

	public struct Keyframe
	{
		private float m_fTime;
		private float m_fValue;
		private float m_fInTangent;
		private float m_fOutTangent;

		public Keyframe(float time, float value)
		{
			m_fTime = time;
			m_fValue = value;
			m_fInTangent = 0f;
			m_fOutTangent = 0f;
		}

		public float time
		{
			get { return m_fTime; }
			set { m_fTime = value; }
		}

		public float value
		{
			get { return m_fValue; }
			set { m_fValue = value; }
		}

		// Slopes on each side of the key; an infinite slope makes the curve step
		public float inTangent
		{
			get { return m_fInTangent; }
			set { m_fInTangent = value; }
		}

		public float outTangent
		{
			get { return m_fOutTangent; }
			set { m_fOutTangent = value; }
		}
	}

	// Keys sorted by time, cubic Hermite between them, held flat before the first and after the last
	public class AnimationCurve
	{
		private readonly List<Keyframe> m_vKeys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float fSlope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			Keyframe k0 = new Keyframe(timeStart, valueStart);
			Keyframe k1 = new Keyframe(timeEnd, valueEnd);
			k0.inTangent = k0.outTangent = fSlope;
			k1.inTangent = k1.outTangent = fSlope;
			AnimationCurve coCurve = new AnimationCurve();
			coCurve.keys = new Keyframe[] { k0, k1 };
			return coCurve;
		}

		// A copy; setting it replaces all keys
		public Keyframe[] keys
		{
			get { return m_vKeys.ToArray(); }
			set
			{
				m_vKeys.Clear();
				if (value != null)
				{
					m_vKeys.AddRange(value);
					m_vKeys.Sort((k0, k1) => k0.time.CompareTo(k1.time));
				}
			}
		}

		public int length { get { return m_vKeys.Count; } }

		// Index of the new key, or -1 when a key already has that time
		public int AddKey(Keyframe key)
		{
			int nIdx = 0;
			while (nIdx < m_vKeys.Count && m_vKeys[nIdx].time < key.time)
			{
				nIdx++;
			}
			if (nIdx < m_vKeys.Count && m_vKeys[nIdx].time == key.time)
			{
				return -1;
			}
			m_vKeys.Insert(nIdx, key);
			return nIdx;
		}

		// The new key gets smooth tangents from its neighbours
		public int AddKey(float time, float value)
		{
			int nIdx = AddKey(new Keyframe(time, value));
			if (nIdx >= 0)
			{
				SmoothTangents(nIdx, 0f);
			}
			return nIdx;
		}

		// Both tangents of the key become the mean slope to its neighbours. The weight only matters
		// for weighted tangents, which this stand-in has not
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= m_vKeys.Count)
			{
				return;
			}
			Keyframe k = m_vKeys[index];
			float fSum = 0f;
			int nCount = 0;
			if (index > 0)
			{
				Keyframe kPrev = m_vKeys[index - 1];
				fSum += (k.value - kPrev.value) / (k.time - kPrev.time);
				nCount++;
			}
			if (index < m_vKeys.Count - 1)
			{
				Keyframe kNext = m_vKeys[index + 1];
				fSum += (kNext.value - k.value) / (kNext.time - k.time);
				nCount++;
			}
			float fTangent = nCount > 0 ? fSum / nCount : 0f;
			k.inTangent = fTangent;
			k.outTangent = fTangent;
			m_vKeys[index] = k;
		}

		public float Evaluate(float time)
		{
			int nCount = m_vKeys.Count;
			if (nCount == 0)
			{
				return 0f;
			}
			if (nCount == 1 || time <= m_vKeys[0].time)
			{
				return m_vKeys[0].value;
			}
			if (time >= m_vKeys[nCount - 1].time)
			{
				return m_vKeys[nCount - 1].value;
			}
			// Last key at or before time
			int nLow = 0;
			int nHigh = nCount - 1;
			while (nHigh - nLow > 1)
			{
				int nMid = (nLow + nHigh) / 2;
				if (m_vKeys[nMid].time <= time)
				{
					nLow = nMid;
				}
				else
				{
					nHigh = nMid;
				}
			}
			Keyframe k0 = m_vKeys[nLow];
			Keyframe k1 = m_vKeys[nHigh];
			float fSpan = k1.time - k0.time;
			if (fSpan <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / fSpan;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * fSpan * k0.outTangent + h01 * k1.value + h11 * fSpan * k1.inTangent;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	// Colour and alpha keys blended linearly; white and opaque until keys are set
	public class Gradient
	{
		/// <summary>
		/// The keys are plain public arrays here, so changing an element in place changes the
		/// gradient; Unity's colorKeys and alphaKeys hand out copies that take effect only when
		/// assigned back.
		/// </summary>
		public GradientColorKey[] colorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			GradientColorKey[] vColors = SortedCopy(colorKeys, k => k.time);
			if (vColors.Length > 0)
			{
				int i = 0;
				while (i < vColors.Length - 1 && vColors[i + 1].time <= time)
				{
					i++;
				}
				if (time <= vColors[0].time || i == vColors.Length - 1)
				{
					c = time <= vColors[0].time ? vColors[0].color : vColors[i].color;
				}
				else
				{
					float t = Mathf.InverseLerp(vColors[i].time, vColors[i + 1].time, time);
					c = Color.Lerp(vColors[i].color, vColors[i + 1].color, t);
				}
			}
			c.a = 1f;
			GradientAlphaKey[] vAlphas = SortedCopy(alphaKeys, k => k.time);
			if (vAlphas.Length > 0)
			{
				int i = 0;
				while (i < vAlphas.Length - 1 && vAlphas[i + 1].time <= time)
				{
					i++;
				}
				if (time <= vAlphas[0].time || i == vAlphas.Length - 1)
				{
					c.a = time <= vAlphas[0].time ? vAlphas[0].alpha : vAlphas[i].alpha;
				}
				else
				{
					float t = Mathf.InverseLerp(vAlphas[i].time, vAlphas[i + 1].time, time);
					c.a = Mathf.Lerp(vAlphas[i].alpha, vAlphas[i + 1].alpha, t);
				}
			}
			return c;
		}

		private static T[] SortedCopy<T>(T[] vKeys, Func<T, float> fnTime)
		{
			if (vKeys == null)
			{
				return new T[0];
			}
			T[] vCopy = (T[])vKeys.Clone();
			Array.Sort(vCopy, (k0, k1) => fnTime(k0).CompareTo(fnTime(k1)));
			return vCopy;
		}
	}

	public struct LayerMask
	{
		private int m_nMask;

		// One bit per layer
		public int value
		{
			get { return m_nMask; }
			set { m_nMask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_nMask; }

		// The layers the game names. "Default" and "Water" are the engine's own; the others are
		// the project's, in the user range from 8
		private static readonly Dictionary<string, int> s_vLayers = new Dictionary<string, int>
		{
			{ "Default", 0 },
			{ "Water", 4 },
			{ "GUI", 8 },
			{ "FX", 9 },
			{ "Enemy", 10 },
			{ "DynamicShadows", 11 },
			{ "Clouds", 12 },
		};

		// Layer index, or -1 for an unknown name
		public static int NameToLayer(string layerName)
		{
			int nLayer;
			// Names resolve only from the fixed table above, not from the project's layer
			// settings, so Unity's built-in TransparentFX, Ignore Raycast and UI layers give -1
			// here.
			if (layerName != null && s_vLayers.TryGetValue(layerName, out nLayer))
			{
				return nLayer;
			}
			return -1;
		}
	}
}
