using CraftClicker.Bonus;

/// <summary>
/// This is the only class outside of CraftClicker.Bonus-Namespace that should call functions of BonusCalculator.
/// Provides methods for gathering information and functions based on the active items of the player
/// or any given items, which is useful as reference for monsters.
/// </summary>
public static class ValueMediators
{
    static ValueMediator player;
    /// <summary>
    /// Gets the singleton instance for the ValueMediator for the player.
    /// </summary>
    public static ValueMediator Player {
        get {
            // Built lazily on first access from the items active at that moment; later access
            // reuses the same calculator.
            if(player == null)
            {
                player = new ValueMediator(new BonusCalculator(SBonusItemDataContainer.Instance.ActiveItems));
            }

            return player;
        }
    }
    static ValueMediator enemy;

    /// <summary>
    /// Gets the singleton instance for the ValueMediator for the enemies.
    /// Enemies do not use any items, because everything is forced in set values instead.
    /// </summary>
    public static ValueMediator Enemy {
        get {
            if (enemy == null)
            {
                // An empty item list gives the calculator nothing to add, so enemy values come
                // only from their data.
                enemy = new ValueMediator(new BonusCalculator(new System.Collections.Generic.List<BonusItemData>()));
            }
            return enemy;
        }
    }
}
