using System;

namespace CraftClicker.Bonus
{
	/// <summary>
	/// Thrown when no modifier fits a pool.
	/// </summary>
	internal class RankException : Exception
	{
		public RankException (string message) : base (message)
		{
		}
	}
}
