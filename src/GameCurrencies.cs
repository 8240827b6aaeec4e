/// <summary>
/// Gold to Gems are the produced currencies, in the order of the icon tables
/// (AssetController.GetIcon); Any and None are not currencies.
/// </summary>
public enum GameCurrencies
{
	Default = 0,
	Gold,
	Stone,
	Wood,
	Gems,
	Crystal,
	Premium,
	Any,
	None
}
