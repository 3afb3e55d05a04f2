// A stand-in for Unity: its value types and maths (Vector3, Quaternion, Color, Rect, Mathf, Random)
using System;

#pragma warning disable 660, 661 //== and != are Unity's approximate ones; Equals stays as it is

namespace UnityEngine
{
	/// <summary>
	/// AngleAxis uses the axis as given, whereas Unity normalises it first, so only a unit axis
	/// gives a unit turn here.
	/// </summary>
	public struct Vector3
	{
		public float x, y, z;
		
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return Distance(a, b) < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		
		//
		// The point the fraction t (0 to 1) of the way from a to b
		//
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			return a + (b - a) * Math.Clamp(t, 0f, 1f);
		}
		
		//
		// The distance between two points
		//
		public static float Distance(Vector3 a, Vector3 b)
		{
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}
	}
	
	public struct Quaternion
	{
		public float x, y, z, w;
		
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		
		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		
		//
		// A turn of angle degrees about a unit axis
		//
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double half = angle * Math.PI / 360;
			float sin = (float)Math.Sin(half);
			return new Quaternion(axis.x * sin, axis.y * sin, axis.z * sin, (float)Math.Cos(half));
		}
		
		//
		// Degrees 0 to 360 about x, y and z, applied in Unity's order z, x, y
		//
		public Vector3 eulerAngles
		{
			get
			{
				double ax = Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
				double ay = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				double az = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
			}
			set
			{
				this = AngleAxis(value.y, Vector3.up) * AngleAxis(value.x, new Vector3(1, 0, 0)) * AngleAxis(value.z, new Vector3(0, 0, 1));
			}
		}
		
		//
		// Radians as degrees from 0 to 360
		//
		static float Degrees(double radians)
		{
			return (float)((radians * 180 / Math.PI % 360 + 360) % 360);
		}
		
		//
		// The reverse turn
		//
		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}
		
		//
		// The turn the fraction t (0 to 1) of the way from a to b, the short way round
		//
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			float sign = dot < 0 ? -1 : 1;
			double angle = Math.Acos(Math.Min(dot * sign, 1));
			double sin = Math.Sin(angle);
			float wa = sin < 1e-6 ? 1 - t : (float)(Math.Sin((1 - t) * angle) / sin);
			float wb = sign * (sin < 1e-6 ? t : (float)(Math.Sin(t * angle) / sin));
			return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		}
		
		public static bool operator ==(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		
		//
		// The turn b, then a
		//
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		
		//
		// The point v turned by q
		//
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion turned = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(turned.x, turned.y, turned.z);
		}
	}
	
	public struct Color
	{
		public float r, g, b, a;
		
		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		
		//
		// The colour the fraction t (0 to 1) of the way from a to b
		//
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
	}
	
	public struct Rect
	{
		public float x, y, width, height;
		
		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
	
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
	}
	
	public static class Random
	{
		static System.Random generator = new System.Random();
		
		//
		// A whole number from min up to max, max left out; min when they are equal
		//
		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}
}
