/*
 * Toggle that locks a modifier choice on UIScreenItems, swapping sprites by lock state and playing
 * a lock or unlock animation. Enabling resets it to unlocked without animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILockModifiersButton : MonoBehaviour
{
	public UIScreenItems ScreenItems;

	public Button Button;

	public Image Image;

	public Sprite LockedActive;

	public Sprite LockedInactive;

	public Sprite UnlockedActive;

	public Sprite UnlockedInactive;

	public Animator Animator;

	public GameObject AnimationCircle;

	public bool IsLeft;

	private bool isLocked;

	public void OnEnable()
	{
		SetLockState(false, false);
	}

	public void OnClick()
	{
		// The click plays the animation itself below, so ropeAnimation stays false here to avoid a
		// second trigger.
		SetLockState(!isLocked, false);
		AnimationCircle.SetActive(!isLocked);
		Animator.SetTrigger(isLocked ? "Lock" : "Unlock");
		if (isLocked)
		{
			ScreenItems.SetModifierChoosing(IsLeft);
		}
		else
		{
			ScreenItems.ResetModifierChoosing();
		}
	}

	public void SetLockState(bool lockState, bool ropeAnimation)
	{
		bool wasLocked = isLocked;
		isLocked = lockState;
		// Animates only when the lock state actually changes.
		if (ropeAnimation && wasLocked != isLocked)
		{
			AnimationCircle.SetActive(!isLocked);
			Animator.SetTrigger(isLocked ? "Lock" : "Unlock");
		}
		Image.sprite = ((!isLocked) ? UnlockedInactive : LockedInactive);
		SpriteState spriteState = Button.spriteState;
		// Only the pressed sprite uses the Active variant; the highlighted and disabled states
		// show the Inactive one.
		spriteState.pressedSprite = ((!isLocked) ? UnlockedActive : LockedActive);
		spriteState.highlightedSprite = ((!isLocked) ? UnlockedInactive : LockedInactive);
		spriteState.disabledSprite = ((!isLocked) ? UnlockedInactive : LockedInactive);
		Button.spriteState = spriteState;
	}
}
