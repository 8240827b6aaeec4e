/*
 * Exception carrying only a message, thrown when the formula evaluator module cannot be found.
 */
using System;

namespace CraftClicker.Bonus
{
	internal class ModifierException : Exception
	{
		public ModifierException (string message) : base (message)
		{
		}
	}
}
