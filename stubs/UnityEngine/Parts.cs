// Stand-in for Unity's renderer, audio, physics, browser, device and storage parts. They do nothing
// but keep state or log through Debug.Log; the host may set the platform, identifier and screen size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log( object message ) { Console.WriteLine( message ); }
		public static void LogWarning( object message ) { Console.WriteLine( "Warning: " + message ); }
	}

	public enum RuntimePlatform { Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string identifier = "com.garnono.cargame";
		/// <summary>
		/// This uses the process's working directory, while Unity gives each application its own
		/// data folder.
		/// </summary>
		public static string persistentDataPath = Directory.GetCurrentDirectory();
		/// <summary>The last address handed to the browser.</summary>
		public static string openedURL;

		public static void OpenURL( string url )
		{
			openedURL = url;
			Debug.Log( "OpenURL " + url );
		}
	}

	public static class Screen
	{
		public static int width = 1080, height = 1920;
	}

	/// <summary>A text file under Application.persistentDataPath, written on each Set.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine( Application.persistentDataPath, "PlayerPrefs.txt" ); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists( FilePath )
						? File.ReadAllLines( FilePath ).Select( l => l.Split( '\t', 2 ) ).Where( p => p.Length == 2 ).ToDictionary( p => p[0], p => p[1] )
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static string GetString( string key, string defaultValue = "" ) { return Values.TryGetValue( key, out var v ) ? v : defaultValue; }
		public static int GetInt( string key, int defaultValue = 0 ) { return int.TryParse( GetString( key, null ), out var v ) ? v : defaultValue; }
		public static void SetInt( string key, int value ) { SetString( key, value.ToString() ); }

		public static void SetString( string key, string value )
		{
			Values[key] = value;
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		private static void Save()
		{
			Directory.CreateDirectory( Application.persistentDataPath );
			File.WriteAllLines( FilePath, Values.Select( p => p.Key + "\t" + p.Value ) );
		}
	}

	public class Camera : Behaviour
	{
		public float depth;
		public float orthographicSize = 5;
		public RenderTexture targetTexture;
		/// <summary>Where the last Render went (null: the screen).</summary>
		[NonSerialized] public RenderTexture renderedTo;

		/// <summary>
		/// Nothing is drawn and only the target is recorded, unlike Unity, which renders the
		/// camera's view into it.
		/// </summary>
		public void Render() { renderedTo = targetTexture; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Texture
	{
		public Texture2D( int width, int height, TextureFormat format, bool mipChain )
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads from RenderTexture.active, which the rectangle must fit in.</summary>
		public void ReadPixels( Rect source, int destX, int destY )
		{
			// No pixels are copied and only the bounds are checked, while Unity copies the
			// rectangle from the active render texture into this texture.
			var from = RenderTexture.active;
			if (from == null || source.width > from.width || source.height > from.height)
			{
				Debug.LogWarning( "ReadPixels outside the active render texture" );
			}
		}

		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public static RenderTexture GetTemporary( int width, int height, int depthBuffer )
		{
			return new RenderTexture { width = width, height = height };
		}

		public static void ReleaseTemporary( RenderTexture temp ) { }
		public void MarkRestoreExpected() { }
	}

	public static class Graphics
	{
		/// <summary>
		/// The source and material are ignored and only RenderTexture.active changes, while Unity
		/// draws the source into dest through the material.
		/// </summary>
		public static void Blit( Texture source, RenderTexture dest, Material mat ) { RenderTexture.active = dest; }
	}

	public class Material : Object { }
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class CanvasGroup : Component { }

	public class ParticleSystem : Component { }

	public class Animator : Behaviour
	{
		[NonSerialized] public string lastTrigger;

		public void SetTrigger( string name ) { lastTrigger = name; }
	}

	public class AudioSource : Behaviour
	{
		[NonSerialized] public AudioClip lastPlayed;

		public void PlayOneShot( AudioClip clip )
		{
			lastPlayed = clip;
			Debug.Log( "Sound " + (clip != null ? clip.name : "none") );
		}
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe( float time, float value ) { this.time = time; this.value = value; }
	}

	/// <summary>Straight lines between the keys.</summary>
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve( params Keyframe[] keys ) { this.keys = keys; }

		public float Evaluate( float time )
		{
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					var a = keys[i - 1];
					return Mathf.Lerp( a.value, keys[i].value, (time - a.time) / (keys[i].time - a.time) );
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	/// <summary>Velocity, gravity and spin; each physics step applies gravity and moves the transform.</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float gravityScale = 1;

		/// <summary>
		/// Mass is taken as 1 here, while Unity divides the force by the body's mass.
		/// </summary>
		public void AddForce( Vector2 force ) { velocity += force * Time.fixedDeltaTime; }

		internal void Simulate( float dt )
		{
			velocity += new Vector2( 0, -9.81f * gravityScale * dt );
			transform.localPosition += (Vector3)(velocity * dt);
			transform.localEulerAngles += new Vector3( 0, 0, angularVelocity * dt );
		}
	}

	/// <summary>Records what OnGUI drew; Button answers true once after the host clicks its label.</summary>
	public static class GUILayout
	{
		public static readonly List<string> drawn = new List<string>();
		internal static string clicked;

		public static void Click( string label ) { clicked = label; }
		public static void Label( string text ) { drawn.Add( text ); }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }

		public static bool Button( string text )
		{
			drawn.Add( text );
			if (clicked != text) return false;
			clicked = null;
			return true;
		}
	}
}
