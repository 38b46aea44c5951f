using System;
using System.Linq;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The player's rubies, selected car and fever, and the caller of the offline earnings.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
	public GameSettings GameSettings;
	[SerializeField] private Image playerCar;
	[SerializeField] private Image feverBar;
	[SerializeField] private PopupBase vipPopupTemplate;
	[SerializeField] private OfflineEarningsHandler offlineEarningsHandler;
	private float feverValue;

	/// <summary>
	/// Kept in PlayerPrefs as text, since it can pass int range.
	/// </summary>
	public ulong Rubies
	{
		get { return Convert.ToUInt64( PlayerPrefs.GetString( "Rubies", "0" ) ); }
		private set { PlayerPrefs.SetString( "Rubies", value.ToString() ); }
	}

	private void Start()
	{
		offlineEarningsHandler
			.SetRubiesPerSecond( GameSettings.OfflineRubiesPerSecond )
			.SetMaximumSecondsAllowed( GameSettings.OfflineMaximumSeconds )
			.SetMinimumSecondsToShowPanel( GameSettings.OfflineMinimumSeconds )
			.AddOnCollectButtonPress( AddRubies )
			.AddOnShortTermEarnings( AddRubies )
			.AddOnCollectDoubleButtonPress( CollectDouble );
		offlineEarningsHandler.ShowOfflineEarnings();
	}

	public void AddRubies( ulong amount )
	{
		Rubies += amount;
	}

	public bool CanAfford( int price )
	{
		return Rubies >= (ulong)price;
	}

	/// <summary>
	/// Spends nothing and answers false when the player is short.
	/// </summary>
	public bool SpendCurrency( int price )
	{
		if (!CanAfford( price ))
		{
			return false;
		}
		Rubies -= (ulong)price;
		return true;
	}

	public void UpdateSelectedCar()
	{
		playerCar.sprite = GameSettings.Cars.First( car => car.Id == CarUserDataManager.Instance.SelectedCarId ).Image;
	}

	public void OpenVIPPurchaseMenu( UnityAction<PopupBase> onClosed )
	{
		var popup = Instantiate( vipPopupTemplate );
		popup.OnClose += onClosed;
		PopupManager.Instance.Show( popup );
	}

	public void UpdateFeverValues()
	{
		feverValue = Math.Min( 1f, feverValue + GameSettings.FeverStep );
		feverBar.fillAmount = feverValue;
	}

	/// <summary>
	/// A rewarded video, then twice the popup's rubies are added and the popup closes.
	/// </summary>
	private void CollectDouble( PopupBase sender )
	{
		var popup = (PopupOfflineEarnings)sender;
		Action<string, string, float> rewarded = null;
		Action<string> ended = null;
		Action<string, string> failed = ( adUnitId, error ) => ended( adUnitId );
		rewarded = ( adUnitId, label, amount ) =>
		{
			AddRubies( popup.rubyGained * 2 );
			popup.Close();
		};
		ended = adUnitId =>
		{
			MoPubManager.OnRewardedVideoReceivedRewardEvent -= rewarded;
			MoPubManager.OnRewardedVideoClosedEvent -= ended;
			MoPubManager.OnRewardedVideoFailedToPlayEvent -= failed;
		};
		MoPubManager.OnRewardedVideoReceivedRewardEvent += rewarded;
		MoPubManager.OnRewardedVideoClosedEvent += ended;
		MoPubManager.OnRewardedVideoFailedToPlayEvent += failed;
		MonoSingleton<AdsManager>.Instance.ShowRewarded();
	}
}
