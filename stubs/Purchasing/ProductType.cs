// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductType: whether a store product is used up or owned for good.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
