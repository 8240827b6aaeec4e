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
            Message.GetComponent<Language>().SetIdentifier(message);
        }

        onOK = onOk;
        onCancel = onAbort;
    }

	/// <summary>
	/// The callback runs before Close clears it, so it may open another popup.
	/// </summary>
	public void Ok()
	{
		if (onOK != null)
            onOK();

		Close();
	}

	public void Cancel()
	{
		if (onCancel != null)
			onCancel();

		Close();
	}

	/// <summary>
	/// Callbacks are cleared so a stale action cannot fire on the next opening.
	/// </summary>
	public override void Close()
	{
		onOK = null;
		onCancel = null;

		base.Close();
	}

    protected override void InitializeCustom()
    {
        
    }
}
