using System;
using UnityEngine;

/// <summary>
/// One car of the market. Its progress and unlock are kept in PlayerPrefs under its Key, so they
/// survive a restart; a car whose ValueToUnlock is 0 starts unlocked.
/// </summary>
[Serializable]
public class CarSetup
{
	public int Id;
	public string Key;
	public Sprite Image;
	public CarTypes Type;
	public CarUnlockType UnlockType;
	public int ValueToUnlock;

	public int AccumulatedValue
	{
		get { return PlayerPrefs.GetInt( Key + "Accumulated", 0 ); }
		set { PlayerPrefs.SetInt( Key + "Accumulated", value ); }
	}

	public bool IsUnlocked
	{
		get { return ValueToUnlock == 0 || PlayerPrefs.GetInt( Key + "Unlocked", 0 ) == 1; }
		set { PlayerPrefs.SetInt( Key + "Unlocked", value ? 1 : 0 ); }
	}
}
