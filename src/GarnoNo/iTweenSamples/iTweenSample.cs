namespace GarnoNo.iTweenSamples
{
	using UnityEngine;

	/// <summary>
	/// Move sample.
	/// </summary>
	public class MoveSample : MonoBehaviour
	{
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start ()
		{
			// Moves two units along x and back forever; pingPong reverses at each end, so the
			// object never drifts away from where it started.
			iTween.MoveBy( this.gameObject, iTween.Hash( "x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1 ) );
		}
	}

	/// <summary>
	/// Rotate sample.
	/// </summary>
	public class RotateSample : MonoBehaviour
	{
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start ()
		{
			// Rotation amounts in iTween's RotateBy are fractions of a full turn, so .25 swings a
			// quarter turn and back.
			iTween.RotateBy( this.gameObject, iTween.Hash( "x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4 ) );
		}
	}

	/// <summary>
	/// Sample info.
	/// </summary>
	public class SampleInfo : MonoBehaviour
	{
		/// <summary>
		/// Raises the GU event.
		/// </summary>
		private void OnGUI ()
		{
			GUILayout.Label( "iTween can spin, shake, punch, move, handle audio, fade color and transparency \n" +
							 "and much more with each task needing only one line of code." );
			
			GUILayout.BeginHorizontal();
			
			GUILayout.Label( "iTween works with C#, JavaScript and Boo. For full documentation and examples visit:" );
			
			// OnGUI runs several times per frame, but Button returns true only on the frame of the
			// click, so the URL opens once per press.
			if ( GUILayout.Button( "http://itween.pixelplacement.com" ) )
			{
				Application.OpenURL( "http://itween.pixelplacement.com" );
			}
			
			GUILayout.EndHorizontal();
		}
	}
}
