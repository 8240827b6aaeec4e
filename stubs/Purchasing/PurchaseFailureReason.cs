// Stand-in for Unity IAP's UnityEngine.Purchasing.PurchaseFailureReason: why the store refused a purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        UserCancelled,
        PaymentDeclined
    }
}
