/*
 * A quick-navigation button tied to a screen and to the building that unlocks it. Reset caches the
 * base position and building and subscribes to currency changes on first use, then derives the
 * state. ClickerGold or a bought building gives Inactive, an affordable one Unlockable, otherwise
 * Locked. Clicking an Inactive button switches screens, an Unlockable one opens the pay popup, and
 * the Active one bobs.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIQuickNavigationButton : MonoBehaviour
{
	public enum States
	{
		Active,
		Inactive,
		Unlockable,
		Locked
	}

	private bool initialized;

	/// <summary>
	/// Starts as Active, the enum's first value, until Start sets Locked.
	/// </summary>
	public States CurrentState;

	public Screens Screen;

	private Building associatedBuilding;

	public Animator Animator;

	public GameObject BuyHint;

	public GameObject ShadowOverlay;

	private Vector3 basePosition;

	private float sinTimer;

	public void Start()
	{
		SetState(States.Locked);
	}

	public void Reset()
	{
		sinTimer = 0f;
		// associatedBuilding stays null until the first Reset; SetState reads it only when
		// entering Active.
		if (!initialized)
		{
			basePosition = base.transform.localPosition;
			associatedBuilding = SBuildingsContainer.Instance.GetBuildingAssociatedToScreen(Screen);
			GameResources.OnValueChanged += CurrencyChanged;
			initialized = true;
		}
		ResetState();
	}

	private void OnDestroy()
	{
		GameResources.OnValueChanged -= CurrencyChanged;
	}

	public void ResetState()
	{
		SetState((Screen == Screens.ClickerGold) ? States.Inactive : ((!associatedBuilding.Unlock.HasBeenBought) ? (associatedBuilding.Unlock.CanBeBought() ? States.Unlockable : States.Locked) : States.Inactive));
	}

	public void SetState(States newState)
	{
		BuyHint.SetActive(newState == States.Unlockable);
		ShadowOverlay.SetActive(newState == States.Locked);
		// Animator triggers fire only on entering Inactive or Active; Unlockable and Locked change
		// just the hint and the overlay.
		if (CurrentState != States.Inactive && newState == States.Inactive)
		{
			base.transform.localPosition = basePosition;
			Animator.ResetTrigger("SetActive");
			Animator.SetTrigger("SetInactive");
		}
		else if (CurrentState != States.Active && newState == States.Active)
		{
			Animator.ResetTrigger("SetInactive");
			Animator.SetTrigger("SetActive");
			if (!associatedBuilding.Unlock.HasBeenBought)
			{
				InitiatePurchase();
			}
		}
		CurrentState = newState;
	}

	public void CurrencyChanged(double amount, GameCurrencies currency)
	{
		// Any currency change re-checks affordability, but only while the building is still
		// unbought.
		if (!associatedBuilding.Unlock.HasBeenBought)
		{
			SetState(associatedBuilding.Unlock.CanBeBought() ? States.Unlockable : States.Locked);
		}
	}

	public void Click()
	{
		if (CurrentState == States.Inactive)
		{
			MenuController.Instance.SwitchScreen(MenuController.Instance.CurrentScreen, Screen);
		}
		else if (CurrentState == States.Unlockable)
		{
			InitiatePurchase();
		}
	}

	public void Update()
	{
		if (CurrentState == States.Active)
		{
			sinTimer += Time.deltaTime;
			// Bobs 10 units up and down, with a period of about 6.28 seconds.
			transform.localPosition = basePosition + new Vector3(0f, Mathf.Sin(sinTimer) * 10f);
		}
	}

	private void InitiatePurchase()
	{
		UIPopupPay popup = MenuController.Instance.ShowPopup(Popups.Pay) as UIPopupPay;
		popup.Setup(associatedBuilding.Unlock, delegate
		{
			associatedBuilding.Unlock.Buy();
			SetState(States.Inactive);
			MenuController.Instance.SwitchScreen(MenuController.Instance.CurrentScreen, Screen);
		}, showStatusbar: true);
		popup.SetTitle("popup_UnlockBuildingTitle");
	}
}
