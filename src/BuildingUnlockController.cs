/*
 * Shows or hides four buildings based on saved progress counters and on game events. Start
 * publishes the instance. Initialize must run after SBuildingsContainer and FightController exist:
 * it reads the trap shop unlock level from the formula evaluator module, caches the building
 * objects, loads the counters from PlayerPrefs and sets each building's active state. Each event
 * method bumps its counter, saves all three counters and shows the matching building. They need
 * Initialize first, because the cached fields stay null until then.
 */
using UnityEngine;
/// <summary>
/// This class controls the unlock state of the buildings.
/// </summary>
public class BuildingUnlockController : MonoBehaviour
{
    public static BuildingUnlockController Instance { get; private set; }
    private void Start()
    {
        Instance = this;
    }

    #region Building references
    /// <summary>
    /// The field names differ from the building types: buildingBonusShop holds CrystalShop and
    /// buildingItemStorage holds TrophyHall.
    /// </summary>
    private GameObject buildingBonusShop;
    private GameObject buildingTrapShop;
    private GameObject buildingDungeon;
    private GameObject buildingItemStorage;
    #endregion
    #region Progress counters
    [HideInInspector]
    public int ResetCount;
    private int MonstersCaught;
    private int ItemsCollected;
    #endregion
    #region Progress config
    private int TrapShopUnlockLevel;
    #endregion
    /// <summary>
    /// Activates a building directly without changing any counter, so the next Initialize sets its
    /// state again from the counters alone.
    /// </summary>
    public void Unlock(BuildingTypes type)
    {
        SBuildingsContainer.Instance.GetBuilding(type).gameObject.SetActive(true);
    }

    public void Initialize()
    {
        var evaluator = Alvario.Modules.Core.ModuleManager.GetModule<Alvario.Modules.FormulaEvaluator.IFormulaEvaluatorModule>();
        TrapShopUnlockLevel = (int)evaluator.Evaluate("trapShopUnlockLevel");
        buildingBonusShop = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.CrystalShop).gameObject;
        buildingTrapShop = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.TrapShop).gameObject;
        buildingDungeon = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.Dungeon).gameObject;
        buildingItemStorage = SBuildingsContainer.Instance.GetBuilding(BuildingTypes.TrophyHall).gameObject;

        Load();
        // Example: a saved ResetCount of 0 and MonstersCaught of 2 leave the bonus shop hidden and
        // show the dungeon.
        buildingBonusShop.SetActive(ResetCount > 0);
        buildingTrapShop.SetActive(FightController.Instance.HighestLevelAchieved >= TrapShopUnlockLevel);
        buildingDungeon.SetActive(MonstersCaught > 0);
        buildingItemStorage.SetActive(ItemsCollected > 0);
    }

    public void ResetPerformed()
    {
        ResetCount++;
        Save();
        buildingBonusShop.SetActive(true);
    }
    public void MonsterCaught()
    {
        MonstersCaught++;
        Save();
        buildingDungeon.SetActive(true);
    }
    public void ItemCollected()
    {
        ItemsCollected++;
        Save();
        buildingItemStorage.SetActive(true);
    }
    /// <summary>
    /// Nothing is saved here; Initialize rebuilds the trap shop state from
    /// FightController.HighestLevelAchieved.
    /// </summary>
    public void HighestLevelIncreased(int level)
    {
        if (level >= TrapShopUnlockLevel)
            buildingTrapShop.SetActive(true);
    }


    #region Save - Load
    private void Load()
    {
        ResetCount = PlayerPrefs.GetInt("ResetCount", 0);
        MonstersCaught = PlayerPrefs.GetInt("MonstersCaught", 0);
        ItemsCollected = PlayerPrefs.GetInt("ItemsCollected", 0);
    }
    private void Save()
    {
        PlayerPrefs.SetInt("ResetCount", ResetCount);
        PlayerPrefs.SetInt("MonstersCaught", MonstersCaught);
        PlayerPrefs.SetInt("ItemsCollected", ItemsCollected);
    }
    #endregion
}
