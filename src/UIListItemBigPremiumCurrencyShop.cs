/// <summary>
/// One payment package of the premium currency shop; a click buys the package with the index
/// given to Setup (PaymentController.PaymentItems).
/// </summary>
public class UIListItemBigPremiumCurrencyShop : UIListItemBig
{
	private int package;

	public void Setup(int package)
	{
		this.package = package;
	}

	public override void PerformClick()
	{
		PaymentController.Instance.Purchase(package);
	}
}
