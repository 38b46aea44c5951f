/*
 * Drives MainScene end to end: most tests build a fresh scene, advance it with EngineLoop (Step
 * for one frame, Run for a span of seconds, Mouse for pointer input, Quit at exit) and then check
 * what the UI and managers show. The expected totals work out to 2 rubies a second: 600 seconds
 * away gives 1200, and 30 gives 60. Animations are checked twice: once mid-way with a range, then
 * again after a Run just past their length, so these spans follow the durations. Destroyed objects
 * are checked with == null, because Unity's overloaded equality reports them as null even while
 * the C# reference is still set.
 */
using System;
using GarnoNo;
using GarnoNo.Popup;
using GarnoNo.iTweenSamples;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// One test a job of DESIGN.md, through MainScene.
/// </summary>
public class JobTests : SceneTest
{
	[Fact]
	public void OfflineEarningsCountUpThenCollectAddsThem()
	{
		AwayFor( 600 );
		new MainScene();
		EngineLoop.Run( 1 );
		var popup = Object.FindObjectOfType<PopupIdleOfflineEarnings>();
		var amount = popup.GetComponentsInChildren<TextMeshProUGUI>()[0];
		// Excluding both 0 and 1200 shows the count has started but not finished after one second,
		// and Collect stays disabled while it runs.
		Assert.InRange( ulong.Parse( amount.text ), 1u, 1199u );
		Assert.False( MainScene.FindButton( popup, "Collect" ).interactable );
		EngineLoop.Run( 1.1f );
		Assert.Equal( "1200", amount.text );
		// Turning off the ruby spawn makes Collect credit the amount within the click;
		// CollectBurstsRubiesThatFallBackIntoThePool covers the burst instead.
		popup.WillSpawnRubies = false;
		Click( popup, "Collect" );
		Assert.Equal( 1200u, Rubies );
		// Destruction lands one frame after the click, hence the Step before the check.
		EngineLoop.Step();
		Assert.True( popup == null );
	}

	[Fact]
	public void ShortAbsenceIsAddedWithoutPopup()
	{
		AwayFor( 30 );
		new MainScene();
		EngineLoop.Step();
		// 30 seconds at 2 a second is 60, credited on the first frame with no popup shown.
		Assert.Equal( 60u, Rubies );
		Assert.Null( Object.FindObjectOfType<PopupOfflineEarnings>() );
	}

	[Fact]
	public void CollectDoubleWatchesVideoThenAddsTwice()
	{
		AwayFor( 600 );
		new MainScene();
		EngineLoop.Step();
		var popup = Object.FindObjectOfType<PopupIdleOfflineEarnings>();
		Click( popup, "Collect Double" );
		// The rewarded video finishes inside the click, so 1200 doubled to 2400 is already
		// credited.
		Assert.Equal( 2400u, Rubies );
		EngineLoop.Step();
		Assert.True( popup == null );
	}

	[Fact]
	public void HandlerHooksShapeTheAmountAndQuitSavesTimestamp()
	{
		AwayFor( 10 * 3600 );
		var scene = new MainScene();
		ulong calculated = 0;
		// The hooks go in before the first Step, which runs the calculation, so all three apply to
		// it.
		scene.OfflineEarnings.AddExtraSecondsOverride( ts => 100 ).AddCalculationModify( s => s * 2 ).AddOnCalculationFinish( v => calculated = v );
		EngineLoop.Step();
		// Capped at 8 hours, plus 100 extra seconds, doubled, at 2 rubies a second.
		Assert.Equal( (8 * 3600 + 100) * 2 * 2ul, calculated );
		EngineLoop.Quit();
		// The timestamp is saved as a string of Windows file-time ticks (100 nanoseconds each);
		// five seconds allows for the test's own run time.
		var saved = DateTime.FromFileTimeUtc( long.Parse( PlayerPrefs.GetString( "Timestamp" ) ) );
		Assert.True( DateTime.UtcNow - saved < TimeSpan.FromSeconds( 5 ) );
	}

	[Fact]
	public void CollectBurstsRubiesThatFallBackIntoThePool()
	{
		AwayFor( 600 );
		var scene = new MainScene();
		EngineLoop.Run( 2.2f );
		var popup = Object.FindObjectOfType<PopupIdleOfflineEarnings>();
		Click( popup, "Collect" );
		Assert.False( Child( popup, "Content" ).activeSelf );
		// Collecting hides the content and spawns between 40 and 49 ruby pieces under the popup
		// parent.
		Assert.InRange( scene.Popups.GetComponentsInChildren<UIRubyPiece>().Length, 40, 49 );
		EngineLoop.Run( .9f );
		Assert.True( popup != null );
		EngineLoop.Run( .2f );
		Assert.True( popup == null );
		EngineLoop.Run( 3 );
		// GetComponentsInChildren without true skips inactive objects, so pieces deactivated back
		// into the pool drop out of the count.
		Assert.Empty( scene.Popups.GetComponentsInChildren<UIRubyPiece>() );
	}

