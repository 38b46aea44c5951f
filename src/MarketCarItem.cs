/*
 * Drives one car tile in the market. Setup stores the CarSetup, lays out the buttons through
 * UpdateButton, turns on the aura particle that matches the car type and starts an endless bob
 * coroutine. UpdateButton hides every button and then shows one according to the unlocked state
 * and unlock type. The unlock paths (rubies, rewarded videos, social link and VIP) end by marking
 * the item unlocked or by refreshing through the MarketHandler. Rewarded-video callbacks are
 * subscribed on each button press and removed when the video closes or fails, or when the tile is
 * disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using GarnoNo;
using GarnoNo.Haptic;
using GarnoNo.Popup;

public class MarketCarItem : RGMonoBehaviour
{
    [SerializeField]
    private Sprite belvotecInstagram;
    [SerializeField]
    private Sprite rubyInstagram;
    [SerializeField]
    private Image carImage;

    [SerializeField]
    private Image carShadow;

    [SerializeField]
    private Image instagramButtonBg;

    [SerializeField]
    private Image selectButtonImage;

    [SerializeField]
    private TextMeshProUGUI priceText;

    [SerializeField]
    private TextMeshProUGUI videoText;

    [SerializeField]
    private GameObject instagramButton;

    [SerializeField]
    private GameObject videoButton;

    [SerializeField]
    private GameObject dailyButton;

    [SerializeField]
    private GameObject selectButton;

    [SerializeField]
    private GameObject selectedIcon;

    [SerializeField]
    private GameObject vipButton;

    [SerializeField]
    private GameObject vipSelectButton;

    [SerializeField]
    private MarketBuyButton buyButton;

    [HideInInspector]
    public RubyBonusButton RubyBonus;

    public int Index;

    public UnityAction<int> OnTapEvent;

    [HideInInspector]
    public CarSetup itemDetail;

    [HideInInspector]
    public MarketHandler Handler;

    [SerializeField] private ParticleSystem lightningAura;

    [SerializeField] private ParticleSystem pinkAura;

    [SerializeField] private ParticleSystem retroAura;

    /// <summary>
    /// Guards RemoveEvents so that it unsubscribes only after AddEventsHandler has run.
    /// </summary>
    private bool isEventsAdded;

    /// <summary>
    /// phasing is passed to HandleAnimation as a start offset within the bob cycle. All auras are
    /// switched off first, because the switch turns on at most one, and other car types get none.
    /// </summary>
    public void Setup(CarSetup setup, float phasing)
    {
        itemDetail = setup;
        UpdateButton();
        StartCoroutine(HandleAnimation(phasing));        
        lightningAura.gameObject.SetActive(false);
        pinkAura.gameObject.SetActive(false);
        retroAura.gameObject.SetActive(false);
        switch(itemDetail.Type)
        {
            case CarTypes.LightningCar:
                lightningAura.gameObject.SetActive(true);
                break;
            case CarTypes.PinkCar:
                pinkAura.gameObject.SetActive(true);
                break;
            case CarTypes.RetroCar:
                retroAura.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Only ruby-priced cars that are still locked qualify.
    /// </summary>
    public bool IsEligibleForRandom
    {
        get
        {
            return itemDetail.UnlockType == CarUnlockType.WithRubies && !itemDetail.IsUnlocked;
        }
    }

    public void UpdateButton()
    {
        carImage.sprite = itemDetail.Image;
        carShadow.sprite = itemDetail.Image;
        instagramButton.SetActive(false);
        videoButton.SetActive(false);
        dailyButton.SetActive(false);
        buyButton.gameObject.SetActive(false);
        selectButton.SetActive(false);
        selectedIcon.SetActive(false);        
        vipButton.SetActive(false);
        vipSelectButton.SetActive(false);
        // An unlocked car shows just the selected icon, or a select button (the VIP variant for
        // VIP cars), and returns before the unlock switch.
        if (itemDetail.IsUnlocked)
        {
            carImage.color = Color.white;
            if (CarUserDataManager.Instance.SelectedCarId == itemDetail.Id)
            {
                selectedIcon.SetActive(true);
            }
            else
            {
                if (itemDetail.UnlockType == CarUnlockType.VIP)
                {
                    vipSelectButton.SetActive(true);
                }
                else
                {
                    selectButton.SetActive(true);
                }
            }
            

            return;
        }

        else
        {
            carImage.color = Color.black;
        }

        switch (itemDetail.UnlockType)
        {
            case CarUnlockType.VideoWatch:
                videoButton.SetActive(true);
                // Shows the videos still needed; for example, ValueToUnlock 3 with 1 watched shows
                // "x 2".
                videoText.text = string.Format("x {0}", (itemDetail.ValueToUnlock - itemDetail.AccumulatedValue));
                break;
            case CarUnlockType.WithRubies:
                buyButton.gameObject.SetActive(true);
                // The afford state is recomputed from the current balance each time UpdateButton
                // runs.
                var canAfford = GarnoNo.MonoSingleton<GameManager>.Instance.CanAfford(itemDetail.ValueToUnlock);
                buyButton.SetAffordState(canAfford);
                priceText.text = string.Format("x {0}", (itemDetail.ValueToUnlock));
                break;
            case CarUnlockType.DailyReward:
                // The car is drawn in colour only when at most one more daily claim is needed; for
                // example, ValueToUnlock 5 with 3 claimed leaves 2, so it stays black.
                if (itemDetail.ValueToUnlock - MonoSingleton<DailyRewardsManager>.Instance.ClaimedCars > 1)
                {
                    carImage.color = Color.black;
                }

                else
                {
                    carImage.color = Color.white;
                }
                dailyButton.SetActive(true);
                break;
            case CarUnlockType.LikeSocial:
                if (itemDetail.Key == "CarInstagramRuby")
                {
                    instagramButtonBg.sprite = rubyInstagram;
                }
                else
                {
                    instagramButtonBg.sprite = belvotecInstagram;
                }
                instagramButton.SetActive(true);
                break;
            // VIP cars are drawn in colour even while locked.
            case CarUnlockType.VIP:
                carImage.color = Color.white;
                vipButton.SetActive(true);
                break;
            default:
                break;
        }
    }

    public void OnTap()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
        if (OnTapEvent != null)
        {
            OnTapEvent(Index);
        }
    }

    public void ChangeState(MarketItemState state)
    {
    }

    /// <summary>
    /// Phasing is wrapped into 0..1 and turned into a start time; for example, phasing 1.25 with
    /// animationTime 2 starts the timer at 0.5. The timer advances and wraps every frame, but the
    /// position only moves for VIP cars, unlocked cars, and daily-reward cars within one claim. The
    /// curve maps time to a 0..1 blend between the original anchored position and that position
    /// raised by MaxCarAnimationHeight. The loop never ends on its own.
    /// </summary>
    public IEnumerator HandleAnimation(float phasing = 0.0f)
    {
        // Normalize phase
        phasing = Mathf.Repeat(phasing, 1.0f);

        // Get data                         
        float animationTime = MonoSingleton<GameManager>.Instance.GameSettings.CarMarketAnimationTime;
        float timer = Mathf.Lerp(0.0f, animationTime, phasing);
        var curve = MonoSingleton<GameManager>.Instance.GameSettings.CarMarketAnimation;
        RectTransform rt = carImage.GetComponent<RectTransform>();
        Vector2 maxAnimPos = rt.anchoredPosition + Vector2.up * MonoSingleton<GameManager>.Instance.GameSettings.MaxCarAnimationHeight;
        Vector2 minAnimPos = rt.anchoredPosition;

        // Animate
        while (true)
        {
            timer += TimeManager.DeltaTime;
            timer = Mathf.Repeat(timer, animationTime);
            if (itemDetail.UnlockType != CarUnlockType.VIP && (itemDetail.UnlockType != CarUnlockType.DailyReward && !itemDetail.IsUnlocked || itemDetail.UnlockType == CarUnlockType.DailyReward && itemDetail.ValueToUnlock - MonoSingleton<DailyRewardsManager>.Instance.ClaimedCars > 1))
            {
                yield return null;
                continue;
            }
            float tCurve = timer / animationTime;
            float tPos = curve.Evaluate(tCurve);
            rt.anchoredPosition = Vector2.Lerp(minAnimPos, maxAnimPos, tPos);
                
            yield return null;
        }
    }

    /// <summary>
    /// Persists the selection first, because Handler.UpdateUI and the game manager read
    /// SelectedCarId; it then fires the Selected trigger on this tile's icon.
    /// </summary>
    public void SelectButtonPressed()
    {
        CarUserDataManager.Instance.SelectedCarId = itemDetail.Id;
        Handler.UpdateUI();
        Handler.ScrollToSelected();
        MonoSingleton<GameManager>.Instance.UpdateSelectedCar();
        selectedIcon.GetComponent<Animator>().SetTrigger("Selected");
    }

    public void InstagramButtonPressed()
    {
        if (itemDetail.Key == "CarInstagramRuby")
        {
            Application.OpenURL("market://search?q=pub:SelriTia Inc.");
        }
        else
        {
            Application.OpenURL("market://search?q=pub:SelriTia Inc.");
        }
        
        // Unlocks 0.2 seconds later through Invoke by method name, whatever happens after the link
        // opens.
        Invoke("UnlockItem", 0.2f);
    }

    /// <summary>
    /// Subscribes before showing the ad so that the reward callback reaches this tile.
    /// </summary>
    public void VideoButtonPressed()
    {
        AddEventsHandler();
        MonoSingleton<AdsManager>.Instance.ShowRewarded();
    }

    /// <summary>
    /// The handlers are static events, so the tile stays subscribed until RemoveEvents runs on
    /// close, on failure or in OnDisable.
    /// </summary>
    public void AddEventsHandler()
    {
        isEventsAdded = true;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    public void RemoveEvents()
    {
        if (!isEventsAdded)
        {
            return;
        }
        isEventsAdded = false;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        RemoveEvents();
    }
    /// <summary>
    /// Each reward adds one view. Reaching ValueToUnlock unlocks and selects the car; otherwise
    /// only the counter text refreshes. The subscription stays in place until the video closes.
    /// </summary>
    void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        itemDetail.AccumulatedValue += 1;
        if (itemDetail.AccumulatedValue >= itemDetail.ValueToUnlock)
        {
            UnlockItem();
        }
        else
        {
            UpdateButton();
        }
    }

    void OnRewardedVideoClosedEvent(string adUnitId)
    {
      RemoveEvents();
    }

    /// <summary>
    /// CanAfford is checked before SpendCurrency, and the car unlocks only if both succeed.
    /// Otherwise, when a ruby bonus button is linked, an error sound plays and the button shakes;
    /// without one, nothing happens.
    /// </summary>
    public void BuyButtonPressed()
    {
        if (MonoSingleton<GameManager>.Instance.CanAfford(itemDetail.ValueToUnlock) && MonoSingleton<GameManager>.Instance.SpendCurrency(itemDetail.ValueToUnlock) )
        {
            UnlockItem();
            Handler.ScrollToSelected();
        }
        else if (RubyBonus!= null)
        {
            SoundManager.PlaySound(AudioTypes.Error);
            RubyBonus.Shake();
        }
    }

    /// <summary>
    /// The callback's argument is ignored. The unlock sound plays and the market redraws only if
    /// the subscription is active when the VIP menu calls back.
    /// </summary>
    public void VIPButtonPressed()
    {
        MonoSingleton<GameManager>.Instance.OpenVIPPurchaseMenu(o =>
        {
            if (MonoSingleton<PurchaseManager>.Instance.IsSubActive)
            {
                SoundManager.PlaySound(AudioTypes.UnlockCar);
                Handler.UpdateUI();
            }
        });
    }

    /// <summary>
    /// Sets the unlocked flag on the shared CarSetup and then selects the car, which also refreshes
    /// the market UI.
    /// </summary>
    public void UnlockItem()
    {
        itemDetail.IsUnlocked = true;
        SoundManager.PlaySound(AudioTypes.UnlockCar);
        SelectButtonPressed();
    }

    /// <summary>
    /// Drops any pending rewarded-video subscription when the tile is disabled.
    /// </summary>
    public void OnDisable()
    {
        RemoveEvents();
    }
}
