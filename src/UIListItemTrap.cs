/*
 * List row for a trap that shows its icon, stored count, percent, buy amount and total price, and
 * buys that many traps when clicked. Setup binds the first trap it receives and subscribes to its
 * Changed event; OnDisable unbinds it, so a re-enabled row needs Setup again. Currency changes,
 * upgrade-count changes and trap changes all rerun Setup, which recomputes the buy amount and
 * price and recolors the price through CheckAvailability.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIListItemTrap : MonoBehaviour
{
	// -------------------------------------------------
	// Editor Variables
	// -------------------------------------------------
	public Image Icon;

	public Text Percent;

	public Language Title;

	public Language Description;

	public Text Price;

	public Text BuyAmount;

	public Text Storage;

	public Image Currency;

	public GameObject LeftRope;

	public GameObject RightRope;

	public GameObject ShadowOverlay;

	public Animator ClickAnimator;

	// -------------------------------------------------
	// Properties
	// -------------------------------------------------
	public UIScreen Parent {get; private set;}

	public bool IsLast
	{
		get
		{
			return !(this.LeftRope.activeSelf || this.RightRope.activeSelf);
		}

		set
		{
			this.LeftRope.SetActive(!value);
			this.RightRope.SetActive(!value);
		}
	}

	// -------------------------------------------------
	// Variables
	// -------------------------------------------------
	static readonly Dictionary<int,Sprite> icons = new Dictionary<int, Sprite>();

	double price;

	int buyAmount;

	Trap trap;

	// -------------------------------------------------
	// Enable / Disable
	// -------------------------------------------------
	void OnEnable()
	{
		GameResources.OnValueChanged += Refresh;
		UIScreen.OnUpgradeTimesChanged += SetBuyAmount;
	}

	void OnDisable()
	{
		GameResources.OnValueChanged -= Refresh;
		UIScreen.OnUpgradeTimesChanged -= SetBuyAmount;

		if(trap != null)
		{
			trap.Changed -= Refresh;
			trap = null;
		}
	}

	// -------------------------------------------------
	// Methods
	// -------------------------------------------------
	public void Setup(UIScreen screen, Trap t)
	{
		// this == null uses Unity's overloaded equality, which is true once the component has been
		// destroyed.
		if (t == null || this == null)
		{
			return;
		}

		this.Parent = screen;

		// Only the first trap is bound; later calls keep showing that trap and use t only when
		// none is bound.
		if(trap == null)
		{
			trap = t;
			trap.Changed += Refresh;
		}

		// Icon
		if(this.Icon != null)
		{
			this.Icon.sprite = GetIcon(this.trap.Index);
		}

		// Title
		if(this.Title != null)
		{
			this.Title.SetIdentifier("trap_" + trap.Percent);
		}

		// Description
		if(this.Description != null)
		{
			this.Description.SetIdentifier("trapDescription_" + trap.Percent);
		}

		// Storage
		if(this.Storage != null)
		{
			this.Storage.text = "x" + trap.Stored;
		}

		// Must run before the price is computed, since the price multiplies by buyAmount.
		SetBuyAmount(UIScreen.UpgradeTimesCount);

		// Percent
		if (this.Percent != null)
		{
			this.Percent.text = trap.Percent + "%";
		}

		// Currency
		if (this.Currency != null)
		{
			this.Currency.sprite = AssetController.Instance.GetCurrency(trap.Required);
		}

		// Costs
		this.price = trap.Price * buyAmount;

		// price holds trap.Price times buyAmount; for example 50 per trap with 5 traps gives 250.
		if (this.Price != null)
		{
			this.Price.text = GameUtility.GetFormattedGameResource(this.price);
		}

		CheckAvailability();
	}

	void SetBuyAmount(int upgradeTimes)
	{
		buyAmount = upgradeTimes;
		// With UpgradeToMaximum the amount rises to what the current currency can pay for when
		// that is larger; otherwise the shared count is used as is.
		if(Parent.UpgradeToMaximum)
		{
			buyAmount = Mathf.Max(buyAmount, Values.MaximumUpgrades(trap.Price, GameResources.Get(trap.Required)));
		}
		else
		{
			buyAmount = UIScreen.UpgradeTimesCount;
		}

		if(BuyAmount != null)
		{
			BuyAmount.text = "x" + buyAmount.ToString();
		}
	}

	void Awake()
	{
		UIScreen.OnUpgradeTimesChanged += OnUpgradeTimesChanged;
	}

	void OnDestroy()
	{
		UIScreen.OnUpgradeTimesChanged -= OnUpgradeTimesChanged;
	}

	void OnUpgradeTimesChanged(int upgradeTimes)
	{
		Refresh();
	}

	public void PerformClick()
	{
		// Affordable means the price is no greater than the currency held, so an exact match buys.
		if(price <= GameResources.Get(trap.Required))
        {
			// The count is copied before paying because a currency change event can rerun Setup
			// and recompute buyAmount.
			int count = buyAmount;
			GameResources.Add(-price, trap.Required, false);
			trap.Buy(count);

			this.ClickAnimator.SetTrigger("Squeeze");
		}
		else
		{
			this.ClickAnimator.SetTrigger("Shake");
		}
	}

	public void Refresh()
	{
		// Refreshes as for a crystal change; CheckAvailability then runs a second time only if the
		// trap is paid in crystals.
		Refresh (GameResources.Get(GameCurrencies.Crystal), GameCurrencies.Crystal);
	}

	void Refresh(Trap t)
	{
		if(t == trap)
		{
			Setup (Parent, trap);
		}

		CheckAvailability();
	}

	void Refresh(double d, GameCurrencies currency)
	{
		// Any currency change redraws the row, since Setup ends with CheckAvailability.
		if(trap != null)
		{
			Setup (Parent, trap);
		}

		if(trap == null || currency != trap.Required)
		{
			return;
		}

		CheckAvailability();
	}

	void CheckAvailability()
	{
		bool interactable = GameResources.Check(price, trap.Required);

		this.Price.color = interactable ? Colors.SufficientResources : Colors.InsufficientResources;

        ShadowOverlay.SetActive(!interactable);
    }

	public static Sprite GetIcon(int index)
	{
		Sprite sprite;

		// Each index is loaded once and cached, null results included; index 0 loads icn_trap1.
		if (!icons.TryGetValue(index, out sprite))
		{
			sprite = Resources.Load<Sprite>("Art/Traps/Icons/icn_trap" + (index + 1));

			icons.Add(index, sprite);
		}

		return sprite;
	}
}
