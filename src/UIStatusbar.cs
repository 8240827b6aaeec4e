/*
 * Shows up to two currency amounts and a close button on a screen, counting the displayed numbers
 * toward the real amounts over several frames. Activate chooses which parts show and their
 * currencies, replays the move-in animation when that choice changes, and publishes the bar as
 * Instance; Deactivate clears it again. Resource and fight events call Refresh, which only sets
 * target values, and Update eases the shown values toward those targets and rewrites the texts.
 * TriggerAddResource starts a short scale pop on the left icon. A Crystal left currency shows
 * committed crystals with the uncommitted amount beneath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIStatusbar : MonoBehaviour, IInitializable
{
	private GameCurrencies currencyLeft;
	private GameCurrencies currencyRight = GameCurrencies.Gold;
	private double valueLeft;
	private double valueExtraLeft;
	private double valueRight;
	private double lerpedValueLeft;
	private double lerpedValueExtraLeft;
	private double lerpedValueRight;
	private const float lerpSpeed = 0.15f;
	private List<object> listensTo = new List<object>();
	public static UIStatusbar Instance;
	public UnityEngine.UI.Image LeftCurrency;
	public UnityEngine.UI.Text LeftText;
	public UnityEngine.UI.Image RightCurrency;
	public UnityEngine.UI.Text RightText;
	private bool activeLeft;
	private bool activeRight;
	private bool activeExit;
	private static readonly float animationTimeHalf = 0.25f;
	/// <summary>
	/// The pop grows the icon from 1 to 1.35 over the first 0.25 seconds and shrinks it back over
	/// the next 0.25.
	/// </summary>
	private static readonly Vector3 ScaleMin = Vector3.one * 1f;
	private static readonly Vector3 ScaleMax = Vector3.one * 1.35f;
	private const float animationTimeMax = 0.5f;
	private float animationTime;
	public GameObject PremiumCurrencyButtonLeft;
	public GameObject PremiumCurrencyButtonRight;

	public bool IsInitialized { get; set; }

	public static bool ShowDuringFight
	{
		get
		{
			return FightController.Instance.IsActive || FightController.Instance.IsEnding;
		}
	}

	public bool IsInResourceAnimation { get; private set; }

	private Vector3 LeftScale
	{
		set
		{
			if (LeftCurrency != null)
			{
				LeftCurrency.rectTransform.localScale = value;
			}
		}
	}

	private Vector3 RightScale
	{
		set
		{
			if (RightCurrency != null)
			{
				RightCurrency.rectTransform.localScale = value;
			}
		}
	}

	public GameObject LeftPart
	{
		get
		{
			if (LeftCurrency != null)
			{
				return LeftCurrency.transform.parent.parent.gameObject;
			}
			return null;
		}
	}

	public GameObject RightPart
	{
		get
		{
			if (RightCurrency != null)
			{
				return RightCurrency.transform.parent.parent.gameObject;
			}
			return null;
		}
	}

	public UIScreen Parent { get; private set; }

	public void Initialize()
	{
		if (!IsInitialized)
		{
			Parent = base.transform.parent.gameObject.GetComponent<UIScreen>();
			// IsInitialized turns true once a close button is wired to the parent screen's Exit,
			// or at once when the parent has no UIScreen. A parent screen without a Button leaves
			// it false, so a later call tries again, and listensTo keeps one button from getting a
			// second Exit listener.
			if (Parent != null)
			{
				Button closeButton = this.GetComponentRecursively<Button>();
				if (closeButton != null && !listensTo.Contains(closeButton))
				{
					closeButton.onClick.AddListener(Parent.Exit);
					listensTo.Add(closeButton);
					closeButton.name = "btn_Close" + Parent.Identifier;
					IsInitialized = true;
				}
			}
			else
			{
				IsInitialized = true;
			}
		}
	}

	private void OnEnable()
	{
		GameResources.OnValueChanged += Refresh;
		FightController.Instance.OnStartBegan += Refresh;
		FightController.Instance.OnNext += Refresh;
		FightController.Instance.OnAbort += Refresh;
		FightController.Instance.OnEndBegan += Refresh;
		// Refresh sets the targets, and ResetValues then sets targets and shown values straight
		// from GameResources, so enabling shows the current amounts without counting.
		Refresh();
		ResetValues();
		SetLeftText();
		SetRightText();
	}

	private void OnDisable()
	{
		GameResources.OnValueChanged -= Refresh;
		FightController.Instance.OnStartBegan -= Refresh;
		FightController.Instance.OnNext -= Refresh;
		FightController.Instance.OnAbort -= Refresh;
		FightController.Instance.OnEndBegan -= Refresh;
		base.GetComponent<Animator>().ResetTrigger("Reopen");
	}

	private void Update()
	{
		if (lerpedValueExtraLeft != valueExtraLeft)
		{
			lerpedValueExtraLeft = GameUtility.Lerp(lerpedValueExtraLeft, valueExtraLeft, lerpSpeed);
			// Once within 2 of the target the value snaps to it, so easing from 100 toward 1000
			// ends exactly on 1000.
			if (Math.Abs(lerpedValueExtraLeft - valueExtraLeft) < 2.0)
			{
				lerpedValueExtraLeft = valueExtraLeft;
			}
			SetLeftText();
		}
		if (LeftCurrency != null && LeftText != null && lerpedValueLeft != valueLeft)
		{
			lerpedValueLeft = GameUtility.Lerp(lerpedValueLeft, valueLeft, lerpSpeed);
			if (Math.Abs(lerpedValueLeft - valueLeft) < 2.0)
			{
				lerpedValueLeft = valueLeft;
			}
			SetLeftText();
		}
		if (RightCurrency != null && RightText != null && lerpedValueRight != valueRight)
		{
			lerpedValueRight = GameUtility.Lerp(lerpedValueRight, valueRight, lerpSpeed);
			if (Math.Abs(lerpedValueRight - valueRight) < 2.0)
			{
				lerpedValueRight = valueRight;
			}
			SetRightText();
		}
		if (IsInResourceAnimation)
		{
			animationTime += Time.deltaTime;
			Vector3 scale;
			// Time counts from TriggerAddResource: the rise runs to 0.25 s, the fall follows, and
			// at 0.5 s the scale is set back to 1 and the pop ends.
			if (animationTime <= animationTimeHalf)
			{
				scale = GameUtility.Ease(ScaleMin, ScaleMax, Easings.EaseIn(animationTime / animationTimeHalf, EasingTypes.Quadratic, 1.70158f, 0.3f));
			}
			else
			{
				scale = GameUtility.Ease(ScaleMax, ScaleMin, Easings.EaseOut((animationTime - animationTimeHalf) / animationTimeHalf, EasingTypes.Quadratic, 1.70158f, 0.3f));
			}
			if (animationTime >= animationTimeMax)
			{
				IsInResourceAnimation = false;
				scale = ScaleMin;
			}
			LeftScale = scale;
		}
	}

	public void TriggerAddResource(UISparcleItem item)
	{
		// A new arrival restarts the pop from the beginning instead of stacking.
		animationTime = 0f;
		IsInResourceAnimation = true;
	}

	private void Refresh(double value, GameCurrencies currency)
	{
		// With Crystal on the left, both parts are read from GameResources and the passed value is
		// not used.
		if (currency == GameCurrencies.Crystal && currencyLeft == GameCurrencies.Crystal)
		{
			valueLeft = GameResources.CrystalsCommitted;
			valueExtraLeft = GameResources.CrystalsUncommitted;
		}
		else
		{
			if (currency == currencyLeft)
			{
				valueLeft = value;
			}
			if (currency == currencyRight)
			{
				valueRight = value;
			}
		}
	}

	private void Refresh()
	{
		Refresh(GameResources.Get(currencyLeft), currencyLeft);
		Refresh(GameResources.Get(currencyRight), currencyRight);
	}

	private void SetLeftText()
	{
		if (LeftText != null)
		{
			// Crystal and Default use the two-line form, the rounded amount and then the extra
			// amount as "(+n)".
			if (currencyLeft == GameCurrencies.Crystal || currencyLeft == GameCurrencies.Default)
			{
				LeftText.text = string.Format("{0}\n(+{1})", GameUtility.GetFormattedGameResource(Math.Round(lerpedValueLeft)), GameUtility.GetFormattedGameResource(Math.Round(lerpedValueExtraLeft)));
			}
			else
			{
				LeftText.text = GameUtility.GetFormattedGameResource(Math.Round(lerpedValueLeft));
			}
		}
	}

	private void SetRightText()
	{
		if (RightText != null)
		{
			RightText.text = GameUtility.GetFormattedGameResource(Math.Round(lerpedValueRight));
		}
	}

	public void Setup(UIScreen screen, GameCurrencies currency, bool resetValues = true)
	{
		SetLeftCurrency(currency);
		// Setup keeps the current right currency and applies it again, which reloads its sprite.
		SetRightCurrency(currencyRight);
		Refresh();
		ResetValues();
		SetLeftText();
		SetRightText();
	}

	public void Activate(bool left, bool right, bool close, GameCurrencies leftCurrency = GameCurrencies.Default, GameCurrencies rightCurrency = GameCurrencies.Default, bool lerpLeftExtra = false)
	{
		Instance = this;
		if (leftCurrency != GameCurrencies.Default)
		{
			SetLeftCurrency(leftCurrency);
		}
		if (rightCurrency != GameCurrencies.Default)
		{
			SetRightCurrency(rightCurrency);
		}
		// The bar stays active if any part is requested. MoveIn replays only when the left, right
		// or close flags differ from the last call.
		base.gameObject.SetActive(left || right || close);
		if (activeExit != close || activeLeft != left || activeRight != right)
		{
			base.GetComponent<Animator>().Play("MoveIn");
			base.GetComponent<Animator>().SetTrigger("Reopen");
		}
		activeLeft = left;
		activeRight = right;
		activeExit = close;
		ActivateLeft(left);
		ActivateRight(right);
		// The close control is found by the child name "Button", including inactive children, and
		// its parent object is toggled.
		Button button = base.gameObject.GetComponentsInChildren<Button>(true).Where((Button b) => b.name == "Button").FirstOrDefault();
		if (button != null)
		{
			button.transform.parent.gameObject.SetActive(close);
		}
		ResetPositions();
		ResetValues();
		CheckPremiumButtons();
	}

	private void SetLeftCurrency(GameCurrencies currency)
	{
		// Without an icon image the currency choice is ignored and the old currency stays.
		if (LeftCurrency != null)
		{
			currencyLeft = currency;
			LeftCurrency.sprite = AssetController.Instance.GetCurrency(currency);
			Refresh();
		}
	}

	private void SetRightCurrency(GameCurrencies currency)
	{
		if (RightCurrency != null)
		{
			currencyRight = currency;
			RightCurrency.sprite = AssetController.Instance.GetCurrency(currency);
			Refresh();
		}
	}

	public void Deactivate()
	{
		Instance = null;
		// The flags are cleared only while the bar is active, so the next Activate that requests
		// any part replays MoveIn.
		if (base.gameObject.activeSelf)
		{
			base.GetComponent<Animator>().Play("MoveOut");
			base.GetComponent<Animator>().ResetTrigger("Reopen");
			activeLeft = false;
			activeRight = false;
			activeExit = false;
		}
	}

	public void DeactivateInstant()
	{
		Instance = null;
		base.gameObject.SetActive(false);
	}

	private void ActivateLeft(bool active)
	{
		if (LeftPart)
		{
			LeftPart.SetActive(active);
		}
	}

	private void ActivateRight(bool active)
	{
		if (RightPart)
		{
			RightPart.SetActive(active);
		}
	}

	private void ResetPositions()
	{
		int activeParts = 0;
		if (LeftPart != null && LeftPart.activeSelf)
		{
			activeParts++;
		}
		if (RightPart != null && RightPart.activeSelf)
		{
			activeParts++;
		}
		// With one or two visible parts, both parts are placed 160 units left and right of the
		// anchor, hidden or not. With none, positions are left as they are.
		switch (activeParts)
		{
		case 1:
		case 2:
			if (LeftPart != null)
			{
				((RectTransform)LeftPart.transform).anchoredPosition = new Vector2(-160f, 0f);
			}
			if (RightPart != null)
			{
				((RectTransform)RightPart.transform).anchoredPosition = new Vector2(160f, 0f);
			}
			break;
		case 0:
			break;
		}
	}

	private void ResetValues()
	{
		valueLeft = GameResources.Get(currencyLeft);
		// Only Crystal has an extra amount; every other left currency resets it to 0.
		valueExtraLeft = ((currencyLeft == GameCurrencies.Crystal) ? GameResources.CrystalsUncommitted : 0.0);
		valueRight = GameResources.Get(currencyRight);
		lerpedValueLeft = valueLeft;
		lerpedValueExtraLeft = valueExtraLeft;
		lerpedValueRight = valueRight;
		SetLeftText();
		SetRightText();
	}

	private void CheckPremiumButtons()
	{
		// The buy buttons show only beside the premium currency, and not while the premium shop is
		// the current screen.
		PremiumCurrencyButtonLeft.SetActive(currencyLeft == GameCurrencies.Premium && MenuController.Instance.CurrentScreen != Screens.PremiumCurrencyShop);
		PremiumCurrencyButtonRight.SetActive(currencyRight == GameCurrencies.Premium && MenuController.Instance.CurrentScreen != Screens.PremiumCurrencyShop);
	}

	public void OpenPremiumCurrencyShop()
	{
		// Closes the current screen before opening the shop, and does nothing when the shop is
		// already current.
		if (MenuController.Instance.CurrentScreen != Screens.PremiumCurrencyShop)
		{
			MenuController.Instance.CloseScreen(MenuController.Instance.CurrentScreen);
			MenuController.Instance.OpenScreen(Screens.PremiumCurrencyShop);
		}
	}
}
