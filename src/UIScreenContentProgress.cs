/*
 * Drives a progress fill bar with a formatted "current/max" label and a formatted reward text, and
 * plays a close animation that depends on the state of the parent list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreenContentProgress : UIScreenContent
{
	public UIFillbar Fillbar;
	public Text FillbarReward;
	public Animator Animator;
	private double currentMaximum = -1.0;
	private string maximumString = string.Empty;

	public void SetFillbarValue(float value, double current, double max)
	{
		if (Fillbar != null)
		{
			if (currentMaximum != max)
			{
				maximumString = '/' + GameUtility.GetFormattedGameResource(max);
			}
			Fillbar.SetValue(value);
			Fillbar.SetText(GameUtility.GetFormattedGameResource(current) + maximumString);
		}
	}

	public void SetRewardText(double reward)
	{
		if (FillbarReward != null)
		{
			FillbarReward.text = GameUtility.GetFormattedGameResource(reward);
		}
	}

	public override void TriggerOpen()
	{
		base.TriggerOpen();
	}

	public override void TriggerClose()
	{
		if (Parent != null)
		{
			// Parent is cast to UIScreenList without a check. An active list gets the Close
			// trigger plus MoveOut, and otherwise Close plays directly.
			if (((UIScreenList)Parent).IsListActive)
			{
				Animator.SetTrigger("Close");
				Animator.Play("MoveOut");
			}
			else
			{
				Animator.Play("Close");
			}
		}
		Animator.ResetTrigger("Reopen");
	}

	protected override void OnEnd(string id)
	{
		base.OnEnd(id);
	}

	protected override void OnStart(string id)
	{
		base.OnStart(id);
	}
}
