/*
 * Connects the game's payment items to BillingService: Initialize turns each item into a
 * ProductDefinition of its PackageId and Type, and the products handed back to OnBillingReady
 * become the set that Purchase and RestorePurchases use. Purchase finds a product by id, raises
 * OnPurchase, then passes OnPaid and OnPurchaseFailed to BillingService, and those map the outcome
 * onto OnPaymentSuccessfully, OnUserCanceled or OnError. Each event is raised only when it has
 * subscribers, so none has to be attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// Buys and restores the payment items through the store's billing.
    /// </summary>
    public class PaymentModule : MonoBehaviour, IPaymentModule
    {
        /// <summary>
        /// Must be set before Initialize, which reads this list once to build the product
        /// definitions; later changes do not reach BillingService.
        /// </summary>
        private List<PaymentItem> paymentItems = new List<PaymentItem>();
        /// <summary>
        /// Empty until OnBillingReady runs, so an early Purchase raises OnError with "Unknown
        /// product: " plus the id, and RestorePurchases passes an empty array.
        /// </summary>
        private Product[] products = new Product[0];
        private int gameId;
        private string paymentUrl;
        private int playerId;
        private int serverId;

        public event Action<string> OnError;
        public event Action OnPaymentInitialized;
        public event Action<Product> OnPaymentSuccessfully;
        public event Action<Product> OnProductRestored;
        public event Action<Product> OnPurchase;
        public event Action OnUserCanceled;

        public void SetPaymentItems(List<PaymentItem> paymentItems)
        {
            this.paymentItems = paymentItems;
        }
        public void SetGameId(int gameId)
        {
            this.gameId = gameId;
        }
        public void SetPaymentUrl(string paymentUrl)
        {
            this.paymentUrl = paymentUrl;
        }
        public void SetPlayerId(int playerId)
        {
            this.playerId = playerId;
        }
        public void SetServerId(int serverId)
        {
            this.serverId = serverId;
        }

        public void Initialize()
        {
            BillingService.Initialize(paymentItems.Select(i => new ProductDefinition(i.PackageId, i.Type)), OnBillingReady);
        }

        public void Purchase(string productId)
        {
            // Matches on definition.id, which is the PackageId given to ProductDefinition in
            // Initialize; an id not found gives null.
            Product product = products.FirstOrDefault(p => p.definition.id == productId);
            if (product == null)
            {
                if (OnError != null)
                    OnError("Unknown product: " + productId);
                return;
            }
            // Raised before BillingService.Purchase runs, so listeners see the attempt even when
            // it later fails or is cancelled.
            if (OnPurchase != null)
                OnPurchase(product);
            BillingService.Purchase(product, OnPaid, OnPurchaseFailed);
        }

        public void RestorePurchases()
        {
            BillingService.Restore(products, OnRestored);
        }

        public void Dispose()
        {
        }

        public void OnGameInitialized()
        {
        }

        public void OnRegister()
        {
        }

        private void OnBillingReady(Product[] products)
        {
            this.products = products;
            if (OnPaymentInitialized != null)
                OnPaymentInitialized();
        }

        private void OnPaid(Product product)
        {
            // The real module sends the receipt with game, server and player id to the payment server
            // at paymentUrl and waits for its validation. No payment server can be had here, so the
            // store's answer stands for it.
            if (OnPaymentSuccessfully != null)
                OnPaymentSuccessfully(product);
        }

        private void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // A cancel by the user is kept apart from errors and raises OnUserCanceled with no
            // message; any other reason goes to OnError, e.g. "Purchase of coins failed: "
            // followed by the reason's enum name.
            if (reason == PurchaseFailureReason.UserCancelled)
            {
                if (OnUserCanceled != null)
                    OnUserCanceled();
            }
            else if (OnError != null)
                OnError("Purchase of " + product.definition.id + " failed: " + reason);
        }

        private void OnRestored(Product product)
        {
            if (OnProductRestored != null)
                OnProductRestored(product);
        }
    }
}
