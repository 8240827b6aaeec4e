/*
 * Shows a price with its currency icon and colors the price text and buy button by whether the
 * player's amount of that currency covers it. Setup stores the currency and price and colors from
 * the current balance. UpdateColor can then be called for any currency and acts only on the stored
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUnlockItem : UIItem
{
    GameCurrencies currency;

    public Image currencyIcon;
    public Text priceText;
    double price;
    public Button ButtonBuy;
    public Text ButtonBuyText;
    public Outline ButtonBuyTextOutline;
    public Sprite ButtonSpriteActive;
    public Sprite ButtonSpriteDisabled;

    public bool Visible { get; private set; }

    #region Public methods
    public void Setup(Sprite icon, GameCurrencies currency, double price)
    {
        this.currency = currency;
        this.price = price;

        // Update visuals with the data
        currencyIcon.sprite = icon;
        priceText.text = GameUtility.GetFormattedGameResource(this.price);

        UpdateColor(GameResources.Get(currency), currency);
    }

    public void Show(bool visible)
    {
        Visible = visible;
        // Only the first child is toggled, so this component stays active.
        transform.GetChild(0).gameObject.SetActive(Visible);
    }

    public void UpdateColor(double amount, GameCurrencies currency)
    {
        if (currency != this.currency)
        {
            return;
        }

        // An amount equal to the price counts as enough.
        bool areThereEnoughCoins = amount >= price;

        priceText.color = areThereEnoughCoins ? Colors.SufficientResources : Colors.InsufficientResources;
        priceText.GetComponent<Outline>().effectColor = (areThereEnoughCoins ? Colors.SufficientResourcesOutline : Colors.InsufficientResourcesOutline);

        // SpriteState is a struct, so these edits take effect only once it is assigned back below.
        SpriteState spriteState = ButtonBuy.spriteState;
        spriteState.disabledSprite = areThereEnoughCoins ? ButtonSpriteActive : ButtonSpriteDisabled;
        spriteState.highlightedSprite = areThereEnoughCoins ? ButtonSpriteActive : ButtonSpriteDisabled;
        ButtonBuyText.color = areThereEnoughCoins ? Colors.SufficientResources : Colors.InsufficientResourcesBlack;

        ButtonBuyTextOutline.effectColor = areThereEnoughCoins ? Colors.SufficientResourcesOutlineBlue : Colors.InsufficientResourcesOutlineBlack;

        // Applies it the state so that the visuals are updated earlier than the animations finish
        ButtonBuy.spriteState = spriteState;
    }
    #endregion Public methods
}
