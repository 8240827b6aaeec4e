/// <summary>
/// Pairs a currency with an amount and formats it as "Required(currency) = amount" through the
/// game's resource formatter.
/// </summary>
public class PriceInformation {
    public PriceInformation(GameCurrencies currency, double price) {
        Currency = currency;
        Price = price;
    }

    public GameCurrencies Currency { get; private set; }

    public double Price { get; private set; }

    public override string ToString() {
        return string.Format("Required({0}) = {1}", Currency, GameUtility.GetFormattedGameResource(Price));
    }
}
