using System;

namespace CraftClicker.Bonus
{
	/// <summary>
	/// Pairs an identifier with an untyped value.
	/// </summary>
	public class ModifierType
	{
		public ModifierType (string identifier, object o)
		{
			Identifier = identifier;
			Value = o;
		}

		public string Identifier { get; private set; }

		private Type Type { get { return Value.GetType (); } }

		public object Value { get; private set; }
	}
}
