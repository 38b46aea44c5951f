/*
 * Reads the count of claimed cars from PlayerPrefs, which gives 0 when unset.
 */
using GarnoNo;
using UnityEngine;

public class DailyRewardsManager : MonoSingleton<DailyRewardsManager>
{
	public int ClaimedCars
	{
		get { return PlayerPrefs.GetInt( "ClaimedCars", 0 ); }
	}
}
