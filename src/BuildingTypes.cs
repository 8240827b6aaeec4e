/// <summary>
/// Every member but Default is a building placed in the village (VillageInitializer).
/// </summary>
public enum BuildingTypes
{
	Default = 0,
	Wall,
	Dungeon,
	TrophyHall,
	TrapShop,
	ArchersAcademy,
	MagesAcademy,
	PremiumShop,
	CrystalShop,
	StonePit,
	Lumberjack,
	GoldMine,
	GemMine,
	Crystal
}
