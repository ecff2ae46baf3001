/*
 * Wraps one static Xamarin.InAppPurchase manager that all instances share. Each constructor call
 * adds this instance's handlers to it and requests product data for the given identifiers. The
 * valid products that come back replace the static product list. PurchaseItem and
 * RestoreTransactions store a success callback. The callback runs when a purchased product is
 * reported, after that product's name is saved in NSUserDefaults under a key made of ServiceName
 * followed by the name. When ServiceName is unset, the key is the name alone.
 */
using System;
using Xamarin.InAppPurchase;
using Foundation;
using System.Collections.Generic;
using StoreKit;
using UIKit;

namespace BrilaVan.Utils
{
    public delegate void PurchaseSuccessfullDelegate();

    public class MyInAppPurchaseManager
    {
        #region Private Variables


        /// <summary>
        /// Created on the first setup only. Later instances reuse it and add their handlers to it
        /// again.
        /// </summary>
        private static Xamarin.InAppPurchase.InAppPurchaseManager _purchaseManager = null;

        static MyInAppPurchaseManager _instance;
        /// <summary>
        /// Callback from the latest PurchaseItem or RestoreTransactions call; each call replaces
        /// the previous one.
        /// </summary>
        PurchaseSuccessfullDelegate _purchaseSuccessfull;

        /// <summary>
        /// PurchaseItem searches this list by product id.
        /// </summary>
        static List<InAppProduct> products;

        /// <summary>
        /// Name of the last product flagged as purchased.
        /// </summary>
        public static string ValuePurchased; 
        static string  _serviceName;

        #endregion

        #region Constructors

        public MyInAppPurchaseManager(string[] productIdentifiers)
        {
            SetupIAPManager(productIdentifiers);
        }

        #endregion

        #region Methods
        private void SetupIAPManager(string[] productIdentifiers)
        {
            
            if (_purchaseManager == null)
                _purchaseManager = new Xamarin.InAppPurchase.InAppPurchaseManager();
                      
            // Each setup empties the list, so PurchaseItem finds nothing until
            // ReceivedValidProducts delivers the products.
            products = new List<InAppProduct> {};

            _purchaseManager.NoInternetConnectionAvailable += OnNoInternetConnectionAvailable;
            _purchaseManager.ReceivedInvalidProducts += OnReceivedInvalidProducts;
            _purchaseManager.InAppPurchaseProcessingError += OnInAppPurchaseProcessingError;
            _purchaseManager.ReceivedValidProducts += OnReceivedValidProducts;
            LoadProducts(productIdentifiers);

            _purchaseManager.OnTransactionCompleted += _purchaseManager_OnTransactionCompleted;
            _purchaseManager.OnProductPurchased += _purchaseManager_OnProductPurchased;

        }

        public void LoadProducts(string[] productIdentifiers)
        {
            _purchaseManager.RequestProductData(productIdentifiers);
		}

		/// <summary>
		/// Any product whose Id equals the identifier starts a purchase, and the loop does not stop
		/// after a match. An unknown id, or a call made before products arrive, starts no purchase
		/// but still keeps the callback.
		/// </summary>
		public void PurchaseItem(string productIdentifier, PurchaseSuccessfullDelegate onPurchaseSuccessfull)
		{ 
			_purchaseSuccessfull = onPurchaseSuccessfull;
			foreach (var item in products)
			{
				if (item.Id.Equals(productIdentifier))
					_purchaseManager.PurchaseProduct(item); 			    
			}
		}

		public void RestoreTransactions(PurchaseSuccessfullDelegate onPurchaseSuccessfull)
		{
			_purchaseSuccessfull = onPurchaseSuccessfull;
			_purchaseManager.RestorePreviousPurchases();
		}

		public static string ServiceName
		{
			set
			{
				_serviceName = value;
			}
		}
      
        /// <summary>
        /// The name is both the stored value and the key suffix. For example, service "Pro" and
        /// item "NoAds" store "NoAds" under the key "ProNoAds".
        /// </summary>
        public static void FlagItemAsPurchased(string itemName)
        {
            ValuePurchased = itemName;
            NSUserDefaults.StandardUserDefaults.SetString(itemName, _serviceName + itemName);            

            NSUserDefaults.StandardUserDefaults.Synchronize();
        }

        /// <summary>
        /// Writes an empty string under the same key instead of removing the key.
        /// </summary>
        public static void FlagItemAsNotPurchased(string itemName)
		{
			NSUserDefaults.StandardUserDefaults.SetString("", _serviceName + itemName);
			NSUserDefaults.StandardUserDefaults.Synchronize();
		}
		#endregion

        static void OnNoInternetConnectionAvailable()
        {
            Log.Write("No internet connection available.");
        }

        static void OnReceivedInvalidProducts(string[] productIDs)
        {
            Log.Write("Received invalid products: " + String.Join(",", productIDs)); 
        }

        void _purchaseManager_OnTransactionCompleted(int count)
        {
            Log.Write("Transactions complete count = " + count);
        }

        /// <summary>
        /// Flags the item by ProductName, not by id, then runs the stored success callback if there
        /// is one.
        /// </summary>
        void _purchaseManager_OnProductPurchased(StoreKit.SKPaymentTransaction transactions, InAppProduct product)
        {
            Log.Write(_serviceName + " product purchased " + product.ProductName);
            FlagItemAsPurchased(product.ProductName);

            if (_purchaseSuccessfull != null)
                _purchaseSuccessfull();
        }

        static void OnInAppPurchaseProcessingError(string message)
        {
            Log.Write("In-App Purchase Error: " + message); 
        }

        /// <summary>
        /// A non-null list replaces the stored products, and the first product's description is
        /// logged when the list is not empty.
        /// </summary>
        static void OnReceivedValidProducts(List<InAppProduct> receivedProducts)
        {
            Log.Write("MyInappPurchaseManager - ReceivedValidProducts");
            if (receivedProducts != null)
                products = receivedProducts;
            if (receivedProducts.Count > 0)
            {
                Log.Write("MyInappPurchaseManager - Products retrieved from Apple");
                Log.Write(receivedProducts[0].Description.ToString());
            }
        }
    }
}
