/*
 * Lazily created singleton that holds one Building per BuildingTypes and answers lookups by type,
 * screen or currency. On creation it subscribes RefreshBuildingsState to
 * GameResources.OnValueChanged, so resource changes refresh the buildings that depend on them.
 * Initialize fills the dictionary from the scene and can be called again until the expected count
 * is reached. SoftReset and ClearBuildings act on whatever is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SBuildingsContainer : IInitializable
{
    private bool refreshed;
    private static SBuildingsContainer unique;
    private Dictionary<BuildingTypes, Building> buildings = new Dictionary<BuildingTypes, Building>();

    private SBuildingsContainer()
    {
        GameResources.OnValueChanged += RefreshBuildingsState;
    }

    public static SBuildingsContainer Instance
    {
        get
        {
            if (unique == null)
            {
                unique = new SBuildingsContainer();
            }

            return unique;
        }
    }

    public bool IsInitialized { get; set; }

    private void Tick(float deltaTime)
    {
        if (!refreshed)
        {
            RefreshBuildingsState();
            refreshed = true;
        }
    }

    public Building GetBuilding(BuildingTypes buildingType)
    {
        // A type that was never added throws KeyNotFoundException from the dictionary indexer.
        return buildings[buildingType];
    }

    /// <summary>
    /// Returns the first building whose AttachedScreen matches, and throws when none does.
    /// </summary>
    public Building GetBuildingAssociatedToScreen(Screens screen)
    {
        foreach (KeyValuePair<BuildingTypes, Building> entry in buildings)
        {
            if (entry.Value.AttachedScreen == screen)
            {
                return entry.Value;
            }
        }

        throw new Exception("Unable to resolve screen type to builing! " + screen);
    }

    public Building GetBuildingProducingCurrency(GameCurrencies currency)
    {
        foreach (KeyValuePair<BuildingTypes, Building> entry in buildings)
        {
            if (entry.Value.ProducedCurrency == currency)
            {
                return entry.Value;
            }
        }

        throw new Exception("Unable to resolve currency type to builing! " + currency);
    }

    public void SoftReset()
    {
        List<BuildingTypes> types = new List<BuildingTypes>
        {
            BuildingTypes.GemMine,
            BuildingTypes.GoldMine,
            BuildingTypes.Lumberjack,
            BuildingTypes.StonePit,
            BuildingTypes.ArchersAcademy,
            BuildingTypes.MagesAcademy,
            BuildingTypes.Wall
        };

        foreach (BuildingTypes type in types)
        {
            // If any of these seven types is missing, GetBuilding throws here before any unlock
            // state is reset.
            GetBuilding(type).BuildingData.SoftReset();
        }

        foreach (KeyValuePair<BuildingTypes, Building> entry in buildings)
        {
            entry.Value.Unlock.Reset();
        }
    }

    /// <summary>
    /// Default currency refreshes every building; any other currency refreshes only the buildings
    /// that require it, so the changed amount value is not used here.
    /// </summary>
    public void RefreshBuildingsState(double value = 0, GameCurrencies currency = GameCurrencies.Default)
    {
        foreach (KeyValuePair<BuildingTypes, Building> entry in buildings)
        {
            // For example, a change of one currency refreshes only buildings whose
            // RequiredCurrency equals it.
            if (entry.Value.RequiredCurrency == currency || currency == GameCurrencies.Default)
            {
                entry.Value.Refresh();
            }
        }
    }

    public void Initialize()
    {
        if (!IsInitialized)
        {
            try
            {
                if (buildings.Count == 0)
                {
                    foreach (Building building in UnityEngine.Object.FindObjectsOfType<Building>())
                    {
                        AddBuilding(building);
                    }
                }

                // The building count must equal the number of BuildingTypes values minus 1 once
                // VillageInitializer is initialized, or minus 3 before. With 10 values that means
                // 9 or 7 buildings; any other count leaves this false so a later call retries.
                IsInitialized = buildings.Count == Enum.GetValues(typeof(BuildingTypes)).Length - (VillageInitializer.Instance.IsInitialized ? 1 : 3);

                BuildingUnlockController.Instance.Initialize();
            }
            catch (Exception)
            {
                // Any exception, including one from the unlock controller, leaves the container
                // uninitialized so Initialize can run again.
                IsInitialized = false;
            }
        }
    }

    public void AddBuilding(Building b)
    {
        // Duplicates are ignored, so the first building registered for a type is kept.
        if (!buildings.ContainsKey(b.BuildingType))
        {
            buildings.Add(b.BuildingType, b);
        }
    }

    public void InitialUpgradeStarRefresh(float deltaTime)
    {
        if (buildings.Count == 0)
        {
            return;
        }

        try
        {
            buildings.Values.ToList().ForEach(b =>
            {
                b.RefreshUpgradeStar();
            });

            // It unsubscribes only after every building refreshes without throwing. An empty
            // dictionary or an exception keeps it on the game tick to retry.
            GameController.Instance.OnGameTick -= InitialUpgradeStarRefresh;
        }
        catch (Exception)
        {
        }
    }

    public void ClearBuildings()
    {
        buildings.Clear();
    }
}
