// Stand-in for the app store's billing behind Unity IAP. Its API is the stand-in's own, not a Unity one.
// It answers unpaid: every purchase fails with FailureReason and nothing is restored, unless a test's own
// call sets Pays to true or adds product ids to Owned. Nothing else sets them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class BillingService
    {
        /// <summary>The stand-in's own switch: true makes purchases succeed. False by default.</summary>
        public static bool Pays;

        /// <summary>The stand-in's own: why an unpaid purchase fails.</summary>
        public static PurchaseFailureReason FailureReason = PurchaseFailureReason.PaymentDeclined;

        /// <summary>The stand-in's own: ids the store reports owned on restore; a paid non-consumable joins it. Empty by default.</summary>
        public static readonly List<string> Owned = new List<string>();

        /// <summary>Lists the products (no store listing here: the title is the id) and calls ready.</summary>
        public static void Initialize(IEnumerable<ProductDefinition> definitions, Action<Product[]> ready)
        {
            ready(definitions.Select(d => new Product(d, new ProductMetadata(d.id))).ToArray());
        }

        public static void Purchase(Product product, Action<Product> paid, Action<Product, PurchaseFailureReason> failed)
        {
            if (!Pays)
            {
                failed(product, FailureReason);
                return;
            }
            if (product.definition.type == ProductType.NonConsumable && !Owned.Contains(product.definition.id))
                Owned.Add(product.definition.id);
            paid(product);
        }

        /// <summary>Calls restored for each of the products the store reports owned.</summary>
        public static void Restore(IEnumerable<Product> products, Action<Product> restored)
        {
            foreach (Product product in products.Where(p => Owned.Contains(p.definition.id)).ToList())
                restored(product);
        }
    }
}
