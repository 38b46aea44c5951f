// Stand-in for Unity's value types and math (Vector2, Vector3, Quaternion, Color, Rect, Mathf, Random).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2( float x, float y ) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2( 0, 0 ); } }
		public static Vector2 up { get { return new Vector2( 0, 1 ); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return MathF.Sqrt( sqrMagnitude ); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector2 Lerp( Vector2 a, Vector2 b, float t ) { t = Mathf.Clamp01( t ); return a + (b - a) * t; }

		public static Vector2 operator +( Vector2 a, Vector2 b ) { return new Vector2( a.x + b.x, a.y + b.y ); }
		public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
		public static Vector2 operator *( Vector2 a, float d ) { return new Vector2( a.x * d, a.y * d ); }
		public static Vector2 operator *( float d, Vector2 a ) { return a * d; }
		public static Vector2 operator /( Vector2 a, float d ) { return new Vector2( a.x / d, a.y / d ); }
		public static bool operator ==( Vector2 a, Vector2 b ) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=( Vector2 a, Vector2 b ) { return !(a == b); }
		public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0 ); }
		public static implicit operator Vector2( Vector3 v ) { return new Vector2( v.x, v.y ); }
		public override bool Equals( object other ) { return other is Vector2 v && this == v; }
		public override int GetHashCode() { return HashCode.Combine( x, y ); }
		public override string ToString() { return string.Format( "({0:F2}, {1:F2})", x, y ); }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3( float x, float y, float z = 0 ) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
		public static Vector3 one { get { return new Vector3( 1, 1, 1 ); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return MathF.Sqrt( sqrMagnitude ); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 Lerp( Vector3 a, Vector3 b, float t ) { t = Mathf.Clamp01( t ); return a + (b - a) * t; }

		public static Vector3 operator +( Vector3 a, Vector3 b ) { return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ) { return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator *( Vector3 a, float d ) { return new Vector3( a.x * d, a.y * d, a.z * d ); }
		public static Vector3 operator *( float d, Vector3 a ) { return a * d; }
		public static Vector3 operator /( Vector3 a, float d ) { return new Vector3( a.x / d, a.y / d, a.z / d ); }
		public static bool operator ==( Vector3 a, Vector3 b ) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=( Vector3 a, Vector3 b ) { return !(a == b); }
		public override bool Equals( object other ) { return other is Vector3 v && this == v; }
		public override int GetHashCode() { return HashCode.Combine( x, y, z ); }
		public override string ToString() { return string.Format( "({0:F2}, {1:F2}, {2:F2})", x, y, z ); }
	}

	/// <summary>Kept as Euler angles in degrees: transforms here are translation only.</summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		/// <summary>
		/// The default struct is the identity here, with zero angles, while in Unity a default
		/// Quaternion is all zeros and not the identity.
		/// </summary>
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler( float x, float y, float z ) { return new Quaternion { eulerAngles = new Vector3( x, y, z ) }; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color( float r, float g, float b, float a = 1 ) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color( 1, 1, 1, 1 ); } }
		public static Color black { get { return new Color( 0, 0, 0, 1 ); } }
		public override string ToString() { return string.Format( "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a ); }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public static float Abs( float f ) { return Math.Abs( f ); }
		public static float Clamp01( float value ) { return Math.Clamp( value, 0f, 1f ); }
		public static float Lerp( float a, float b, float t ) { return a + (b - a) * Clamp01( t ); }
		public static int RoundToInt( float f ) { return (int)Math.Round( f ); }
		public static float Repeat( float t, float length ) { return Math.Clamp( t - MathF.Floor( t / length ) * length, 0f, length ); }
	}

	public static class Random
	{
		/// <summary>
		/// NextDouble stays below 1, so the float Range reaches max only through float rounding,
		/// whereas Unity's can return max itself.
		/// </summary>
		private static readonly System.Random random = new System.Random();

		/// <summary>The upper bound is excluded.</summary>
		public static int Range( int min, int max ) { return max > min ? random.Next( min, max ) : min; }
		/// <summary>The upper bound is included.</summary>
		public static float Range( float min, float max ) { return min + (float)random.NextDouble() * (max - min); }
	}
}
