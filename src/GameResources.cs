/*
 * Keeps the player's currency balances in static fields and loads them from PlayerPrefs on the
 * first read. It writes all of them back after each Set, Add or change to uncommitted crystals.
 * Balance setters pass the new value and its currency to OnValueChanged, and the collectable ones
 * clamp negatives to zero. Committed crystals feed a permanent total that grows with each increase
 * made after loading, and Add for crystals also moves the lifetime total. ResourcesEarned turns
 * elapsed time into a production reward, capped by an offline limit taken from an upgrade.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A class handling all resources in the game.
/// Provides connection to save/load system.
/// </summary>
public class GameResources
{
    public static GameResources.Modified OnValueChanged;

    /// <summary>
    /// The same four currencies for which UsePriceFactor returns true.
    /// </summary>
    public static readonly GameCurrencies[] Collectable = new GameCurrencies[] { GameCurrencies.Gold, GameCurrencies.Stone, GameCurrencies.Wood, GameCurrencies.Gems };
    private static bool loaded = false;
    private static double _wood = 0, _stone = 0, _gem = 0, _gold = 0, _crystal = 0, _crystalPermanent = 0, _crystalsUncomitted = 0, _crystalsLifetimeEarned = 0, _premium = 0;

    #region value getters
    public static double Wood
    {
        get
        {
            if (!loaded)
                Load();

            return _wood;
        }
        set
        {
            // These setters do not load first. A negative value is clamped to 0 before listeners
            // receive the stored value.
            _wood = (value >= 0) ? value : 0;
            if (OnValueChanged != null)
                OnValueChanged(_wood, GameCurrencies.Wood);
        }
    }
    public static double Stone
    {
        get
        {
            if (!loaded)
                Load();

            return _stone;
        }
        set
        {
            _stone = (value >= 0) ? value : 0;
            if (OnValueChanged != null)
                OnValueChanged(_stone, GameCurrencies.Stone);
        }
    }
    public static double Gold
    {
        get
        {
            if (!loaded)
                Load();

            return _gold;
        }
        set
        {
            _gold = (value >= 0) ? value : 0;
            if (OnValueChanged != null)
                OnValueChanged(_gold, GameCurrencies.Gold);
        }
    }
    public static double Gem
    {
        get
        {
            if (!loaded)
                Load();

            return _gem;
        }
        set
        {
            _gem = (value >= 0) ? value : 0;
            if (OnValueChanged != null)
                OnValueChanged(_gem, GameCurrencies.Gems);
        }
    }
    public static double CrystalsCommitted
    {
        get
        {
            if (!loaded)
                Load();

            return _crystal;
		}
		set
		{
            // After loading, each increase is also added to the permanent total: going from 10 to
            // 15 adds 5, while going from 15 to 10 leaves it unchanged. Before loading, the value
            // is stored without touching that total.
            if (loaded)
            {
                double previousCrystals = _crystal;
                _crystal = (value >= 0) ? value : 0;
                if (previousCrystals < _crystal)
                    _crystalPermanent += Math.Abs(_crystal - previousCrystals);
            }
            else
                _crystal = (value >= 0) ? value : 0;

            if (OnValueChanged != null)
                OnValueChanged(_crystal, GameCurrencies.Crystal);
        }
    }
    public static double CrystalPermanent
    {
        get
        {
            if (!loaded)
                Load();

            return _crystalPermanent;
        }
    }
    public static double CrystalsUncommitted
    {
        get
        {
            if (!loaded)
                Load();

            return _crystalsUncomitted;
        }
        set
        {
            // Unlike the other setters, this one stores negative values unclamped and saves
            // immediately; it loads first, so Save's getters do not overwrite the new value.
            if (!loaded)
                Load();

            _crystalsUncomitted = value;
            Save();
            if (OnValueChanged != null)
                OnValueChanged(_crystalsUncomitted, GameCurrencies.Crystal);
        }
    }
    public static double CrystalsLifetimeEarned
    {
        get
        {
            if (!loaded)
                Load();

            return _crystalsLifetimeEarned;
        }
        set
        {
            // Stored as given, with no clamping, event or save.
            _crystalsLifetimeEarned = value;
        }
    }
    public static double Premium
    {
        get
        {
            if (!loaded)
                Load();

            return _premium;
        }
        set
        {
            // Not clamped, unlike the collectable currencies.
            _premium = value;
            if (OnValueChanged != null)
                OnValueChanged(_premium, GameCurrencies.Premium);
        }
    }

    private static double offlineLimit
    {
        get
        {
            // The offline cap in seconds, read from the player's permanent premium upgrade on each
            // access.
            return Values.Upgrade(ValueMediators.Player, Data.UpgradeTypes.PremiumPermanentOfflineLimit);
        }
    }
    #endregion

    #region currency handling
    public delegate void Modified(double value, GameCurrencies currency);

    public static bool Check(double price, GameCurrencies currency)
    {
        if (!loaded)
            Load();

        // Loads first so the comparison never uses the unloaded zero fields.
        return Get(currency) >= price;
    }

    public static void Set(double amount, GameCurrencies currency)
    {
        if (!loaded)
            Load();

        // Assigns the amount rather than adding it. A negative amount throws when the balance is
        // below its magnitude.
        if (amount < 0 && !Check(Math.Abs(amount), currency))
            throw new Exception("Can't add " + amount.ToString() + " to " + currency + " because the result wouldn't be valid!");

        switch (currency)
        {
            case GameCurrencies.Gems: Gem = amount; break;
            case GameCurrencies.Gold: Gold = amount; break;
            case GameCurrencies.Wood: Wood = amount; break;
            case GameCurrencies.Stone: Stone = amount; break;
            case GameCurrencies.Crystal: CrystalsCommitted = amount; break;
            case GameCurrencies.Premium: Premium = amount; break;
            default: break;
        }

        // Every call saves all balances.
        Save();
    }

    public static void Add(double amount, GameCurrencies currency, bool suppressAudio = false)
    {
        // The clip name is the currency name appended, for example currencyChangeGold. The sound
        // plays before loading and validation.
        if(!suppressAudio)
            AudioController.Instance.PlayAudioClip("currencyChange" + currency.ToString());

        if (!loaded)
            Load();

        if (amount < 0 && !Check(Math.Abs(amount), currency))
            throw new Exception("Can't add " + amount.ToString() + " to " + currency + " because the result wouldn't be valid!");

        switch (currency)
        {
            case GameCurrencies.Gold: Gold += amount; break;
            case GameCurrencies.Stone: Stone += amount; break;
            case GameCurrencies.Wood: Wood += amount; break;
            case GameCurrencies.Gems: Gem += amount; break;
            case GameCurrencies.Crystal:
                {
                    // A crystal change moves the lifetime total by the same amount, negative
                    // amounts included. The committed setter then adds any gain to the permanent
                    // total.
                    CrystalsCommitted += amount;
                    CrystalsLifetimeEarned += amount;
                    break;
                }
            case GameCurrencies.Premium: Premium += amount; break;
            default: break;
        }

        Save();
    }
    public static void AddRandom(double amount, params GameCurrencies[] currencies)
    {
        // Picks uniformly among the given currencies. At least one currency must be passed.
        Add(amount, currencies[UnityEngine.Random.Range(0, currencies.Length)]);
    }

    public static double Get(GameCurrencies currency)
    {
        switch (currency)
        {
            case GameCurrencies.Gems: return Gem;
            case GameCurrencies.Gold: return Gold;
            case GameCurrencies.Wood: return Wood;
            case GameCurrencies.Stone: return Stone;
            case GameCurrencies.Crystal: return CrystalsCommitted;
            case GameCurrencies.Premium: return Premium;
            // Currencies with no balance, such as Default, read as 0.
            default: return 0;
        }
    }

    public static void Reset()
    {
        // Zeroes only the four collectable balances, each setter firing OnValueChanged. Crystals
        // and premium are kept, and nothing is saved here.
        Wood = 0;
        Gem = 0;
        Stone = 0;
        Gold = 0;
    }

    /// <summary>
    /// Returns the amount of resources earned for a certain production factor
    /// </summary>
    /// <param name="factor">Factor.</param>
    /// <param name="currency">Currency.</param>
    public static double ResourcesEarned(GameCurrencies currency, double seconds, double factor)
    {
        //Limit offline time
        seconds = Math.Min(seconds, offlineLimit);

        //Get building producing currency
        Data data = SBuildingsContainer.Instance.GetBuildingProducingCurrency(currency).BuildingData;

        //Fills per second
        double fillsPerSecond = Values.Upgrade(ValueMediators.Player, data, Data.UpgradeTypes.ClickerPPS, currency) / Values.Upgrade(ValueMediators.Player, data, Data.UpgradeTypes.ClickerPPF, currency);
        double reward = Values.Upgrade(ValueMediators.Player, data, Data.UpgradeTypes.ClickerReward, currency);

        // For example, 2 fills per second, reward 5 and 60 seconds earn 600 before the factor is applied.
        double earning = fillsPerSecond * reward * seconds;
        // Math.Round rounds halves to even by default, so a factored earning of 2.5 becomes 2 and
        // 3.5 becomes 4.
        return Math.Round(factor * earning);
    }

    public static GameCurrencies GetCurrency(string name)
    {
        // Matches enum names without regard to case. An unknown name gives Default, and a null
        // name throws at ToLower.
        foreach (GameCurrencies currency in Enum.GetValues(typeof(GameCurrencies)))
            if (currency.ToString().ToLower() == name.ToLower())
                return currency;

        return GameCurrencies.Default;
    }

    public static bool UsePriceFactor(GameCurrencies currency)
    {
        return (currency == GameCurrencies.Gold || currency == GameCurrencies.Stone || currency == GameCurrencies.Wood || currency == GameCurrencies.Gems);
    }
    #endregion

    #region save/load mechanics

    public static void Load()
    {
        // Each key is a prefix plus the enum name, for example Currency_Gold, and a missing key
        // reads as 0. loaded is set only after every parse succeeds, so after a failed parse the
        // next access tries again.
        if (!loaded)
        {
            // Parsed in invariant culture, as Save writes them, so a change of the device's
            // culture does not misread them.
            _gold = double.Parse(PlayerPrefs.GetString("Currency_" + GameCurrencies.Gold, "0"), CultureInfo.InvariantCulture);
            _gem = double.Parse(PlayerPrefs.GetString("Currency_" + GameCurrencies.Gems, "0"), CultureInfo.InvariantCulture);
            _wood = double.Parse(PlayerPrefs.GetString("Currency_" + GameCurrencies.Wood, "0"), CultureInfo.InvariantCulture);
            _stone = double.Parse(PlayerPrefs.GetString("Currency_" + GameCurrencies.Stone, "0"), CultureInfo.InvariantCulture);
            _crystal = double.Parse(PlayerPrefs.GetString("Currency_" + GameCurrencies.Crystal, "0"), CultureInfo.InvariantCulture);
            _crystalPermanent = double.Parse(PlayerPrefs.GetString("CurrencyPermanent_" + GameCurrencies.Crystal, "0"), CultureInfo.InvariantCulture);
            _crystalsUncomitted = double.Parse(PlayerPrefs.GetString("CurrencyUncomitted_" + GameCurrencies.Crystal, "0"), CultureInfo.InvariantCulture);
            _crystalsLifetimeEarned = double.Parse(PlayerPrefs.GetString("CurrencyLifetimeEarned_" + GameCurrencies.Crystal, "0"), CultureInfo.InvariantCulture);
            _premium = double.Parse(PlayerPrefs.GetString("Currency_" + GameCurrencies.Premium, "0"), CultureInfo.InvariantCulture);

            loaded = true;
        }
    }

    public static void Save()
    {
        // Values are read through the getters, so calling Save before any load first loads the
        // stored balances and keeps them.
        PlayerPrefs.SetString("Currency_" + GameCurrencies.Gold, Gold.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("Currency_" + GameCurrencies.Gems, Gem.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("Currency_" + GameCurrencies.Wood, Wood.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("Currency_" + GameCurrencies.Stone, Stone.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("Currency_" + GameCurrencies.Crystal, CrystalsCommitted.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("CurrencyPermanent_" + GameCurrencies.Crystal, CrystalPermanent.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("CurrencyUncomitted_" + GameCurrencies.Crystal, CrystalsUncommitted.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("CurrencyLifetimeEarned_" + GameCurrencies.Crystal, CrystalsLifetimeEarned.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.SetString("Currency_" + GameCurrencies.Premium, Premium.ToString(CultureInfo.InvariantCulture));

        // Writes the preferences to storage now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    #endregion
}
