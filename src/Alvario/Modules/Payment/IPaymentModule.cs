using System;
using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// Module to buy and restore in-app products.
    /// </summary>
    public interface IPaymentModule : IModule
    {
        event Action<string> OnError;
        event Action OnPaymentInitialized;
        event Action<Product> OnPaymentSuccessfully;
        event Action<Product> OnProductRestored;
        event Action<Product> OnPurchase;
        event Action OnUserCanceled;

        void SetPaymentItems(List<PaymentItem> paymentItems);
        void SetGameId(int gameId);
        void SetPaymentUrl(string paymentUrl);
        void SetPlayerId(int playerId);
        void SetServerId(int serverId);
        /// <summary>
        /// Raises OnPaymentInitialized once the store is ready.
        /// </summary>
        void Initialize();
        void Purchase(string productId);
        /// <summary>
        /// Raises OnProductRestored for each product the store reports owned.
        /// </summary>
        void RestorePurchases();
    }
}
