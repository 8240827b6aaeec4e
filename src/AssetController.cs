/*
 * Holds sprite arrays assigned in the inspector and maps game values to sprites, mostly by casting
 * an enum to an index into the matching array. Awake keeps the first instance in the static
 * Instance and removes later duplicate components, so callers reach the lookups through Instance.
 * The lookups treat bad input in different ways. Some check bounds and return null, one wraps with
 * modulo, and the rest index directly and throw when out of range.
 */
using UnityEngine;

public class AssetController : MonoBehaviour
{
    private bool initialized;

    public static AssetController Instance { get; private set; }
    public Sprite[] Currencies;
    public Sprite[] Buildings;
    public Sprite[] UpgradeIconsMageArcherWall;
    public Sprite[] UpgradeIconsClicker;
    public Sprite[] UpgradesPremiumShop;
    public Sprite[] UpgradesCrystalShop;
    public Sprite[] Screens;
    public Sprite[] Arrows;
    public Sprite[] MonstersFire;
    public Sprite[] MonstersIce;
    public Sprite[] MonstersLeaf;
    public Sprite[] MonstersNeutral;
    public Sprite[] MonstersBossFire;
    public Sprite[] MonstersBossIce;
    public Sprite[] MonstersBossLeaf;
    public Sprite[] MonstersBossNeutral;
    public Sprite[] Splinters;

    public int FireMonstersCount { get { return MonstersFire.Length; } }

    public int IceMonstersCount { get { return MonstersIce.Length; } }

    public int LeafMonstersCount { get { return MonstersLeaf.Length; } }

    public int NeutralMonstersCount { get { return MonstersNeutral.Length; } }

    /// <summary>
    /// Destroy(this) removes only this component, so the GameObject that carries a duplicate stays
    /// in the scene.
    /// </summary>
    private void Awake()
    {
        //Singleton mechanic
        if (Instance == null)
            Instance = this;
        else if (Instance != this)
            Destroy(this);
    }

    private void OnEnable()
    {
        Initialize();
    }

    private void Initialize()
    {
        if (!initialized)
        {
            initialized = true;
        }
    }

    public Sprite GetCurrency(GameCurrencies currency)
    {
        // The array must hold a sprite at each currency's enum value. Only a missing array gives
        // null.
        if (Currencies != null)
            return Currencies[(int)currency];

        return null;
    }

    public Sprite GetIcon(Data.UpgradeTypes upgradeType, GameCurrencies currency = GameCurrencies.Default)
    {
        string type = Data.GetUpgradeBaseType(upgradeType);

        // The base-type string from Data picks the array and offset. Any string other than the
        // three tested falls through to the mage/archer/wall array, indexed by the raw enum value.
        if (type == "clicker")
        {
            // These two icons sit at the upgrade's offset from ClickerPPC, and Wood shifts that
            // offset by 2, so ClickerPPC with Wood reads slot 2. Other clicker upgrades ignore the
            // upgrade type and pick by currency from slot 4 on: currency value 1 reads slot 4,
            // value 2 reads slot 5.
            if (upgradeType == Data.UpgradeTypes.ClickerPPC || upgradeType == Data.UpgradeTypes.ClickerPPS)
            {
                if(currency != GameCurrencies.Wood)
                    return UpgradeIconsClicker[(int)upgradeType - (int)Data.UpgradeTypes.ClickerPPC];
                else
                    return UpgradeIconsClicker[(int)upgradeType - (int)Data.UpgradeTypes.ClickerPPC + 2];
            }
            else
                return UpgradeIconsClicker[(int)currency - 1 + 4];
        }
        else if (type == "premium")
        {
            // Premium and crystal icons are indexed by their offset from the first upgrade of each
            // group, so each group's enum members must be contiguous and in array order.
            return UpgradesPremiumShop[(int)upgradeType - (int)Data.UpgradeTypes.PremiumOnceCooldownReset];
        }
        else if (type == "crystal")
            return UpgradesCrystalShop[(int)upgradeType - (int)Data.UpgradeTypes.CrystalShopIncreaseDamage];

        return UpgradeIconsMageArcherWall[(int)upgradeType];
    }

    public Sprite GetSplinter (int index)
    {
        // Out-of-range indexes give null instead of throwing.
        if (index >= 0 && index < Splinters.Length)
            return Splinters[index];

        return null;
    }

    public Sprite GetSplinterRandom()
    {
        // The integer Random.Range excludes its upper bound, so the index stays inside the array.
        // With no splinters it returns 0, which GetSplinter turns into null.
        return GetSplinter(UnityEngine.Random.Range(0, Splinters.Length));
    }

    public Sprite GetScreen()
	{
        throw new System.NotImplementedException("Couldn't find sprite for screen!");
	}

    public Sprite GetArrow(Entity.DamageChannel channel)
    {
        // The damage channel's enum value is the arrow slot, and channels outside the array give
        // null.
        int index = (int)channel;
        if (index >= 0 && index < Arrows.Length)
            return Arrows[index];

        return null;
    }

    public Sprite GetArrowFirework()
    {
        // The last slot holds the firework arrow, so the array needs at least one entry.
        return Arrows[Arrows.Length - 1];
    }

    /// <summary>
    /// Returns the sprite count, so regular indexes run from 0 to one less. Poison maps to the leaf
    /// array, Thunder to the neutral one, and other types give 0.
    /// </summary>
    public int GetMaximumMonsterIndex(MonsterTypes type)
    {
        switch (type)
        {
            case MonsterTypes.Fire: return MonstersFire.Length;
            case MonsterTypes.Ice: return MonstersIce.Length;
            case MonsterTypes.Poison: return MonstersLeaf.Length;
            case MonsterTypes.Thunder: return MonstersNeutral.Length;
            default: return 0;
        }
    }

    public Sprite GetMonsterSprite(MonsterTypes type, int index, bool boss = false)
    {
        Sprite[] sprites = null;

        if (boss)
        {
            switch (type)
            {
                case MonsterTypes.Fire: sprites = MonstersBossFire; break;
                case MonsterTypes.Ice: sprites = MonstersBossIce; break;
                case MonsterTypes.Poison: sprites = MonstersBossLeaf; break;
                case MonsterTypes.Thunder: sprites = MonstersBossNeutral; break;
                default: break;
            }
        }
        else
        {
            switch (type)
            {
                case MonsterTypes.Fire: sprites = MonstersFire; break;
                case MonsterTypes.Ice: sprites = MonstersIce; break;
                case MonsterTypes.Poison: sprites = MonstersLeaf; break;
                case MonsterTypes.Thunder: sprites = MonstersNeutral; break;
                default: break;
            }
        }

        // Modulo wraps large indexes: index 7 over 5 sprites gives sprite 2. C#'s % keeps the
        // sign, so callers pass indexes of 0 or above. Types with no array give null.
        if (sprites != null)
            return sprites[index % sprites.Length];

        return null;
    }

    public Sprite GetBuilding(BuildingTypes buildingType)
    {
        return Buildings[(int)buildingType];
    }
}
