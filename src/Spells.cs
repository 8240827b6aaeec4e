/// <summary>
/// Only Meteor to DarkRitual have a Spell (SpellController); MeteorAttack shares Resource's value,
/// so the spell bar skips it along with Resource.
/// </summary>
public enum Spells
{
	Meteor,
	Rocket,
	Flash,
	DarkRitual,
	Resource,
	MeteorAttack = Resource
}
