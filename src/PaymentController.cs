/*
 * Sets up the in-app payment module when the component starts. A random player payment id and the
 * no-ads flag are stored in PlayerPrefs, so the id stays the same across sessions. The item
 * catalog, ids and event handlers are handed to the module before it is initialized. Successful
 * and restored purchases both reach one handler, which finds the item by product id: the item with
 * Value 1 grants no ads, and any other item adds its Value in premium currency. Purchase takes an
 * index into the catalog list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvario.Modules.Core;
using Alvario.Modules.Payment;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PaymentController : MonoBehaviour
{

    /// <summary>
    /// Set in Start, so it is null until this component has started.
    /// </summary>
    public static PaymentController Instance { get; private set; }

    public IPaymentModule PaymentModule { get; private set; }

    private int playerPaymentID;

    public bool NoAdsPurchased { get; private set; }

    public delegate void NoAdsPurchasedDelegate();

    public event NoAdsPurchasedDelegate OnNoAdsPurchased;

    /// <summary>
    /// Purchase takes an index into this list, so the order of the entries matters. The first entry
    /// is the only non-consumable and the only one with Value 1.
    /// </summary>
    public readonly List<PaymentItem> PaymentItems = new List<PaymentItem>()
    {
        new PaymentItem()
        {
            BonusValue = 0,
            Value = 1,
            IsBonusOffer = false,
            PackageId = "com.alvario.fortressclickernoads",
            Tier = "0",
            Type = ProductType.NonConsumable
        },
        new PaymentItem()
        {
            BonusValue = 0,
            Value = 20,
            IsBonusOffer = false,
            PackageId = "com.alvario.fortressclickerpayment01",
            Tier = "1",
            Type = ProductType.Consumable
        },
        new PaymentItem()
        {
            BonusValue = 0,
            Value = 50,
            IsBonusOffer = false,
            PackageId = "com.alvario.fortressclickerpayment02",
            Tier = "2",
            Type = ProductType.Consumable
        },
        new PaymentItem()
        {
            BonusValue = 0,
            Value = 110,
            IsBonusOffer = false,
            PackageId = "com.alvario.fortressclickerpayment03",
            Tier = "3",
            Type = ProductType.Consumable
        },
        new PaymentItem()
        {
            BonusValue = 0,
            Value = 240,
            IsBonusOffer = false,
            PackageId = "com.alvario.fortressclickerpayment04",
            Tier = "4",
            Type = ProductType.Consumable
        },
        new PaymentItem()
        {
            BonusValue = 0,
            Value = 650,
            IsBonusOffer = false,
            PackageId = "com.alvario.fortressclickerpayment05",
            Tier = "5",
            Type = ProductType.Consumable
        },
    };

    private void Start()
    {
        Instance = this;

        // The flag is stored as the strings "True" or "False", and a missing key reads as false.
        NoAdsPurchased = PlayerPrefs.GetString("NoAdsPurchased", "False") == "True" ? true : false;

        // A missing key returns -1, which starts the generation of a new id.
        playerPaymentID = PlayerPrefs.GetInt("PlayerPaymentID", -1);
        if (playerPaymentID < 0)
        {
            // The int overload excludes the upper bound, so the id falls between 0 and
            // Int32.MaxValue - 1. It is written to PlayerPrefs at once so the next session reads
            // it back.
            playerPaymentID = Random.Range(0, Int32.MaxValue);
            Save();
            Debug.Log(playerPaymentID);
        }

        // An existing module in the scene is reused, and otherwise one is created on a new
        // GameObject. It is kept alive across scene loads.
        PaymentModule = (FindObjectOfType<PaymentModule>() ?? new GameObject().AddComponent<PaymentModule>());
        DontDestroyOnLoad(PaymentModule as PaymentModule);

        ModuleManager.RegisterModule(PaymentModule);

        PaymentModule.SetPaymentItems(PaymentItems);
        PaymentModule.SetGameId(112);
        PaymentModule.SetPaymentUrl(@"https://payments.example/mobile/mobilepay.php");
        PaymentModule.SetPlayerId(playerPaymentID);
        PaymentModule.SetServerId(1);

        // Each handler is removed before it is added, so it is subscribed only once.
        PaymentModule.OnError -= OnPaymentError;
        PaymentModule.OnError += OnPaymentError;
        PaymentModule.OnPaymentInitialized -= OnPaymentInitialized;
        PaymentModule.OnPaymentInitialized += OnPaymentInitialized;
        PaymentModule.OnPaymentSuccessfully -= OnPaymentSuccessfully;
        PaymentModule.OnPaymentSuccessfully += OnPaymentSuccessfully;
        // Restored products go to the same handler as new purchases, so a restore grants the item
        // again.
        PaymentModule.OnProductRestored -= OnPaymentSuccessfully;
        PaymentModule.OnProductRestored += OnPaymentSuccessfully;
        PaymentModule.OnPurchase -= OnPaymentPurchase;
        PaymentModule.OnPurchase += OnPaymentPurchase;
        PaymentModule.OnUserCanceled -= OnUserCanceled;
        PaymentModule.OnUserCanceled += OnUserCanceled;

        // Initialization runs last, after all handlers are attached.
        PaymentModule.Initialize();
    }

    private void OnUserCanceled()
    {
        Debug.LogWarning("User canceled payment");
    }

    private void OnPaymentPurchase(Product product)
    {
        Debug.Log("User purchased product " + product.metadata.localizedTitle);
    }

    private void OnPaymentSuccessfully(Product product)
    {
        Debug.Log("Payment server validated the user's purchase");

        var id = product.definition.id;

        var item = GetPaymentItem(id);

        // An unknown product id throws here, before anything is granted.
        if (item == null)
            throw new Exception("You successfully bought an item that does not actually exist. Interesting.");

        // The no-ads item is recognized by Value being 1, not by its id, and it is saved with an
        // immediate PlayerPrefs.Save.
        if (item.Value == 1)
        {
            PlayerPrefs.SetString("NoAdsPurchased", "True");
            PlayerPrefs.Save();
            if (OnNoAdsPurchased != null) OnNoAdsPurchased.Invoke();
            Debug.Log("Successfully purchased No Ads!");
        }
        else
        {
            // Any other item adds its Value in premium currency: the tier 3 entry adds 110.
            GameResources.Add(item.Value, GameCurrencies.Premium, false);
            Debug.Log("Successfully purchased " + item.Value + " Emeralds!");
        }
    }

    private void OnPaymentInitialized()
    {
        Debug.Log("Payment successfully initialized");
    }

    private void OnPaymentError(string msg)
    {
        Debug.LogError("Error occurred:" + msg);
    }

    public void Purchase(int package)
    {
        // Out-of-range indices are logged and ignored, so no request reaches the module.
        if (package < 0 || package >= PaymentItems.Count)
        {
            Debug.LogError("Invalid payment ID");
            return;
        }

        Debug.Log("Purchasing package ID: " + package);
        PaymentModule.Purchase(PaymentItems[package].PackageId);
    }

    public PaymentItem GetPaymentItem(string packageID)
    {
        // A linear search returns the first match, or null if no package id matches.
        foreach (var item in PaymentItems)
        {
            if (item.PackageId == packageID)
                return item;
        }
        return null;
    }
    private void OnDestroy()
    {
        // Unregisters every module with the manager, not only the payment module.
        ModuleManager.UnregisterAllModules();
    }

    void Save()
    {
        PlayerPrefs.SetInt("PlayerPaymentID", playerPaymentID);
    }
}
