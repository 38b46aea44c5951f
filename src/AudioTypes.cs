/// <summary>
/// Sound kinds, each value indexing SoundManager's clips list in order.
/// </summary>
public enum AudioTypes
{
	Error,
	UnlockCar
}
