/*
 * Pause screen: its Resume button closes it, and closing always resumes the game through
 * GameController. TriggerOpen and TriggerClose go straight to Open and Close without the base
 * trigger methods.
 */
using UnityEngine.UI;

public class UIScreenPause : UIScreen 
{
	#region properties

	#endregion

	#region dependencies

	#endregion

	#region data

	#endregion

	#region private vars

	#endregion

	#region public vars

	#endregion

	#region Mono

	#endregion

	#region instance

	#endregion

	#region data

	#endregion

	#region public

	protected override void InitializeCustom()
	{
        this.GetComponentInDescendantsByName<Button>("btn_Resume").onClick.AddListener(Close);
    }



	#endregion
	
	#region controller
	
	#endregion
	
	#region screen actions

	public override void Close() 
	{
		base.Close();

        GameController.Instance.ResumeGame();
	}

	protected override void Open() 
	{
		base.Open();

       
	}

	public override void TriggerClose() 
	{
		Close();
	}

	public override void TriggerOpen() 
	{
		Open();
	}

	#endregion

	#region helper

	#endregion

}
