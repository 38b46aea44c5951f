/*
 * Checks the branches and error paths under the main flows, grouped by area: offline earnings,
 * popups, the store and the market. Most tests build a MainScene and step it with EngineLoop;
 * MarketRules also restarts one with EngineLoop.Reset to prove that state is saved.
 */
using System;
using System.Linq;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class OfflineEarningsRules : SceneTest
{
	[Fact]
	public void ShortTermOverrideSkipsThePopup()
	{
		AwayFor( 600 );
		var scene = new MainScene();
		// An override returning true, added before the first Step, credits the full 1200 at once
		// with no popup.
		scene.OfflineEarnings.AddShortTermOverride( () => true );
		EngineLoop.Step();
		Assert.Equal( 1200u, Rubies );
		Assert.Null( Object.FindObjectOfType<PopupOfflineEarnings>() );
	}

	[Fact]
	public void ResumingWithPopupOpenAddsAmountAndCloses()
	{
		AwayFor( 600 );
		new MainScene();
		EngineLoop.Step();
		EngineLoop.Pause( true );
		Assert.NotNull( Object.FindObjectOfType<PopupOfflineEarnings>() );
		// Resuming while the popup is open credits the amount and removes the popup within the
		// call, with no Step needed.
		EngineLoop.Pause( false );
		Assert.Equal( 1200u, Rubies );
		Assert.Null( Object.FindObjectOfType<PopupOfflineEarnings>() );
	}

	[Fact]
	public void PlainPopupCountsAmountsAboveIntRange()
	{
		var popup = MainScene.Add<PopupOfflineEarnings>( new MainScene().Popups, "Plain Popup" );
		var amount = MainScene.Add<TextMeshProUGUI>( popup.transform, "Amount" );
		var collect = MainScene.Add<Button>( popup.transform, "Collect" );
		MainScene.Set( popup, "amountText", amount, "collectButton", collect );
		// 3,000,000,000 is above int.MaxValue (2,147,483,647). The mid-way range at .5 seconds, a
		// quarter to three quarters of it, shows the count neither wraps nor stalls.
		popup.Init( 3000000000 );
		EngineLoop.Run( .5f );
		Assert.InRange( ulong.Parse( amount.text ), 750000000ul, 2250000000ul );
		EngineLoop.Run( .6f );
		Assert.Equal( "3000000000", amount.text );
		Assert.True( collect.interactable );
	}

	[Fact]
	public void HelperCountsAndAbbreviatesLargeAmounts()
	{
		// Lerp works in ulong: halfway to ulong.MaxValue gives MaxValue / 2 without overflow, and
		// it runs downward too, 20 to 0 giving 10.
		Assert.Equal( ulong.MaxValue / 2, Helper.Lerp( 0, ulong.MaxValue, .5f ) );
		Assert.Equal( 10ul, Helper.Lerp( 20, 0, .5f ) );
		Assert.Equal( "999", 999ul.AbbrivateNum() );
		Assert.Equal( "1.5K", 1500ul.AbbrivateNum() );
		Assert.Equal( "12.3M", 12345678ul.AbbrivateNum() );
	}

	[Fact]
	public void PoolHandsOutReturnedPiecesAgain()
	{
		var scene = new MainScene();
		var piece = scene.Pooler.GetPooledObject<UIRubyPiece>();
		piece.Deactivate();
		// A deactivated piece is handed out again and reactivated, and while it is in use the next
		// request gets another piece.
		Assert.Same( piece, scene.Pooler.GetPooledObject<UIRubyPiece>() );
		Assert.True( piece.gameObject.activeSelf );
		Assert.NotSame( piece, scene.Pooler.GetPooledObject<UIRubyPiece>() );
	}
}

public class PopupRules : SceneTest
{
	[Fact]
	public void DarkBackgroundFadesInAndGoesWithTheLastPopup()
	{
		var scene = new MainScene();
		scene.PopupManager.bgType = PopupBackgroundType.WithDarkBG;
		var popup = Object.Instantiate( scene.VipPopupTemplate );
		scene.PopupManager.Show( popup, .5f );
		EngineLoop.Run( .4f );
		// With a .5 second delay, nothing has happened at .4: the popup is still unparented and
		// the dark background is off.
		Assert.Null( popup.transform.parent );
		Assert.False( scene.DarkBackground.gameObject.activeSelf );
		EngineLoop.Run( .4f );
		// By .8 seconds the dark background has faded in to alpha .8, and the blur stays off in
		// this mode.
		Assert.Equal( .8f, scene.DarkBackground.color.a, 3 );
		Assert.False( scene.BlurImage.gameObject.activeSelf );
		popup.Close();
		Assert.False( scene.DarkBackground.gameObject.activeSelf );
	}
}

public class StoreRules : SceneTest
{
	[Fact]
	public void RestoreRunsOnlyOnIPhone()
	{
		var scene = new MainScene();
		var store = scene.Purchases;
		EngineLoop.Step();
		store.RestorePurchases();
		Assert.Null( Object.FindObjectOfType<PopupLoading>() );
		Application.platform = RuntimePlatform.IPhonePlayer;
		store.RestorePurchases();
		store.RestorePurchases();
		// Two restores in a row on iPhone still give one loading popup; the first call, on the
		// default platform, gave none.
		Assert.Single( scene.Popups.GetComponentsInChildren<PopupLoading>() );
		EngineLoop.Step();
		Assert.Null( Object.FindObjectOfType<PopupLoading>() );
	}

	[Fact]
	public void PurchaseBeforeInitialisationShowsNothing()
	{
		var store = new MainScene().Purchases;
		store.RemoveAds();
		Assert.Null( Object.FindObjectOfType<PopupLoading>() );
	}

