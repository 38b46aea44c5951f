// Stand-in for the iTween tweening library: Hash, ValueTo, ScaleTo, MoveTo, MoveBy, RotateBy, Stop.
// Each tween is an iTween component on its target; it advances in Update by Time.deltaTime and
// removes itself when done. Keys are case-insensitive.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutBack, easeOutSine, easeInSine, easeInOutQuad, easeInOutExpo, easeInOutBack }

	private char kind;                                  // 'v' value, 's' scale, 'm' move, 'r' rotate
	private bool relative, local, color, started;
	private bool[] mask = { true, true, true, true };   // the axes this tween writes
	private float[] start = new float[4], end = new float[4];
	private float duration = 1f, delay, elapsed;
	private EaseType ease;
	private string loop = "none", onUpdate, onComplete;

	/// <summary>Builds a Hashtable from key, value pairs.</summary>
	public static Hashtable Hash( params object[] args )
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Tweens "from" to "to" (float or Color), sending each value to "onupdate".</summary>
	public static void ValueTo( GameObject target, Hashtable args ) { Launch( target, args, 'v', null, false, 1f ); }

	/// <summary>Tweens localScale to "scale".</summary>
	public static void ScaleTo( GameObject target, Hashtable args ) { Launch( target, args, 's', "scale", false, 1f ); }

	/// <summary>Tweens position (localPosition with "islocal") to "position" or the named axes.</summary>
	public static void MoveTo( GameObject target, Hashtable args ) { Launch( target, args, 'm', "position", false, 1f ); }

	/// <summary>Moves by "amount" or the named axes.</summary>
	public static void MoveBy( GameObject target, Hashtable args ) { Launch( target, args, 'm', "amount", true, 1f ); }

	/// <summary>Rotates localEulerAngles by "amount" or the named axes, in turns.</summary>
	public static void RotateBy( GameObject target, Hashtable args ) { Launch( target, args, 'r', "amount", true, 360f ); }

	/// <summary>Stops the object's tweens at once.</summary>
	public static void Stop( GameObject target )
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy( tween );
		}
	}

	private static void Launch( GameObject target, Hashtable raw, char kind, string vectorKey, bool relative, float unit )
	{
		var args = new Hashtable( raw, StringComparer.OrdinalIgnoreCase );
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.relative = relative;
		tween.local = args["islocal"] is true;
		if (args.Contains( "time" )) tween.duration = Convert.ToSingle( args["time"] );
		if (args.Contains( "delay" )) tween.delay = Convert.ToSingle( args["delay"] );
		object ease = args["easetype"];
		tween.ease = ease is string name ? Enum.Parse<EaseType>( name, true ) : ease is EaseType type ? type : EaseType.linear;
		tween.loop = ((string)args["looptype"] ?? "none").ToLowerInvariant();
		tween.onUpdate = (string)args["onupdate"];
		tween.onComplete = (string)args["oncomplete"];

		if (kind == 'v')
		{
			tween.color = args["from"] is Color;
			tween.start = Parts( args["from"] );
			tween.end = Parts( args["to"] );
			return;
		}
		if (args[vectorKey] != null)
			tween.end = Parts( args[vectorKey] );
		else
			for (int i = 0; i < 3; i++)
			{
				string axis = "xyz"[i].ToString();
				tween.mask[i] = args.Contains( axis );
				if (tween.mask[i]) tween.end[i] = Convert.ToSingle( args[axis] );
			}
		for (int i = 0; i < 3; i++)
			tween.end[i] *= unit;
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		if (delay > 0)
		{
			delay -= dt;
			if (delay > 0) return;
			dt = -delay;
		}
		if (!started)
		{
			// Transform tweens start from where the object is when the delay is over.
			started = true;
			if (kind != 'v')
			{
				float[] now = Parts( Read() );
				for (int i = 0; i < 3; i++)
					end[i] = relative ? now[i] + end[i] : mask[i] ? end[i] : now[i];
				start = now;
			}
		}

		elapsed += dt;
		float t = duration > 0 ? Math.Min( elapsed / duration, 1f ) : 1f;
		Apply( t );
		if (t < 1f) return;

		if (loop == "none")
		{
			if (onComplete != null) gameObject.SendMessage( onComplete, null );
			enabled = false;
			Destroy( this );
			return;
		}
		elapsed = duration > 0 ? elapsed - duration : 0f;
		if (loop == "pingpong") (start, end) = (end, start);
	}

	private Vector3 Read()
	{
		return kind == 's' ? transform.localScale : kind == 'r' ? transform.localEulerAngles : local ? transform.localPosition : transform.position;
	}

	/// <summary>Writes the value at progress t (0..1); at 1 the exact end value.</summary>
	private void Apply( float t )
	{
		float e = Ease( ease, t );
		float[] v = kind == 'v' ? new float[4] : Parts( Read() );
		for (int i = 0; i < 4; i++)
			if (mask[i]) v[i] = t >= 1f ? end[i] : start[i] + (end[i] - start[i]) * e;
		var p = new Vector3( v[0], v[1], v[2] );
		switch (kind)
		{
			case 's': transform.localScale = p; break;
			case 'r': transform.localEulerAngles = p; break;
			case 'm': if (local) transform.localPosition = p; else transform.position = p; break;
			default:
				if (onUpdate != null) gameObject.SendMessage( onUpdate, color ? new Color( v[0], v[1], v[2], v[3] ) : (object)v[0] );
				break;
		}
	}

	private static float[] Parts( object value )
	{
		if (value is Color c) return new[] { c.r, c.g, c.b, c.a };
		if (value is Vector3 p) return new[] { p.x, p.y, p.z, 0f };
		return new[] { Convert.ToSingle( value ), 0f, 0f, 0f };
	}

	private static float Ease( EaseType type, float t )
	{
		const float c1 = 1.70158f, c2 = c1 * 1.525f;
		float u = t - 1f, d = 2f * t;
		switch (type)
		{
			case EaseType.easeOutBack: return 1f + (c1 + 1f) * u * u * u + c1 * u * u;
			case EaseType.easeOutSine: return MathF.Sin( t * MathF.PI / 2f );
			case EaseType.easeInSine: return 1f - MathF.Cos( t * MathF.PI / 2f );
			case EaseType.easeInOutQuad: return t < .5f ? 2f * t * t : 1f - 2f * u * u;
			case EaseType.easeInOutExpo:
				return t <= 0f ? 0f : t >= 1f ? 1f : t < .5f ? MathF.Pow( 2f, 20f * t - 10f ) / 2f : (2f - MathF.Pow( 2f, 10f - 20f * t )) / 2f;
			case EaseType.easeInOutBack:
				return t < .5f ? d * d * ((c2 + 1f) * d - c2) / 2f : ((d - 2f) * (d - 2f) * ((c2 + 1f) * (d - 2f) + c2) + 2f) / 2f;
			default: return t;
		}
	}
}
