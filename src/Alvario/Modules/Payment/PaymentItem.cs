using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// A store product the payment module sells.
    /// </summary>
    public class PaymentItem
    {
        public int BonusValue { get; set; }
        public int Value { get; set; }
        public bool IsBonusOffer { get; set; }
        public string PackageId { get; set; }
        public string Tier { get; set; }
        public ProductType Type { get; set; }
    }
}
