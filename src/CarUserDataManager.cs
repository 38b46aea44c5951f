/*
 * Keeps the selected car's id in PlayerPrefs, which gives 0 when unset.
 */
using GarnoNo;
using UnityEngine;

public class CarUserDataManager : MonoSingleton<CarUserDataManager>
{
	public int SelectedCarId
	{
		get { return PlayerPrefs.GetInt( "SelectedCarId", 0 ); }
		set { PlayerPrefs.SetInt( "SelectedCarId", value ); }
	}
}
