/*
 * Shows the resources earned while the game was away. On first open, it maps each
 * "panel_RewardItem…" child to a currency, then fills each collectable currency's text with its
 * reward. Closing credits those rewards and starts the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupResources : UIPopup
{
    private bool hasBeenSetup = false;
    /// <summary>
    /// Keyed by the currency GetCurrency returns for the panel name after the prefix. Two panels
    /// with the same suffix make Add throw.
    /// </summary>
    private SortedList<GameCurrencies, Text> rewardTexts = new SortedList<GameCurrencies, Text>();
    private Dictionary<GameCurrencies, double> values = new Dictionary<GameCurrencies, double>();

    protected override void InitializeCustom()
    {
    }

    private void Setup()
    {
        // Runs once, and wires btn_Ok to Close.
        if (!hasBeenSetup)
        {
            Transform panelParent = ComponentExtension.GetComponentInDescendantsByName<Transform>(this, "panel_Items");
            for (int i = 0; i < panelParent.childCount; i++)
            {
                Transform child = panelParent.GetChild(i);
                rewardTexts.Add(GameResources.GetCurrency(child.name.Replace("panel_RewardItem", string.Empty)),
                                child.GetComponentInChildren<Text>(true));
            }
            ComponentExtension.GetComponentInDescendantsByName<Button>(this, "btn_Ok").onClick.AddListener(Close);
            hasBeenSetup = true;
        }
    }

    private void RefreshAmounts()
    {
        values.Clear();
        // Each collectable currency needs its own panel, or the rewardTexts lookup throws.
        foreach (GameCurrencies currency in GameResources.Collectable)
        {
            double reward = GameResources.ResourcesEarned(currency, GameController.Instance.SecondsInBetween, Data.ResourceRecieveFactor);
            values[currency] = reward;
            rewardTexts[currency].text = GameUtility.GetFormattedGameResource(reward);
        }
    }

    public override void Open()
    {
        base.Open();
        Setup();
        RefreshAmounts();
    }

    /// <summary>
    /// Rewards computed at Open are only added here, so closing is what grants them.
    /// </summary>
    public override void Close()
    {
        base.Close();
        foreach (KeyValuePair<GameCurrencies, double> pair in values)
        {
            GameResources.Add(pair.Value, pair.Key);
        }
        GameController.Instance.StartGame();
    }
}
