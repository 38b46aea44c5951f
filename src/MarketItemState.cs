/// <summary>
/// The states a market item can be in: locked, unlocked or selected.
/// </summary>
public enum MarketItemState
{
	Locked,
	Unlocked,
	Selected
}
