/*
 * Switches a building between hidden, construction-site and built views. CheckStatus reruns on
 * unlock changes and on every currency change. A bought unlock shows the building; otherwise the
 * site appears once the player holds any of the first price's currency, or always for the Wall.
 * Clicking the site opens a pay popup whose confirmation buys the unlock, refreshes the upgrade
 * star and opens the attached screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildingConstructed : Building
{
	public GameObject ConstructionSite;
	public GameObject Building;
		
	public override void Awake() 
	{
		base.Awake();
		// base.Awake runs first because it creates the unlock information this line subscribes to.
		Unlock.OnModified += CheckStatus;
		GameResources.OnValueChanged += CurrencyChanged;
		CheckStatus();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameResources.OnValueChanged -= CurrencyChanged;
	}

	private void CurrencyChanged(double amount, GameCurrencies currency)
	{
		CheckStatus();
	}
	
	private void CheckStatus()
	{
		// Both views are hidden first, so at most one is active afterwards.
		ConstructionSite.SetActive(false);
		Building.SetActive(false);
		if(Unlock.HasBeenBought)
		{
			Building.SetActive(true);
		}
		else if(GameResources.Get(Unlock.Prices[0].Currency) > 0 || BuildingType == BuildingTypes.Wall)
		{
			ConstructionSite.SetActive(true);
		}
	}
	
	public override void PerformClick()
	{
		if(BuildingType == BuildingTypes.Crystal)
		{
			MenuController.Instance.ShowPopup(Popups.Reset);
		}
		else if(ConstructionSite.activeSelf)
		{
			UIPopupPay popup = (UIPopupPay)MenuController.Instance.ShowPopup(Popups.Pay);
			popup.Setup(Unlock, () => {
				Unlock.Buy();
				RefreshUpgradeStar();
				MenuController.Instance.OpenScreen(AttachedScreen);
			}, true);
			popup.SetTitle("popup_UnlockBuildingTitle");
		}
		else if(IsAvailable)
		{
			MenuController.Instance.OpenScreen(AttachedScreen);
		}
	}
}