	[Fact]
	public void MadeUpReceiptIsRefused()
	{
		var store = new MainScene().Purchases;
		EngineLoop.Step();
		string completed = null;
		store.OnPurchaseCompleted += id => completed = id;
		var googleJson = "{\"orderId\":\"GPA.1\",\"autoRenewing\":true,\"purchaseTime\":1600000000000}";
		var payload = "{\"json\":" + Json( googleJson ) + ",\"signature\":\"sig\"}";
		// The receipt nests JSON inside strings: the order data sits in the payload's json field
		// and the payload in Payload, each serialised as a quoted string.
		var receipt = "{\"Store\":\"GooglePlay\",\"Payload\":" + Json( payload ) + "}";
		var product = new Product( new ProductDefinition( "removeads", "removeads", ProductType.NonConsumable ), new ProductMetadata( 2.99m ), receipt, "T1" );
		Assert.Equal( PurchaseProcessingResult.Complete, store.ProcessPurchase( new PurchaseEventArgs( product ) ) );
		// The made-up receipt is still answered Complete, but OnPurchaseCompleted is not raised
		// and ads stay on.
		Assert.Null( completed );
		Assert.True( store.HasAds );

		var data = new GooglePurchaseData( receipt );
		Assert.Equal( ("true", "GPA.1", "1600000000000"), (data.json.autoRenewing, data.json.orderId, data.json.purchaseTime) );
		// The receipt parses to string fields, autoRenewing included; null or non-JSON input
		// leaves orderId empty instead of throwing.
		Assert.Equal( "", new GooglePurchaseData( null ).json.orderId );
		Assert.Equal( "", new GooglePurchaseData( "not json" ).json.orderId );
	}

	private static string Json( string text )
	{
		return System.Text.Json.JsonSerializer.Serialize( text );
	}
}

public class MarketRules : SceneTest
{
	[Fact]
	public void BuyingUnlocksWhenAffordableElseErrorAndShake()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		var tile = Tile( scene, "CarLightning" );
		MonoSingleton<GameManager>.Instance.AddRubies( 99 );
		Click( tile, "Buy" );
		// 99 is one short of the price of 100: nothing is taken, the error sound plays and the
		// ruby counter's animator gets Shake.
		Assert.Equal( 99u, Rubies );
		Assert.Equal( "Error", scene.Audio.lastPlayed.name );
		Assert.Equal( "Shake", scene.RubyBonus.GetComponent<Animator>().lastTrigger );

		MonoSingleton<GameManager>.Instance.AddRubies( 1 );
		Click( tile, "Buy" );
		// Exactly 100 takes every ruby, then unlocks and selects the car, shows its sprite on the
		// player and moves Selected off the starter tile.
		Assert.Equal( 0u, Rubies );
		Assert.True( tile.itemDetail.IsUnlocked );
		Assert.Equal( 1, CarUserDataManager.Instance.SelectedCarId );
		Assert.Same( tile.itemDetail.Image, scene.PlayerCar.sprite );
		Assert.Equal( .2f, scene.MarketScroll.horizontalNormalizedPosition, 3 );
		Assert.True( Child( tile, "Selected" ).activeSelf );
		Assert.True( Child( Tile( scene, "CarStarter" ), "Select" ).activeSelf );
	}

	[Fact]
	public void WatchedVideosCountTowardUnlockAndSurviveRestart()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		var tile = Tile( scene, "CarPink" );
		Click( tile, "Video" );
		Click( tile, "Video" );
		// After two of the three videos the tile reads x 1; the third unlocks and selects the car.
		Assert.Equal( "x 1", tile.GetComponentsInChildren<TMPro.TextMeshProUGUI>()[0].text );
		Click( tile, "Video" );
		Assert.True( Child( tile, "Selected" ).activeSelf );

		EngineLoop.Reset();
		scene = new MainScene();
		EngineLoop.Step();
		Assert.True( Tile( scene, "CarPink" ).itemDetail.IsUnlocked );
		Assert.Equal( 2, CarUserDataManager.Instance.SelectedCarId );
	}

	[Fact]
	public void InstagramOpensStorePageThenUnlocks()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		var tile = Tile( scene, "CarInstagramRuby" );
		Click( tile, "Instagram" );
		Assert.StartsWith( "market://", Application.openedURL );
		Assert.False( tile.itemDetail.IsUnlocked );
		EngineLoop.Run( .25f );
		Assert.True( tile.itemDetail.IsUnlocked );
	}

	[Fact]
	public void VipButtonOpensTheVipMenuWhoseBuyIsRefused()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		Click( Tile( scene, "CarVip" ), "VIP" );
		var menu = scene.Popups.GetComponentsInChildren<PopupBase>().Single();
		Click( menu, "Buy" );
		Assert.NotNull( Object.FindObjectOfType<PopupLoading>() );
		EngineLoop.Step();
		Click( menu, "Close" );
		// The VIP menu's Buy shows loading, but after a frame and Close the VIP car is still
		// locked.
		Assert.False( Tile( scene, "CarVip" ).itemDetail.IsUnlocked );
	}

	[Fact]
	public void TapScrollsAndOnlyUnlockedTilesBob()
	{
		var scene = new MainScene();
		EngineLoop.Step();
		Click( Tile( scene, "CarVip" ), "Car Tile" );
		Assert.Equal( 1f, scene.MarketScroll.horizontalNormalizedPosition );
		PlayerPrefs.SetInt( "ClaimedCars", 4 );
		EngineLoop.Run( .5f );
		foreach (var (key, bobs) in new[] { ("CarStarter", true), ("CarVip", true), ("CarRetro", true), ("CarLightning", false) })
		{
			Assert.Equal( bobs, Child( Tile( scene, key ), "Car" ).transform.localPosition.y > 0 );
		}
	}
}
