/*
 * Question popup with OK and Cancel. Setup sets the localized message and stores the two
 * callbacks. Ok and Cancel each close the popup and then run their stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupQuestion : UIPopup
{
	private UnityEngine.Events.UnityAction onOK;
	private UnityEngine.Events.UnityAction onCancel;
    public Text Message;

	public delegate void ButtonEvent();

    public void Setup(string message, UnityEngine.Events.UnityAction onOk, UnityEngine.Events.UnityAction onAbort)
    {
        if (Message != null)
        {
            // message is a localization identifier, not display text, and Message must carry a
            // Language component.
            Message.GetComponent<Language>().SetIdentifier(message);
        }

        onOK = onOk;
        onCancel = onAbort;
    }

	/// <summary>
	/// The callback runs after Close has cleared it, so it may set up and open another popup.
	/// </summary>
	public void Ok()
	{
		UnityEngine.Events.UnityAction ok = onOK;
		Close();

		if (ok != null)
            ok();
	}

	public void Cancel()
	{
		// Copied before Close clears the field, the same way Ok does.
		UnityEngine.Events.UnityAction cancel = onCancel;
		Close();

		if (cancel != null)
			cancel();
	}

	public override void Close()
	{
		// Cleared before base.Close so a closed popup can't fire stale callbacks the next time it
		// is used.
		onOK = null;
		onCancel = null;

		base.Close();
	}

    protected override void InitializeCustom()
    {
        
    }
}
