using System.Collections.Generic;
using GarnoNo;
using UnityEngine;

public class SoundManager : MonoSingleton<SoundManager>
{
	[SerializeField] private AudioSource source;
	/// <summary>
	/// One clip for each AudioTypes value, in its order.
	/// </summary>
	[SerializeField] private List<AudioClip> clips;

	public static void PlaySound( AudioTypes type )
	{
		Instance.source.PlayOneShot( Instance.clips[(int)type] );
	}
}
