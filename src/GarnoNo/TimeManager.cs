namespace GarnoNo
{
	using UnityEngine;

	/// <summary>
	/// The game's frame times.
	/// </summary>
	public static class TimeManager
	{
		public static float DeltaTime { get { return Time.deltaTime; } }

		public static float PlayerDeltaTime { get { return Time.deltaTime; } }
	}
}
