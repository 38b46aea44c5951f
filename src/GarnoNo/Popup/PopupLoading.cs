namespace GarnoNo.Popup
{
	/// <summary>
	/// Shown while a store call is in progress.
	/// </summary>
	public class PopupLoading : PopupBase
	{
	}
}
