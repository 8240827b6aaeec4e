using UnityEngine;

/// <summary>
/// Request to rate the game, the scene's None screen: asked before an ad on the way back to the
/// city, it is shown the first time and never again once shown, also after a restart.
/// </summary>
public class UIScreenRating : UIScreen
{
	public static UIScreenRating Instance;

	private float lastShown;

	public float TimeSinceLastShown { get { return Time.time - lastShown; } }

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	public bool ShowRating()
	{
		if (PlayerPrefs.GetString("RatingShown", "False") == "True")
			return false;

		PlayerPrefs.SetString("RatingShown", "True");
		lastShown = Time.time;
		IsActive = true;
		TriggerOpen();
		return true;
	}

	protected override void InitializeCustom()
	{
	}
}
