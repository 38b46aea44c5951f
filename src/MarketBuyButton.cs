/*
 * Shows whether a buy button is affordable by setting its background alpha to 1 or 0.4. It caches
 * the last state, so SetAffordState only repaints when the value changes, except on the first
 * call, which always paints.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class MarketBuyButton : RGMonoBehaviour
{
    bool canAffordToBuy;
    /// <summary>
    /// Forces the first SetAffordState call to paint, even when canAfford equals the default false.
    /// </summary>
    bool hasSetInitialState;
    [SerializeField] private Image buttonBackground;

    void Start()
    {
        hasSetInitialState = false;
    }

    void HighlightButton()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(1.0f);
    }

    void NotEnoughCurrencyState()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(0.4f);
    }

    public void SetAffordState(bool canAfford)
    {
        if (canAffordToBuy == canAfford && hasSetInitialState)
        {
            return;
        }
        hasSetInitialState = true;
        canAffordToBuy = canAfford;
        if (canAffordToBuy)
        {
            HighlightButton();
        }
        else
        {
            NotEnoughCurrencyState();
        }
    }

    public bool CanAfford()
    {
        return canAffordToBuy;
    }
}