	[Fact]
	public void PopupScalesInOverBlurAndLastCloseHidesIt()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		var first = Object.Instantiate( scene.VipPopupTemplate );
		var second = Object.Instantiate( scene.VipPopupTemplate );
		scene.PopupManager.Show( first );
		scene.PopupManager.Show( second );
		// A shown popup starts near zero scale and grows to exactly one within .3 seconds.
		Assert.True( first.transform.localScale.x < .01f );
		Assert.True( scene.BlurImage.gameObject.activeSelf );
		EngineLoop.Run( .3f );
		Assert.Equal( Vector3.one, first.transform.localScale );
		Assert.Equal( .7f, scene.BlurImage.color.r, 3 );
		// With a .5 second close, the popup still exists at .4 and is destroyed by .6.
		first.Close( .5f );
		EngineLoop.Run( .4f );
		Assert.True( first != null );
		EngineLoop.Run( .2f );
		Assert.True( first == null );
		Assert.True( scene.BlurImage.gameObject.activeSelf );
		Click( second, "Close" );
		Assert.False( scene.BlurImage.gameObject.activeSelf );
	}

	[Fact]
	public void BlurCapturesHalfScreenAndStopsCamerasUntilDisabled()
	{
		var scene = new MainScene();
		scene.BlurImage.gameObject.SetActive( true );
		// Activating the blur leaves its image hidden until a capture is taken, which .2 seconds
		// of frames is enough for.
		Assert.False( scene.BlurImage.enabled );
		EngineLoop.Run( .2f );
		var shot = Assert.IsType<Texture2D>( scene.BlurImage.texture );
		Assert.Equal( (Screen.width / 2, Screen.height / 2), (shot.width, shot.height) );
		Assert.True( scene.BlurImage.enabled );
		Assert.False( scene.MainCamera.enabled || scene.UICamera.enabled );
		Assert.NotNull( scene.MainCamera.renderedTo );
		scene.BlurImage.gameObject.SetActive( false );
		Assert.True( scene.MainCamera.enabled && scene.UICamera.enabled );
		scene.BlurImage.gameObject.SetActive( true );
		EngineLoop.Run( .2f );
		// Activating again takes a new capture and destroys the previous texture, so the old
		// reference now compares equal to null.
		Assert.True( shot == null && scene.BlurImage.texture != null );
	}

	[Fact]
	public void JoystickFollowsDragAndEasesBackOnRelease()
	{
		var joystick = new MainScene().Joystick;
		EngineLoop.Mouse( true, new Vector3( 100, 100, 0 ) );
		EngineLoop.Step();
		Assert.True( joystick.JoystickHead.enabled && joystick.GetComponent<Image>().enabled );
		EngineLoop.Mouse( true, new Vector3( 130, 100, 0 ) );
		EngineLoop.Step();
		// 30 pixels from the press point, over a range of 50, gives .6.
		Assert.Equal( .6f, joystick.Horizontal, 3 );
		EngineLoop.Mouse( true, new Vector3( 300, 100, 0 ) );
		EngineLoop.Step();
		Assert.Equal( 1f, joystick.Horizontal, 3 );
		// Past 1.5 times the range of 50, the base is pulled to 75 from the finger.
		Assert.Equal( 225f, joystick.transform.position.x, 3 );
		EngineLoop.Mouse( false, new Vector3( 300, 100, 0 ) );
		EngineLoop.Step();
		Assert.False( joystick.JoystickHead.enabled );
		// After release the value eases toward 0 over frames instead of resetting: one frame
		// leaves it between .5 and .99, and six seconds bring it to exactly 0.
		Assert.InRange( joystick.Horizontal, .5f, .99f );
		EngineLoop.Run( 6 );
		Assert.Equal( 0f, joystick.Horizontal );
	}

	[Fact]
	public void StoreStartsAdsShowsPricesAndRefusesUnpaidPurchases()
	{
		var scene = new MainScene();
		var store = scene.Purchases;
		var unit = "unit-" + Guid.NewGuid();
		MainScene.Set( MonoSingleton<AdsManager>.Instance, "rewardedAdUnitId", unit );
		string failed = null;
		Action<string, string> onFailed = ( id, error ) => failed = id;
		MoPubManager.OnRewardedVideoFailedToPlayEvent += onFailed;
		// Before any frame has run, showing fails at once. The handlers come off right after
		// because these MoPubManager events are static and would outlive the test.
		MonoSingleton<AdsManager>.Instance.ShowRewarded();
		MoPubManager.OnRewardedVideoFailedToPlayEvent -= onFailed;
		Assert.Equal( unit, failed );
		Assert.Equal( "-", store.GetItemPriceText( "removeads" ) );

		EngineLoop.Step();
		Assert.Equal( "$2.99", store.GetItemPriceText( "removeads" ) );
		bool rewarded = false;
		Action<string, string, float> onReward = ( id, label, amount ) => rewarded = true;
		MoPubManager.OnRewardedVideoReceivedRewardEvent += onReward;
		MonoSingleton<AdsManager>.Instance.ShowRewarded();
		MoPubManager.OnRewardedVideoReceivedRewardEvent -= onReward;
		Assert.True( rewarded );
		Assert.True( store.HasAds );

		// Each purchase shows a loading popup that one frame removes; ads stay on and the
		// subscription stays off, so neither purchase was applied.
		foreach (Action buy in new Action[] { store.RemoveAds, store.PurchaseVIP })
		{
			buy();
			Assert.NotNull( Object.FindObjectOfType<PopupLoading>() );
			EngineLoop.Step();
			Assert.Null( Object.FindObjectOfType<PopupLoading>() );
		}
		Assert.True( store.HasAds );
		Assert.False( store.IsSubActive );
	}

	[Fact]
	public void MarketTilesShowEachUnlockRoute()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		Assert.True( Child( Tile( scene, "CarStarter" ), "Selected" ).activeSelf );
		Assert.True( Child( Tile( scene, "CarLightning" ), "Buy" ).activeSelf );
		Assert.Equal( "x 3", Tile( scene, "CarPink" ).GetComponentsInChildren<TextMeshProUGUI>()[0].text );
		Assert.True( Child( Tile( scene, "CarRetro" ), "Daily" ).activeSelf );
		Assert.True( Child( Tile( scene, "CarInstagramRuby" ), "Instagram" ).activeSelf );
		Assert.True( Child( Tile( scene, "CarVip" ), "VIP" ).activeSelf );
		Assert.True( Child( Tile( scene, "CarLightning" ), "Lightning Aura" ).activeSelf );
		Assert.False( Child( Tile( scene, "CarLightning" ), "Pink Aura" ).activeSelf );
	}

	[Fact]
	public void BuyButtonIsDimmedWhenUnaffordable()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		var background = Child( Tile( scene, "CarLightning" ), "Buy" ).GetComponent<Image>();
		// The scene starts with no rubies and the lightning car costs 100, as MarketRules shows,
		// so its Buy stays dimmed to .4 until 100 are added and the market is refreshed.
		Assert.Equal( .4f, background.color.a );
		MonoSingleton<GameManager>.Instance.AddRubies( 100 );
		scene.Market.UpdateUI();
		Assert.Equal( 1f, background.color.a );
	}

	[Fact]
	public void LevelChangeZoomsCameraAndUpdatesCommentAndFever()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		scene.LevelChanger.TransitionStart();
		Assert.Equal( "Perfect", scene.Comment.text );
		Assert.Equal( .1f, scene.FeverBar.fillAmount, 3 );
		EngineLoop.Run( .5f );
		Assert.InRange( scene.MainCamera.orthographicSize, 8.6f, 10.4f );
		EngineLoop.Run( .6f );
		Assert.Equal( 10.5f, scene.MainCamera.orthographicSize, 3 );
		scene.LevelChanger.TransitionEnd();
		EngineLoop.Run( 1.1f );
		Assert.Equal( 8.5f, scene.MainCamera.orthographicSize, 3 );
		scene.LevelChanger.AnimateToZoom( 5 );
		EngineLoop.Run( 2.1f );
		Assert.Equal( 5f, scene.MainCamera.orthographicSize, 3 );
		scene.LevelChanger.AnimateToZoom( 12 );
		EngineLoop.Run( .5f );
		// TransitionEnd, called mid-way through a zoom to 12, replaces it, and the camera settles
		// at 8.5.
		scene.LevelChanger.TransitionEnd();
		EngineLoop.Run( 2.1f );
		Assert.Equal( 8.5f, scene.MainCamera.orthographicSize, 3 );
		scene.LevelChanger.AnimateToZoom( 5 );
		EngineLoop.Run( .5f );
		scene.LevelChanger.TransitionStart();
		EngineLoop.Run( 2.1f );
		Assert.Equal( 10.5f, scene.MainCamera.orthographicSize, 3 );
	}

	[Fact]
	public void LogoBobsAndFadesOut()
	{
		var logo = new MainScene().Logo;
		EngineLoop.Run( 1.5f );
		Assert.InRange( logo.transform.position.y, 599.81f, 599.99f );
		// HideText fades the sprite's alpha: part way at .1 seconds and fully 0 by .3.
		logo.HideText();
		EngineLoop.Run( .1f );
		Assert.InRange( logo.sprite.color.a, .01f, .99f );
		EngineLoop.Run( .2f );
		Assert.Equal( 0f, logo.sprite.color.a );
	}

	[Fact]
	public void ITweenSamplesMoveRotateAndLink()
	{
		var sample = new GameObject( "Cube" );
		sample.AddComponent<MoveSample>();
		sample.AddComponent<RotateSample>();
		sample.AddComponent<SampleInfo>();
		GUILayout.Click( "http://itween.pixelplacement.com" );
		EngineLoop.Run( 1.1f );
		Assert.Equal( 2f, sample.transform.position.x, 2 );
		Assert.Equal( "http://itween.pixelplacement.com", Application.openedURL );
		Assert.Contains( GUILayout.drawn, text => text.StartsWith( "iTween can spin" ) );
		EngineLoop.Run( .3f );
		Assert.InRange( sample.transform.localEulerAngles.x, 89f, 91f );
		EngineLoop.Run( .7f );
		// By 2.1 seconds in all the move has come back, leaving x at 0 again.
		Assert.Equal( 0f, sample.transform.position.x, 2 );
	}
}
