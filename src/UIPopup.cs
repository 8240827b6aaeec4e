/*
 * Abstract base for popups. Each popup registers with PopupController under its Type on Awake and
 * then hides. Open and Close set MenuController's active popup and the static IsOpen flag, show or
 * hide the object, and raise the static OnOpen or OnClose event. Close also calls
 * MenuController.OnPopupClose with false.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public abstract class UIPopup : MonoBehaviour, IInitializable
{
    public delegate void PopupEvent(UIPopup trigger);

	public static PopupEvent OnOpen;
	public static PopupEvent OnClose;

    public Popups Type;

    public bool IsInitialized { get; set; }

	/// <summary>
	/// Static, so it reflects whichever popup opened or closed last, not this instance.
	/// </summary>
	public static bool IsOpen { get; private set; }

    protected abstract void InitializeCustom();

    protected bool IsInAnimation
    {
        get
        {
            if (gameObject.activeSelf)
            {
                Animator animator = GetComponent<Animator>();
                if (animator != null)
                    return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
                else
                    return false;
            }
            else
                return false;
        }
    }

	protected void Awake()
	{
		// Type must be set before Awake because it is the registry key.
		PopupController.Instance.Add(Type, this);
		gameObject.SetActive(false);
	}

	public void Initialize()
	{
		if (!IsInitialized)
			try
			{
                InitializeCustom();
				IsInitialized = true;
			}
			catch (Exception)
			{
				// The failure is swallowed without logging, and a later Initialize call tries
				// again.
				IsInitialized = false;
			}
	}

    public virtual void Open()
    {
		MenuController.Instance.ActivePopup = this;
		IsOpen = true;
        gameObject.SetActive(true);

        if (OnOpen != null)
            OnOpen(this);
    }

    public virtual void Close()
    {
		MenuController.Instance.ActivePopup = null;
		IsOpen = false;
        gameObject.SetActive(false);

        if (OnClose != null)
            OnClose(this);

        if (MenuController.Instance.OnPopupClose != null)
            MenuController.Instance.OnPopupClose(false);
    }
}
