/*
 * Tracks whether something priced in one or more currencies has been bought. The flag is persisted
 * as "True" or "False" under "HasBeenBought_" plus saveFlag. Every Buy and Reset raises
 * OnModified, and the constructor subscribes Save to it first, so each change is written at once.
 * CanBeBought checks every price against the player's resources. Buy subtracts each price and
 * marks the item bought. Something with no prices counts as bought from construction onward.
 */
using UnityEngine;
using SimpleDatabase;
using System.Collections.Generic;

public class UnlockInformation 
{
    //================================================================================
    // Variables
    // ---------------------------------------------------------------------------
    string saveFlag = string.Empty;
    bool canBeBought = true;

    //================================================================================
    // Properties
    // ---------------------------------------------------------------------------
    public List<PriceInformation> Prices { get; private set; }
    public bool HasBeenBought { get; private set; }

    //================================================================================
    // Events
    // ---------------------------------------------------------------------------
    public ChangedDelegate OnModified;
    public delegate void ChangedDelegate();

    //================================================================================
    // Constructor
    // ---------------------------------------------------------------------------
    public UnlockInformation(string saveFlag, params PriceInformation[] information)
    {
        Prices = new List<PriceInformation>();
        this.saveFlag = saveFlag;

        foreach (PriceInformation      info in information)        
            Prices.Add(info);        

        // Subscribed before Load and the free-item Buy, so that Buy already writes its result.
        OnModified += Save;
        Load();
        // With no prices, Buy deducts nothing, sets the flag and saves it.
        if (Prices.Count == 0 && !HasBeenBought) Buy();
    }

    //================================================================================
    // Methods
    // ---------------------------------------------------------------------------

    /// <summary>
    /// Überprüft alle Preisanforderungen, z.B. ob ein Button geklickt werden kann.
    /// </summary>
    public bool CanBeBought()
    {
        canBeBought = true;
        // Folding with AND makes a single unaffordable price return false. An empty price list
        // returns true.
        if (Prices.Count > 0)
        {
            foreach (PriceInformation info in Prices)            
                canBeBought &= GameResources.Check(info.Price, info.Currency);            
        }
        return canBeBought;
    }

    public void Buy()
    {
        if (Prices.Count > 0)
        {
            foreach (PriceInformation info in Prices)
                GameResources.Add(-info.Price, info.Currency, false);
        }

        HasBeenBought = true;
        canBeBought = true;
        if (OnModified != null) OnModified();
    }

    public void Reset()
    {
        // Items with no prices stay bought after a reset, and priced items become unbought.
        HasBeenBought = Prices.Count == 0;
        if (OnModified != null) OnModified();
    }

    void Save()
    {
        // bool prints as "True" or "False", which bool.TryParse in Load reads back.
        PlayerPrefs.SetString("HasBeenBought_" + saveFlag, string.Empty + HasBeenBought);
    }

    public void Load()
    {
        bool value;
        // An unparsable stored string leaves HasBeenBought as it was.
        if (bool.TryParse(PlayerPrefs.GetString("HasBeenBought_" + saveFlag, "False"), out value))
            HasBeenBought = value;
    }
}
