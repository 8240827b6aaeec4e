/*
 * Collapsible menu whose buttons are found by name under this object and wired in Awake. OpenClose
 * toggles the open flag and the animator trigger together. Open and Close act only on a real
 * change, so the flag and the animation stay in step. Shop and Settings close the menu and open
 * their screen, while Help shows the entry mapped to the current screen. The fight button appears
 * on fight start and hides on abort.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMenu : MonoBehaviour
{
	private enum Menus
	{
		Shop,
		Help,
		Settings
	}

	public static UIMenu Instance;

	public GameObject FightButton;

	private bool opened;

	private Animator trigger;

	/// <summary>
	/// Screens without an entry here have no help; clicking Help on them only logs a warning.
	/// </summary>
	private static readonly Dictionary<Screens, string> screenToHelp = new Dictionary<Screens, string>
	{
		{
			Screens.TrapShop,
			"TrapToItem"
		},
		{
			Screens.Dungeon,
			"TrapToItem"
		},
		{
			Screens.Items,
			"ItemFusion"
		}
	};

	private void Awake()
	{
		Instance = this;
		this.GetComponentInDescendantsByName<Button>("btn_MenuClosed").onClick.AddListener(OpenClose);
		this.GetComponentInDescendantsByName<Button>("btn_MenuOpened").onClick.AddListener(OpenClose);
		this.GetComponentInDescendantsByName<Button>("btn_Shop").onClick.AddListener(delegate
		{
			Click(Menus.Shop);
		});
		this.GetComponentInDescendantsByName<Button>("btn_Help").onClick.AddListener(delegate
		{
			Click(Menus.Help);
		});
		this.GetComponentInDescendantsByName<Button>("btn_Settings").onClick.AddListener(delegate
		{
			Click(Menus.Settings);
		});
		trigger = this.GetComponentInDescendantsByName<Animator>("panel_Main");
		FightController.Instance.OnStartBegan += OnFightStarted;
		FightController.Instance.OnAbort += OnFightAborted;
		UIOverlayRepeat.OnChangingVisibility += ResetOverlayChangingVisibility;
	}

	private void OnDestroy()
	{
		UIOverlayRepeat.OnChangingVisibility -= ResetOverlayChangingVisibility;
	}

	public void OpenClose()
	{
		opened = !opened;
		trigger.SetTrigger(opened ? "Open" : "Close");
	}

	public void Open()
	{
		if (!opened)
		{
			opened = true;
			trigger.SetTrigger("Open");
		}
	}

	public void Close()
	{
		if (opened)
		{
			opened = false;
			trigger.SetTrigger("Close");
		}
	}

	private void Click(Menus button)
	{
		switch (button)
		{
		case Menus.Shop:
			// OpenClose toggles, so this relies on the menu being open whenever its buttons can be
			// clicked.
			OpenClose();
			MenuController.Instance.OpenScreen(Screens.PremiumCurrencyShop);
			break;
		case Menus.Help:
		{
			string helpId = string.Empty;
			Screens currentScreen = MenuController.Instance.CurrentScreen;
			if (screenToHelp.TryGetValue(currentScreen, out helpId))
			{
				MenuController.Instance.ShowHelp(helpId);
			}
			else
			{
				Debug.LogWarning("Unable to find help item for current screen " + currentScreen + "! Add entry for " + currentScreen + " to UIMenu.screenToHelp...");
			}
			break;
		}
		case Menus.Settings:
			OpenClose();
			MenuController.Instance.OpenScreen(Screens.Settings);
			break;
		default:
			break;
		}
	}

	public void AbortFight()
	{
		Actions.FightAbort();
		FightButton.SetActive(false);
	}

	public void OnFightAborted()
	{
		FightButton.SetActive(false);
	}

	private void OnFightStarted()
	{
		FightButton.SetActive(true);
	}

	private void ResetOverlayChangingVisibility(bool visibility)
	{
		// Inverse of the overlay: the menu hides while the repeat overlay is visible and returns
		// when it hides.
		base.gameObject.SetActive(!visibility);
	}

	public void SetVisibility(bool visible)
	{
		base.gameObject.SetActive(visible);
	}
}
