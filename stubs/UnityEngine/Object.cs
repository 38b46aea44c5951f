// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): a plain scene list of live objects, no renderer. See DESIGN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		private string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator ==( Object a, Object b )
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals( a, b );
		}

		public static bool operator !=( Object a, Object b ) { return !(a == b); }
		public static implicit operator bool( Object o ) { return o != null; }
		public override bool Equals( object other ) { return other is Object o ? this == o : other == null && this == null; }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Copies the whole object tree, remapping references inside it to the copies.</summary>
		public static T Instantiate<T>( T original ) where T : Object
		{
			var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
			var map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
			var copy = source.CloneTree( null, map );
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					CopyFields( from, pair.Value, map );
				}
			}
			if (copy.activeInHierarchy)
			{
				GameObject.Activate( copy, true );
			}
			return (T)map[original];
		}

		public static void Destroy( Object obj )
		{
			if (obj != null)
			{
				EngineLoop.destroyQueue.Add( obj );
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (var go in EngineLoop.scene)
			{
				if (go.activeInHierarchy)
				{
					var found = go.GetComponent<T>();
					if (found != null) return found;
				}
			}
			return null;
		}

		private static void CopyFields( object from, object to, Dictionary<object, object> map )
		{
			for (var type = from.GetType(); type != typeof( Component ) && type != typeof( object ); type = type.BaseType)
			{
				foreach (var field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ))
				{
					// Every field not marked NonSerialized is copied, private ones without
					// SerializeField too, whereas Unity's Instantiate carries only serialized
					// fields and leaves the others at their defaults.
					if (!field.IsDefined( typeof( NonSerializedAttribute ), false ))
					{
						field.SetValue( to, Remap( field.GetValue( from ), map ) );
					}
				}
			}
		}

		private static object Remap( object value, Dictionary<object, object> map )
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value is Object && !map.ContainsKey( value ))
			{
				return value;
			}
			if (map.TryGetValue( value, out var mapped))
			{
				return mapped;
			}
			if (value is Delegate d)
			{
				return Delegate.Combine( d.GetInvocationList().Select( one => Remap( one.Target, map ) is object target && target != one.Target
					? Delegate.CreateDelegate( one.GetType(), target, one.Method ) : one ).ToArray() );
			}
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue( Remap( array.GetValue( i ), map ), i );
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance( value.GetType() );
				foreach (var item in list) copy.Add( Remap( item, map ) );
				return copy;
			}
			var kind = value.GetType();
			if (kind.IsClass && kind.Assembly != typeof( object ).Assembly
				&& (kind.IsDefined( typeof( SerializableAttribute ), false ) || kind.IsDefined( typeof( System.Runtime.CompilerServices.CompilerGeneratedAttribute ), false )))
			{
				// Serialized plain classes (a UnityEvent and its listeners, settings) are copied too, and
				// so are the captures of a listener's lambda, as Unity's persistent listeners follow the copy.
				var copy = map[value] = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject( kind );
				for (var type = value.GetType(); type != typeof( object ); type = type.BaseType)
				{
					foreach (var field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ))
					{
						field.SetValue( copy, Remap( field.GetValue( value ), map ) );
					}
				}
				return copy;
			}
			return value;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		private bool activeSelfFlag = true;

		public GameObject( string name = "GameObject" )
		{
			this.name = name;
			// Every object gets a RectTransform as its transform here, while a new GameObject in
			// Unity gets a plain Transform.
			components.Add( new RectTransform { gameObjectRef = this } );
			EngineLoop.scene.Add( this );
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy { get { return activeSelfFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive( bool value )
		{
			if (value == activeSelfFlag) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			if (was != activeInHierarchy) Activate( this, !was );
		}

		/// <summary>Sends Awake/OnEnable or OnDisable through a subtree whose activity changed.</summary>
		internal static void Activate( GameObject root, bool active )
		{
			foreach (var go in root.Tree())
			{
				if (!active) EngineLoop.StopCoroutines( go );
				foreach (var behaviour in go.components.OfType<Behaviour>().ToList())
				{
					if (active) behaviour.Wake();
					else if (behaviour.enabled) EngineLoop.Send( behaviour, "OnDisable" );
				}
			}
		}

		internal IEnumerable<GameObject> Tree( bool inactiveToo = false )
		{
			yield return this;
			foreach (var child in transform.children.ToList())
			{
				if (!child.gameObject.activeSelfFlag && !inactiveToo) continue;
				foreach (var go in child.gameObject.Tree( inactiveToo )) yield return go;
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent( typeof( T ) );
		}

		internal Component AddComponent( Type type )
		{
			var component = (Component)Activator.CreateInstance( type, true );
			component.gameObjectRef = this;
			components.Add( component );
			if (activeInHierarchy && component is Behaviour behaviour) behaviour.Wake();
			return component;
		}

		public T GetComponent<T>()
		{
			return components.Where( c => !c.destroyed ).OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return components.Where( c => !c.destroyed ).OfType<T>().ToArray();
		}

		/// <summary>Calls the method of that name on each MonoBehaviour here; no receiver is no error.</summary>
		public void SendMessage( string methodName, object value = null, SendMessageOptions options = SendMessageOptions.DontRequireReceiver )
		{
			// The options argument is ignored, so a missing receiver is never reported here, while
			// Unity logs an error for it under RequireReceiver.
			foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
			{
				EngineLoop.Send( behaviour, methodName, value );
			}
		}

		internal GameObject CloneTree( Transform parent, Dictionary<object, object> map )
		{
			// The copy keeps the source's name, whereas Unity's Instantiate appends "(Clone)" to
			// it.
			var copy = new GameObject( name ) { activeSelfFlag = activeSelfFlag };
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.SetParent( parent, false );
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (var component in components.Skip( 1 ).Where( c => !c.destroyed ))
			{
				var clone = (Component)Activator.CreateInstance( component.GetType(), true );
				clone.gameObjectRef = copy;
				copy.components.Add( clone );
				map[component] = clone;
			}
			foreach (var child in transform.children)
			{
				child.gameObject.CloneTree( copy.transform, map );
			}
			return copy;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject gameObjectRef;

		public GameObject gameObject { get { return gameObjectRef; } }
		public Transform transform { get { return gameObjectRef.transform; } }
		public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.Tree().SelectMany( go => go.GetComponents<T>() ).ToArray();
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool awakeSent;
		[NonSerialized] internal bool startSent;
		private bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value == enabledFlag) return;
				enabledFlag = value;
				if (awakeSent && gameObject.activeInHierarchy) EngineLoop.Send( this, value ? "OnEnable" : "OnDisable" );
			}
		}

		internal void Wake()
		{
			if (!awakeSent)
			{
				awakeSent = true;
				EngineLoop.Send( this, "Awake" );
			}
			if (enabledFlag && gameObject.activeInHierarchy) EngineLoop.Send( this, "OnEnable" );
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine( IEnumerator routine )
		{
			var coroutine = new Coroutine { owner = this, routine = routine };
			EngineLoop.coroutines.Add( coroutine );
			EngineLoop.Resume( coroutine );
			return coroutine;
		}

		public void Invoke( string methodName, float time )
		{
			StartCoroutine( InvokeLater( methodName, time ) );
		}

		private IEnumerator InvokeLater( string methodName, float time )
		{
			yield return new WaitForSeconds( time );
			EngineLoop.Send( this, methodName );
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal bool atEndOfFrame;
		internal Coroutine waitingFor;
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds( float seconds ) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	[AttributeUsage( AttributeTargets.Field )] public sealed class SerializeField : Attribute { }
	[AttributeUsage( AttributeTargets.Field )] public sealed class HideInInspector : Attribute { }

	[AttributeUsage( AttributeTargets.Field )]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// The min and max are dropped here, while Unity's RangeAttribute keeps them in its min and
		/// max fields.
		/// </summary>
		public RangeAttribute( float min, float max ) { }
	}
}
