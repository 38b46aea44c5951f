using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one tile per car and scrolls the market to the selected or tapped one.
/// </summary>
public class MarketHandler : RGMonoBehaviour
{
	[SerializeField] private MarketCarItem itemTemplate;
	[SerializeField] private Transform content;
	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private RubyBonusButton rubyBonus;
	private readonly List<MarketCarItem> items = new List<MarketCarItem>();

	private void Start()
	{
		var cars = MonoSingleton<GameManager>.Instance.GameSettings.Cars;
		for (int i = 0; i < cars.Count; i++)
		{
			var item = Instantiate( itemTemplate );
			item.transform.SetParent( content, false );
			item.Handler = this;
			item.RubyBonus = rubyBonus;
			item.Index = i;
			item.OnTapEvent += ScrollTo;
			// Each tile starts its bob at another point of the cycle.
			item.Setup( cars[i], (float)i / cars.Count );
			items.Add( item );
		}
	}

	public void UpdateUI()
	{
		foreach (var item in items)
		{
			item.UpdateButton();
		}
	}

	public void ScrollToSelected()
	{
		ScrollTo( items.FindIndex( item => item.itemDetail.Id == CarUserDataManager.Instance.SelectedCarId ) );
	}

	private void ScrollTo( int index )
	{
		scrollRect.horizontalNormalizedPosition = items.Count > 1 ? (float)index / (items.Count - 1) : 0;
	}
}
