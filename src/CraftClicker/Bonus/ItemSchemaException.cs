/*
 * Exception carrying only a message, thrown when a schema or a rank cannot be resolved.
 */
using System;

namespace CraftClicker.Bonus
{
	internal class ItemSchemaException : Exception
	{
		public ItemSchemaException (string message) : base (message)
		{
		}
	}
}
