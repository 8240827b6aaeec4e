using UnityEngine;

/// <summary>
/// Request to rate the game, asked before an ad on the way back to the city. When to ask is not
/// known, so it never asks: ShowRating returns false and the time since it was last shown counts
/// from the start of the game.
/// </summary>
public class UIScreenRating : MonoBehaviour
{
	public static UIScreenRating Instance;

	public float TimeSinceLastShown { get { return Time.time; } }

	private void Awake()
	{
		Instance = this;
	}

	public bool ShowRating()
	{
		return false;
	}
}
