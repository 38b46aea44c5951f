// Stand-in for the Unity player loop: the host steps frames of 1/60 s and feeds the pointer, clicks,
// pause and quit. See DESIGN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Action> nextFrame = new List<Action>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		private static bool nextHeld;
		private static Vector3 nextPosition;

		/// <summary>Runs the action at the start of the next frame (the stand-in services answer there).</summary>
		public static void NextFrame( Action action ) { nextFrame.Add( action ); }

		/// <summary>Feeds the pointer (mouse button 0, or the first touch) for the next frame.</summary>
		public static void Mouse( bool held, Vector3 position )
		{
			nextHeld = held;
			nextPosition = position;
		}

		/// <summary>Presses the button as a player would: only when it is active and interactable.</summary>
		public static void Click( Button button )
		{
			if (button != null && button.gameObject.activeInHierarchy && button.enabled && button.interactable)
			{
				button.onClick.Invoke();
			}
		}

		public static void Pause( bool pause ) { Broadcast( "OnApplicationPause", pause ); }

		public static void Quit() { Broadcast( "OnApplicationQuit" ); }

		public static void Run( float seconds )
		{
			for (int i = 0; i < Math.Round( seconds / Time.fixedDeltaTime ); i++) Step();
		}

		public static void Step()
		{
			Input.Advance( nextHeld, nextPosition );
			// Each frame is exactly one fixed step, so deltaTime always equals fixedDeltaTime,
			// unlike Unity, where it is the measured frame time.
			Time.deltaTime = Time.fixedDeltaTime;
			Time.time += Time.deltaTime;
			var answers = nextFrame.ToList();
			nextFrame.Clear();
			answers.ForEach( a => a() );

			foreach (var behaviour in Live().Where( b => !b.startSent ))
			{
				behaviour.startSent = true;
				Send( behaviour, "Start" );
			}
			// FixedUpdate and the 2D bodies run exactly once per frame here, while Unity runs them
			// zero or more times per frame to keep up with elapsed time.
			Broadcast( "FixedUpdate" );
			foreach (var body in scene.Where( go => go.activeInHierarchy ).SelectMany( go => go.GetComponents<Rigidbody2D>() ))
			{
				body.Simulate( Time.fixedDeltaTime );
			}
			Broadcast( "Update" );
			foreach (var coroutine in coroutines.Where( c => !c.atEndOfFrame ).ToList()) Resume( coroutine );
			GUILayout.drawn.Clear();
			Broadcast( "OnGUI" );
			GUILayout.clicked = null;
			foreach (var coroutine in coroutines.Where( c => c.atEndOfFrame ).ToList()) Resume( coroutine );

			foreach (var obj in destroyQueue.ToList()) DestroyNow( obj );
			destroyQueue.Clear();
		}

		/// <summary>Empties the scene and the clock (for tests).</summary>
		public static void Reset()
		{
			foreach (var go in scene.ToList()) DestroyNow( go );
			scene.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			nextFrame.Clear();
			nextHeld = false;
			Input.Advance( false, Vector3.zero );
			Time.time = 0;
		}

		private static IEnumerable<Behaviour> Live()
		{
			return scene.Where( go => go.activeInHierarchy ).SelectMany( go => go.components.OfType<Behaviour>() )
				.Where( b => b.enabled && !b.destroyed ).ToList();
		}

		private static void Broadcast( string message, params object[] args )
		{
			foreach (var behaviour in Live())
			{
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) Send( behaviour, message, args );
			}
		}

		/// <summary>Calls a message by name, as Unity does: private too, the most derived declaration only.</summary>
		internal static void Send( Behaviour target, string message, params object[] args )
		{
			if (target == null) return;
			var type = target.GetType();
			if (!methods.TryGetValue( (type, message), out var method ))
			{
				for (var t = type; method == null && t != null; t = t.BaseType)
				{
					method = t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly )
						.FirstOrDefault( m => m.Name == message );
				}
				methods[(type, message)] = method;
			}
			if (method == null) return;
			var parameters = method.GetParameters();
			object[] values = parameters.Length == 0 ? null : parameters.Select( ( p, i ) => i < args.Length ? args[i] : p.DefaultValue ).ToArray();
			try
			{
				method.Invoke( target, values );
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
			}
		}

		internal static void Resume( Coroutine coroutine )
		{
			if (coroutine.done || coroutine.waitingFor != null && !coroutine.waitingFor.done || Time.time < coroutine.resumeAt) return;
			if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy || !coroutine.routine.MoveNext())
			{
				coroutine.done = true;
				coroutines.Remove( coroutine );
				return;
			}
			var yielded = coroutine.routine.Current;
			coroutine.atEndOfFrame = yielded is WaitForEndOfFrame;
			coroutine.resumeAt = yielded is WaitForSeconds wait ? Time.time + wait.seconds - Time.fixedDeltaTime / 2 : 0;
			coroutine.waitingFor = yielded as Coroutine ?? (yielded is IEnumerator inner ? coroutine.owner.StartCoroutine( inner ) : null);
		}

		internal static void StopCoroutines( GameObject go )
		{
			foreach (var coroutine in coroutines.Where( c => c.owner.gameObject == go ).ToList())
			{
				coroutine.done = true;
				coroutines.Remove( coroutine );
			}
		}

		private static void DestroyNow( Object obj )
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) GameObject.Activate( go, false );
				foreach (var each in go.Tree( true ))
				{
					each.destroyed = true;
					each.components.ForEach( c => c.destroyed = true );
					scene.Remove( each );
				}
				go.transform.SetParent( null, true );
			}
			else if (obj is Component component)
			{
				if (component is Behaviour b && b.enabled && b.awakeSent && component.gameObject.activeInHierarchy) Send( b, "OnDisable" );
				component.gameObject.components.Remove( component );
			}
			obj.destroyed = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		/// <summary>
		/// This is fixed at 1/60 s and read-only, unlike Unity, whose default is 0.02 s and which
		/// scripts may set.
		/// </summary>
		public static float fixedDeltaTime { get { return 1f / 60; } }
	}

	public static class Input
	{
		private static bool held, down;
		public static Vector3 mousePosition { get; private set; }

		internal static void Advance( bool nowHeld, Vector3 position )
		{
			down = nowHeld && !held;
			held = nowHeld;
			mousePosition = position;
		}

		/// <summary>
		/// Only button 0 is fed, so any other button always reads false, unlike Unity.
		/// </summary>
		public static bool GetMouseButton( int button ) { return button == 0 && held; }
		public static bool GetMouseButtonDown( int button ) { return button == 0 && down; }
	}
}
