/// <summary>
/// The kind of each car, set per CarSetup in GameSettings.
/// </summary>
public enum CarTypes
{
	Normal,
	LightningCar,
	PinkCar,
	RetroCar
}
