/*
 * Navigation strip that slides open on the first OpenScreen and resets every button's state,
 * marking the button for the requested screen Active.
 */
using UnityEngine;

public class UIQuickNavigationBar : MonoBehaviour
{
	public static UIQuickNavigationBar Instance;

	public UIQuickNavigationButton[] buttons;

	public Animator Animator;

	private bool isOpen;

	public static bool ActiveOnStart = true;

	private void Start()
	{
		Instance = this;
	}

	public void OpenScreen(Screens screen)
	{
		if (!isOpen)
		{
			Animator.SetTrigger("Open");
			isOpen = true;
		}
		// Each button is reset before the match, so only buttons for the requested screen end up
		// Active.
		foreach (UIQuickNavigationButton button in buttons)
		{
			button.Reset();
			if (button.Screen == screen)
			{
				button.SetState(UIQuickNavigationButton.States.Active);
			}
		}
	}

	public void Close()
	{
		if (isOpen)
		{
			Animator.SetTrigger("Close");
			isOpen = false;
		}
	}
}
