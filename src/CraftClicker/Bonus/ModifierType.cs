/*
 * Pairs a string identifier with a boxed value of any type; the private Type property reports that
 * value's runtime type.
 */
using System;

namespace CraftClicker.Bonus
{
	public class ModifierType
	{
		public ModifierType (string identifier, object value)
		{
			Identifier = identifier;
			Value = value;
		}

		public string Identifier { get; private set; }

		private Type Type { get { return Value.GetType (); } }

		public object Value { get; private set; }
	}
}
