/// <summary>
/// Immutable amount in one game currency.
/// </summary>
public class Price
{
    public Price(double value, GameCurrencies currency)
    {
        Value = value;
        Currency = currency;
    }

    public double Value { get; private set; }

    public GameCurrencies Currency { get; private set; }

    public bool CanBeBought
    {
        get
        {
            // Check if player has enough currency, to pay for the price
            return GameResources.Check(Value, Currency);
        }
    }

    /// <summary>
    /// Returns false and takes nothing when funds are short; otherwise deducts by adding the
    /// negated value.
    /// </summary>
    public bool Pay()
    {
        // Pay only when enough ressources are available
        if (GameResources.Check(Value, Currency))
        {
            GameResources.Add(-Value, Currency, false);
            return true;
        }
        return false;
    }
}
