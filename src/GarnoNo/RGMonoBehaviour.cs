namespace GarnoNo
{
	using UnityEngine;

	/// <summary>
	/// The base behaviour of the game's scripts.
	/// </summary>
	public class RGMonoBehaviour : MonoBehaviour
	{
	}
}
