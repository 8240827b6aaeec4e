/// <summary>
/// City is 0: screen 0 is where fight clicks count (FightClicker.PerformClick).
/// </summary>
public enum Screens
{
	City = 0,
	Welcome,
	Pause,
	Settings,
	Help,
	PremiumCurrencyShop,
	TrapShop,
	Dungeon,
	Items,
	Fight,
	ClickerGold,
	ClickerStone,
	ClickerWood,
	ClickerGems,
	Wall,
	ArchersAcademy,
	MagesAcademy,
	PremiumShop,
	CrystalShop,
	None
}
