/// <summary>
/// Ways a car can be unlocked, held in each CarSetup's UnlockType.
/// </summary>
public enum CarUnlockType
{
	WithRubies,
	VideoWatch,
	DailyReward,
	LikeSocial,
	VIP
}
