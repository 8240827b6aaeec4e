// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductMetadata: what the store lists for a product.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(string localizedTitle)
        {
            this.localizedTitle = localizedTitle;
        }

        public string localizedTitle { get; }
    }
}
