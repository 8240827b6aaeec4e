/*
 * List content inside a screen that forwards button actions to its parent UIScreen by message and
 * plays open and close animations. Animation events report when these animations start and end. A
 * static owner field lets only the first instance to start moving set IsInOpenCloseAnimation, and
 * only that instance clear it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenContent : MonoBehaviour
{
	private static UIScreenContent moving;

	public ScrollRect ListScrollRectangle;

	public RectTransform ListItemsContainer;

	public UIListUpgradeCount UpgradeCount;

	private UIScreen parent;

	public UIScreen Parent
	{
		get
		{
			return parent;
		}
		set
		{
			parent = value;
			if (UpgradeCount != null)
			{
				UpgradeCount.Parent = parent;
			}
		}
	}

	public static bool IsInOpenCloseAnimation
	{
		get;
		protected set;
	}

	public void RenameButtons(Screens identifier)
	{
		foreach (Button button in this.GetComponentsRecursively<Button>(true))
		{
			// Generic list button names get the screen appended; for example btn_List becomes
			// btn_ListItems for Screens.Items.
			if (button.name == "btn_List")
			{
				button.name += identifier.ToString();
			}
			else if (button.name == "btn_ListClose")
			{
				button.name += identifier.ToString();
			}
		}
	}

	public void SendMessageToParent(string methodName)
	{
		// GetMethod with no binding flags finds only public methods, so non-public handlers on the
		// parent are skipped.
		if (Parent != null && Parent.GetType().GetMethod(methodName) != null)
		{
			Parent.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OpenOrClose()
	{
		if (Parent != null)
		{
			AudioController.Instance.PlayAudioClip("clickerUpgradeOpenClose");
			Parent.SendMessage("ListOpenOrClose");
		}
	}

	public void TriggerListClose()
	{
		if (Parent != null)
		{
			Parent.SendMessage("TriggerListToClose");
		}
	}

	public void CheckScrollable()
	{
		// Scrolling is enabled only when the items are taller than this content's own rect.
		ListScrollRectangle.enabled = (ListItemsContainer.rect.height > ((RectTransform)base.transform).rect.height);
	}

	public virtual void TriggerOpen()
	{
		Animator animator = base.GetComponent<Animator>();
		if (animator != null)
		{
			animator.Play("Open");
			animator.SetTrigger("Reopen");
		}
	}

	public virtual void TriggerClose()
	{
		Animator animator = base.GetComponent<Animator>();
		if (animator != null)
		{
			animator.Play("Close");
			animator.ResetTrigger("Reopen");
		}
	}

	public void SetListButtonActive(bool active)
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			// Only direct children are searched, and only the first match is toggled.
			if (child.name.Contains("OpenList"))
			{
				child.gameObject.SetActive(active);
				break;
			}
		}
	}

	public void AnimationEvent(string identifier)
	{
		switch (identifier)
		{
		case "OpenStart":
		case "CloseStart":
			// OpenStart becomes OnStart("Open"), CloseEnd becomes OnEnd("Close"), and so on.
			OnStart(identifier.Replace("Start", string.Empty));
			break;
		case "OpenEnd":
		case "CloseEnd":
			OnEnd(identifier.Replace("End", string.Empty));
			break;
		default:
			break;
		}
	}

	protected virtual void OnStart(string id)
	{
		if (moving == null)
		{
			IsInOpenCloseAnimation = true;
			moving = this;
		}
	}

	protected virtual void OnEnd(string id)
	{
		// An end event from another instance cannot clear the flag held by the instance that
		// started it.
		if (moving == this)
		{
			IsInOpenCloseAnimation = false;
			moving = null;
		}
	}

	public void Close()
	{
		UIScreenPremiumCurrencyShop.Instance.Close();
	}
}
