/*
 * Assembles the game's objects in code through two helpers: Add makes a named child, or uses the
 * parent itself when the name is null, and fills its fields through Set, which writes private
 * fields by reflection. Live objects go under the Scene root. Templates for popups, ruby pieces
 * and market tiles go under a separate Prefabs root that stays off, so they act only through the
 * copies other components instantiate. Objects that a later field or listener refers to are built
 * before it, and Tile, Button and Car assemble the tile prefab, its buttons and the car list. The
 * public readonly fields hand the built parts to whatever drives the scene.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GarnoNo;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's Unity scene holds: its objects and components, their
/// [SerializeField] values as the Inspector sets them, the prefabs (under one inactive root) and the
/// buttons' wiring. Art is blank placeholders. The scene is built inactive and then switched on, so
/// every Awake and OnEnable sees its fields set, as when Unity loads a scene.
/// </summary>
public class MainScene
{
	public readonly Camera MainCamera, UICamera;
	public readonly PopupManager PopupManager;
	public readonly RawImage BlurImage;
	public readonly BlurOnce Blur;
	public readonly Image DarkBackground;
	public readonly Transform Popups;
	public readonly LevelChangerUIHandler LevelChanger;
	public readonly GameManager GameManager;
	public readonly Image PlayerCar, FeverBar;
	public readonly OfflineEarningsHandler OfflineEarnings;
	public readonly ObjectPooler Pooler;
	public readonly PurchaseManager Purchases;
	public readonly AudioSource Audio;
	public readonly TextMeshProUGUI Comment;
	public readonly OnScreenJoystick Joystick;
	public readonly Logo Logo;
	public readonly MarketHandler Market;
	public readonly ScrollRect MarketScroll;
	public readonly Transform MarketContent;
	public readonly RubyBonusButton RubyBonus;
	public readonly PopupBase VipPopupTemplate;
	public readonly PopupIdleOfflineEarnings OfflinePopupTemplate;

	public MainScene()
	{
		// The store catalogue: the remove-ads price (a product missing from it costs nothing).
		UnityEngine.Purchasing.StandardPurchasingModule.Catalogue["removeads"] = 2.99m;

		var scene = new GameObject( "Scene" );
		scene.SetActive( false );
		var root = scene.transform;
		var prefabs = new GameObject( "Prefabs" );
		// The Prefabs root is never switched on, so templates under it never wake. Copies made by
		// Instantiate come out at the top level with their own active flag, so they do run.
		prefabs.SetActive( false );

		MainCamera = Add<Camera>( root, "Main Camera", "depth", 0f, "orthographicSize", 8.5f );
		UICamera = Add<Camera>( root, "UI Camera", "depth", 1f );
		// A null name puts the handler on the Main Camera's own object instead of a new child, and
		// currentCamera points back at that camera.
		LevelChanger = Add<LevelChangerUIHandler>( MainCamera.transform, null, "currentCamera", MainCamera );

		var canvas = new GameObject( "Canvas" ).transform;
		canvas.SetParent( root, false );
		Popups = new GameObject( "Popups" ).transform;
		Popups.SetParent( canvas, false );
		DarkBackground = Add<Image>( canvas, "Dark Background" );
		DarkBackground.color = Color.black;
		DarkBackground.gameObject.SetActive( false );
		BlurImage = Add<RawImage>( canvas, "Blur" );
		Blur = Add<BlurOnce>( BlurImage.transform, null, "cameraList", new List<Camera> { UICamera, MainCamera }, "image", BlurImage, "material", new Material { name = "Blur" } );
		BlurImage.gameObject.SetActive( false );
		PopupManager = Add<PopupManager>( canvas, "Popup Manager", "parent", Popups, "blurImage", BlurImage, "darkBackground", DarkBackground );
		PopupManager.bgType = PopupBackgroundType.WithBlur;

		PlayerCar = Add<Image>( canvas, "Player Car" );
		FeverBar = Add<Image>( canvas, "Fever Bar", "fillAmount", 0f );
		Comment = Add<TextMeshProUGUI>( canvas, "Comment" );
		Joystick = Add<OnScreenJoystick>( canvas, "Joystick" );
		Joystick.gameObject.AddComponent<Image>();
		Joystick.JoystickHead = Add<Image>( Joystick.transform, "Joystick Head" );
		Logo = Add<Logo>( canvas, "Logo" );
		Logo.transform.localPosition = new Vector3( 0, 600, 0 );
		// Logo.sprite holds an Image component, not a Sprite, and that Image's sprite is the
		// placeholder art.
		Logo.sprite = Logo.gameObject.AddComponent<Image>();
		Logo.sprite.sprite = Art( "Logo" );

		// Prefabs.
		var vip = Add<PopupBase>( prefabs.transform, "VIP Popup" );
		// The PurchaseManager is created here, ahead of the VIP popup's Buy button, because that
		// button's listener is its PurchaseVIP method.
		Purchases = Add<PurchaseManager>( root, "Purchase Manager", "loadingPopupTemplate", Add<PopupLoading>( prefabs.transform, "Loading Popup" ) );
		Add<Button>( vip.transform, "Buy" ).onClick.AddListener( Purchases.PurchaseVIP );
		Add<Button>( vip.transform, "Close" ).onClick.AddListener( () => vip.Close() );
		VipPopupTemplate = vip;

		var offline = OfflinePopupTemplate = Add<PopupIdleOfflineEarnings>( prefabs.transform, "Offline Earnings Popup" );
		// The two Collect buttons and the amount text sit under this Content child, which is then
		// handed to the popup as its content field.
		var content = new GameObject( "Content" );
		content.transform.SetParent( offline.transform, false );
		var collect = Add<Button>( content.transform, "Collect" );
		var collectDouble = Add<Button>( content.transform, "Collect Double" );
		collect.onClick.AddListener( offline.OnCollectButtonTap );
		collectDouble.onClick.AddListener( offline.OnCollectDoubleButtonTap );
		Set( offline, "content", content, "amountText", Add<TextMeshProUGUI>( content.transform, "Amount" ), "collectButton", collect, "collectDoubleButton", collectDouble );
		offline.WillSpawnRubies = true;

		var ruby = Add<UIRubyPiece>( prefabs.transform, "Ruby Piece" );
		ruby.gameObject.AddComponent<Image>().sprite = Art( "Ruby" );
		ruby.gameObject.AddComponent<Rigidbody2D>().gravityScale = 150;

		// Managers.
		OfflineEarnings = Add<OfflineEarningsHandler>( root, "Offline Earnings", "offlineEarningsPopUpTemplate", offline, "RubyPosition", Add<Image>( canvas, "Ruby Counter" ) );
		// GetPooledObject<T> picks a template with OfType<T>().First(), so each poolable type
		// needs an entry in this list. The ruby piece is the only one here, and asking for any
		// other type throws.
		Pooler = Add<ObjectPooler>( root, "Object Pooler", "templates", new List<PoolableObject> { ruby } );
		Add<AdsManager>( root, "Ads Manager", "rewardedAdUnitId", "rewarded-video-unit" );
		Add<TenjinSDKManager>( root, "Tenjin", "apiKey", "attribution-api-key" );
		Audio = Add<AudioSource>( root, "Sound Manager" );
		// A null name puts SoundManager on the audio source's object. PlaySound indexes clips by
		// the AudioTypes value, so Error (0) and UnlockCar (1) must stay in this order.
		Add<SoundManager>( Audio.transform, null, "source", Audio, "clips", new List<AudioClip> { new AudioClip { name = "Error" }, new AudioClip { name = "UnlockCar" } } );
		Add<CarUserDataManager>( root, "Car User Data" );
		Add<DailyRewardsManager>( root, "Daily Rewards" );
		Add<ThrowCommentHandler>( root, "Throw Comment", "commentText", Comment );

		// Car ids match their list positions. SelectedCarId defaults to 0 and UpdateSelectedCar
		// finds it with First, so id 0 must exist. CarStarter's ValueToUnlock of 0 makes it
		// unlocked from the start.
		var settings = new GameSettings
		{
			CarMarketAnimation = new AnimationCurve( new Keyframe( 0, 0 ), new Keyframe( .5f, 1 ), new Keyframe( 1, 0 ) ),
			OfflineRubiesPerSecond = 2,
			Cars = new List<CarSetup>
			{
				Car( 0, "CarStarter", CarTypes.Normal, CarUnlockType.WithRubies, 0 ),
				Car( 1, "CarLightning", CarTypes.LightningCar, CarUnlockType.WithRubies, 100 ),
				Car( 2, "CarPink", CarTypes.PinkCar, CarUnlockType.VideoWatch, 3 ),
				Car( 3, "CarRetro", CarTypes.RetroCar, CarUnlockType.DailyReward, 5 ),
				Car( 4, "CarInstagramRuby", CarTypes.Normal, CarUnlockType.LikeSocial, 1 ),
				Car( 5, "CarVip", CarTypes.Normal, CarUnlockType.VIP, 1 ),
			}
		};
		// GameManager.Start passes OfflineRubiesPerSecond (2 here, against a default of 1) and the
		// offline limits to this handler, then shows the offline earnings.
		GameManager = Add<GameManager>( root, "Game Manager", "GameSettings", settings, "playerCar", PlayerCar, "feverBar", FeverBar,
			"vipPopupTemplate", vip, "offlineEarningsHandler", OfflineEarnings );

		// The market and its tile prefab.
		Market = Add<MarketHandler>( canvas, "Market" );
		// MarketHandler scrolls this ScrollRect to index / (count - 1). With six cars, tile 3
		// gives a horizontal position of 3 / 5 = 0.6.
		MarketScroll = Market.gameObject.AddComponent<ScrollRect>();
		MarketContent = new GameObject( "Content" ).transform;
		MarketContent.SetParent( Market.transform, false );
		RubyBonus = Add<RubyBonusButton>( canvas, "Ruby Bonus" );
		// RubyBonusButton.Shake fetches the Animator with GetComponent and sets its Shake trigger,
		// so one must sit on the same object.
		RubyBonus.gameObject.AddComponent<Animator>();
		// MarketHandler.Start instantiates this tile template once per car, six times here, and
		// parents each copy under MarketContent.
		Set( Market, "itemTemplate", Tile( prefabs.transform ), "content", MarketContent, "scrollRect", MarketScroll, "rubyBonus", RubyBonus );

		scene.SetActive( true );
	}

	/// <summary>
	/// Builds the market tile template: a MarketCarItem whose own Button calls OnTap, with child
	/// buttons wired to its handlers and every serialized reference filled in one Set call.
	/// </summary>
	private static MarketCarItem Tile( Transform prefabs )
	{
		var tile = Add<MarketCarItem>( prefabs, "Car Tile" );
		var t = tile.transform;
		tile.gameObject.AddComponent<Button>().onClick.AddListener( tile.OnTap );
		var buy = Add<MarketBuyButton>( t, "Buy" );
		Set( buy, "buttonBackground", buy.gameObject.AddComponent<Image>() );
		buy.gameObject.AddComponent<Button>().onClick.AddListener( tile.BuyButtonPressed );
		// Fields such as videoButton take a GameObject, so the Button helper returns the object
		// rather than the Button component.
		var video = Button( t, "Video", tile.VideoButtonPressed );
		var instagram = Add<Button>( t, "Instagram" );
		instagram.onClick.AddListener( tile.InstagramButtonPressed );
		var select = Add<Button>( t, "Select" );
		select.onClick.AddListener( tile.SelectButtonPressed );
		var selected = Add<Animator>( t, "Selected" );
		// The Daily button gets no listener because the helper skips a null action. VIP Select
		// shares SelectButtonPressed with Select.
		Set( tile, "belvotecInstagram", Art( "Belvotec Instagram" ), "rubyInstagram", Art( "Ruby Instagram" ),
			"carImage", Add<Image>( t, "Car" ), "carShadow", Add<Image>( t, "Shadow" ),
			"instagramButtonBg", instagram.gameObject.AddComponent<Image>(), "selectButtonImage", select.gameObject.AddComponent<Image>(),
			"priceText", Add<TextMeshProUGUI>( buy.transform, "Price" ), "instagramButton", instagram.gameObject,
			"videoButton", video, "videoText", Add<TextMeshProUGUI>( video.transform, "Count" ), "dailyButton", Button( t, "Daily", null ),
			"selectButton", select.gameObject, "selectedIcon", selected.gameObject, "vipButton", Button( t, "VIP", tile.VIPButtonPressed ),
			"vipSelectButton", Button( t, "VIP Select", tile.SelectButtonPressed ), "buyButton", buy,
			"lightningAura", Add<ParticleSystem>( t, "Lightning Aura" ), "pinkAura", Add<ParticleSystem>( t, "Pink Aura" ),
			"retroAura", Add<ParticleSystem>( t, "Retro Aura" ) );
		return tile;
	}

	/// <summary>
	/// Wires onClick only when an action is given.
	/// </summary>
	private static GameObject Button( Transform parent, string name, UnityEngine.Events.UnityAction onClick )
	{
		var button = Add<Button>( parent, name );
		if (onClick != null) button.onClick.AddListener( onClick );
		return button.gameObject;
	}

	private static CarSetup Car( int id, string key, CarTypes type, CarUnlockType unlock, int value )
	{
		return new CarSetup { Id = id, Key = key, Image = Art( key ), Type = type, UnlockType = unlock, ValueToUnlock = value };
	}

	/// <summary>A blank placeholder for the missing art.</summary>
	private static Sprite Art( string name )
	{
		return new Sprite { name = name };
	}

	/// <summary>A child object with the component (a new one, or the transform), its fields set as named pairs.</summary>
	public static T Add<T>( Transform parent, string name, params object[] fields ) where T : Component
	{
		var go = parent.gameObject;
		if (name != null)
		{
			go = new GameObject( name );
			go.transform.SetParent( parent, false );
		}
		// An existing component is reused. Add<Transform>, or a second Add of the same type on one
		// object, returns the component already there instead of adding another.
		var component = go.GetComponent<T>() ?? go.AddComponent<T>();
		Set( component, fields );
		return component;
	}

	/// <summary>Sets fields by name, private ones too, as the Inspector does.</summary>
	public static void Set( object target, params object[] fields )
	{
		for (int i = 0; i < fields.Length; i += 2)
		{
			FieldInfo field = null;
			// GetField with DeclaredOnly looks at one type only, so the loop climbs BaseType until
			// a type declares the name, which is how private fields of base classes are reached.
			// The loop has no other exit, so each name must exist somewhere up the chain.
			for (var type = target.GetType(); field == null; type = type.BaseType)
			{
				field = type.GetField( (string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
			}
			// The value must be assignable to the field's type, as 0f is for a float field.
			field.SetValue( target, fields[i + 1] );
		}
	}

	/// <summary>The first active button of that name under the object.</summary>
	public static Button FindButton( Component under, string name )
	{
		return Array.Find( under.GetComponentsInChildren<Button>(), b => b.name == name );
	}
}
