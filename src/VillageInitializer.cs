/*
 * Lazily created singleton that instantiates the village's buildings and extra objects under the
 * City's panel_Buildings, in list order. Building entries are registered with SBuildingsContainer.
 * Other entries get their PrefabHolder initialized and are activated when they carry a UIPopup.
 * IsInitialized keeps a successful run from being repeated.
 */
using System.Collections.Generic;
using UnityEngine;

// This class provides additional setup that is needed after all scenes are loaded and initialized.
public class VillageInitializer : IInitializable
{
    // Singleton.
    private static VillageInitializer unique;
    /// <summary>
    /// Private so instances come only through Instance.
    /// </summary>
    private VillageInitializer() { }

    #region Public methods
    public static VillageInitializer Instance
    {
        get
        {
            // Created on first access and reused afterwards.
            if (unique == null)
                unique = new VillageInitializer();

            return unique;
        }
    }

    public bool IsInitialized { get; set; }

    public void Initialize()
    {
        // Repeated calls after a successful run do nothing.
        if (!this.IsInitialized)
        {
            var city = UnityEngine.GameObject.Find("City");

            // Both lookups log and return without setting IsInitialized, so a later call tries
            // again.
            if (city == null)
            {
                Debug.Log("Unable to find City!");
                return;
            }

            var buildingsPanel = GameUtility.GetChild(city.transform, "panel_Buildings");
            if (buildingsPanel == null)
            {
                Debug.Log("Unable to find panel_Buildings in " + city);
                return;
            }

            /* Manually add buildings with special configurations to the container */
            for (int i = 0; i < VillageInitializer.villageEntries.Count; i++)
            {
                // Entries run in list order, so the wall particles are created before the Wall
                // building and the Crystal building comes last.
                if (VillageInitializer.villageEntries[i].IsBuilding)
                {
                    // Only building entries are added to SBuildingsContainer; the other entries
                    // are not registered anywhere here.
                    var building = VillageInitializer.villageEntries[i].InstantiateBuilding(buildingsPanel);

                    SBuildingsContainer.Instance.AddBuilding(building);
                }
                else
                {
                    var go = VillageInitializer.villageEntries[i].InstantiateEntry(buildingsPanel);

                    // PrefabHolder is optional; only objects that carry one get Initialize called.
                    var prefabHolder = go.GetComponent<PrefabHolder>();

                    if (prefabHolder != null)
                    {
                        prefabHolder.Initialize();
                    }

                    // Only entries carrying a UIPopup are switched active here; other non-building
                    // entries keep the active state they were created with.
                    var popup = (UIPopup)go.GetComponent(typeof(UIPopup));
                    if (popup != null)
                    {
                        go.SetActive(true);
                    }
                }
            }

            this.IsInitialized = true;
        }
    }

    #endregion

    #region Private fields

    static float yOffset = -107f;

    #endregion

    #region Structs to copy game objects into the game

    // Entries of building to add to the game.
    private static readonly List<SetupEntry> villageEntries = new List<SetupEntry>()
    {
        new SetupEntry(@"Prefabs/Buildings/WallParticles", new Vector2(0f, 170f)),
        new SetupEntry(BuildingTypes.Wall, new Vector2(0f, 170f)),

        new SetupEntry(BuildingTypes.Dungeon, new Vector2(-242f, 82f)),
        new SetupEntry(BuildingTypes.TrophyHall, new Vector2(228f, 69f)),
        new SetupEntry(BuildingTypes.TrapShop, new Vector2(21f, 0f)),
        new SetupEntry(BuildingTypes.ArchersAcademy, new Vector2(-160f, -166f)),
        new SetupEntry(BuildingTypes.MagesAcademy, new Vector2(218f, -170f)),
        new SetupEntry(BuildingTypes.PremiumShop, new Vector2(-177f, -376f)),
        new SetupEntry(BuildingTypes.CrystalShop, new Vector2(179f, -410f)),

        new SetupEntry(BuildingTypes.StonePit, new Vector2(-177f, -659f)),
        new SetupEntry(BuildingTypes.Lumberjack, new Vector2(147f, -641f)),
        new SetupEntry(BuildingTypes.GoldMine, new Vector2(-146f, -888f)),
        new SetupEntry(BuildingTypes.GemMine, new Vector2(137f, -888f)),

        new SetupEntry(@"Prefabs/UI/PopUps/popup_Reset", new Vector2(0f, -64f)),

        new SetupEntry(BuildingTypes.Crystal, new Vector2(-10f, -413f))
    };

    #endregion
}
