/*
 * Models a stock of traps with a fixed catch percent and price. Buy and Use change the stock,
 * raise Changed and save it at once. Load reads the stock back and raises Changed, and Check rolls
 * whether a monster is caught. The stock is stored in PlayerPrefs under "Trap_" plus Percent, so
 * traps with the same percent share one saved count.
 */
using UnityEngine;
using Alvario.Modules.Core;
using Alvario.Modules.FormulaEvaluator;
using SimpleDatabase;

public class Trap
{
    public delegate void TrapEvent(Trap t);
    static readonly MonsterTypes[] monsters = (MonsterTypes[])System.Enum.GetValues(typeof(MonsterTypes));

    //================================================================================
    // Construction
    // ---------------------------------------------------------------------------

    public Trap(float percent, int price, GameCurrencies currency = GameCurrencies.Crystal)
    {
        // Only 0–100 is accepted. Index is then Percent / 25 − 1 in integer division: 25 gives 0,
        // 50 gives 1, 100 gives 3, and anything below 25 gives −1.
        if (!(0 <= percent && percent <= 100)) throw new System.Exception(string.Format("Invalid level {0:000} for {1}", percent, GetType().Name));

        Required = currency;
        Price = price;

        Percent = (int)Mathf.Round(percent);
        Index = Percent / 25 - 1;

        MainProbability = percent / 100f;
        RemainingProbability = MainProbability;
        Percent = (int)Mathf.Round(MainProbability * 100);
    }

    //================================================================================
    // Properties
    // ---------------------------------------------------------------------------

    public int Stored { get; private set; }
    public int Price;
    public MonsterTypes Favorite
    {
        get
        {
            // Picks a fresh random monster type on every read, so two reads can differ.
            return monsters[Random.Range(0, monsters.Length)];
        }
    }

    public int Percent { get; private set; }
    public float MainProbability { get; private set; }
    public int Index { get; private set; }
    public GameCurrencies Required { get; private set; }
    public float RemainingProbability { get; private set; }

    //================================================================================
    // Events
    // ---------------------------------------------------------------------------

    public TrapEvent Changed;

    public void Use()
    {
        // Using an empty stock changes nothing and raises no event.
        if (Stored <= 0) return;

        --Stored;
        FireChanged();
        Save();
    }

    //================================================================================
    // Implementation
    // ---------------------------------------------------------------------------

    public void Buy(int amount)
    {
        // Zero or negative amounts are ignored.
        if (amount <= 0) return;

        Stored += amount;
        FireChanged();
        Save();
    }

    public bool Check(MonsterTypes type)
    {
        // The integer Random.Range excludes its upper bound, so dice is 0 through 99. It is
        // compared inclusively against the rate that the player's modifiers derive from Percent
        // and the monster type.
        int dice = Random.Range(0, 100);
        int baseProbability = ValueMediators.Player.GetTrapCatchRate(Percent, type);
        return dice <= baseProbability;
    }

    public void Load()
    {
        // A missing key loads as 0. Changed is raised even when the count did not change, so
        // listeners refresh after loading.
        Stored = PlayerPrefs.GetInt("Trap_" + Percent, 0);
        FireChanged();
    }

    //================================================================================
    // Helper
    // ---------------------------------------------------------------------------

    void Save()
    {
        PlayerPrefs.SetInt("Trap_" + Percent, Stored);
    }

    void FireChanged()
    {
        if (Changed != null) Changed(this);
    }

    public override string ToString()
    {
        return string.Format("{0} (Price: {2}, Favorite: '', CatchProbability: {1}%)", GetType(), Percent, Price);
    }
}
