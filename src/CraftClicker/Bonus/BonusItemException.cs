/*
 * Two exception types that carry only a message, thrown for pool and bonus item failures.
 */
using System;

namespace CraftClicker.Bonus
{
	internal class PoolException : Exception
	{
		public PoolException (string message) : base (message)
		{
		}
	}
	
	internal class BonusItemException : Exception
	{
		public BonusItemException (string message) : base (message)
		{
		}
	}
}
