// Stand-ins for BTProgressHUD (BigTed), Xamarin.InAppPurchase and FlurryAnalytics, which are not served for
// .NET on Linux: only the members that BrilaVan, its example and its tests call. The HUD and the analytics
// events are lines on standard output. The store sells the products in AppStore.products and answers
// unpaid: a purchase fails unless a test's own call sets AnswersPaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Foundation;
using StoreKit;

namespace BigTed
{
	public class ProgressHUD
	{
		public enum MaskType
		{
			None = 1,
			Clear,
			Black,
			Gradient
		}
	}

	public static class BTProgressHUD
	{
		public static void ShowContinuousProgress(string status, ProgressHUD.MaskType maskType)
		{
			Device.Show("HUD: " + status);
		}

		public static void Dismiss()
		{
			Device.Show("HUD hidden");
		}
	}
}

namespace FlurryAnalytics
{
	public class AnalyticsManager
	{
		public static AnalyticsManager SharedInstance { get; } = new AnalyticsManager();

		public void StartSession(string apiKey)
		{
			Device.Show("analytics session started: " + apiKey);
		}

		public void LogEvent(string eventName)
		{
			Device.Show("analytics event: " + eventName);
		}
	}
}

namespace Xamarin.InAppPurchase
{
	public class InAppProduct
	{
		public string Id { get; set; }
		public string ProductName { get; set; }
		public string Description { get; set; }
	}

	public class InAppPurchaseManager
	{
		static readonly List<InAppProduct> catalog = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "AppStore.products"))
			.Where(line => line.Contains('|') && !line.StartsWith("#"))
			.Select(line => line.Split('|'))
			.Select(fields => new InAppProduct { Id = fields[0], ProductName = fields[1], Description = fields[2] })
			.ToList();
		readonly List<InAppProduct> purchased = new List<InAppProduct>();

		/// <summary>
		/// Whether the store takes the payment: only a test sets it.
		/// </summary>
		public static bool AnswersPaid { get; set; }

		public event Action NoInternetConnectionAvailable;
		public event Action<string[]> ReceivedInvalidProducts;
		public event Action<string> InAppPurchaseProcessingError;
		public event Action<List<InAppProduct>> ReceivedValidProducts;
		public event Action<int> OnTransactionCompleted;
		public event Action<SKPaymentTransaction, InAppProduct> OnProductPurchased;

		public void RequestProductData(string[] productIdentifiers)
		{
			var valid = catalog.Where(product => productIdentifiers.Contains(product.Id)).ToList();
			var invalid = productIdentifiers.Except(valid.Select(product => product.Id)).ToArray();
			ReceivedValidProducts?.Invoke(valid);
			if (invalid.Length > 0)
				ReceivedInvalidProducts?.Invoke(invalid);
		}

		public void PurchaseProduct(InAppProduct product)
		{
			Device.Show("store: buy " + product.ProductName + "?");
			if (!AnswersPaid)
			{
				InAppPurchaseProcessingError?.Invoke("The payment for " + product.Id + " was not made.");
				return;
			}
			purchased.Add(product);
			OnProductPurchased?.Invoke(new SKPaymentTransaction(), product);
			OnTransactionCompleted?.Invoke(1);
		}

		public void RestorePreviousPurchases()
		{
			purchased.ForEach(product => OnProductPurchased?.Invoke(new SKPaymentTransaction(), product));
			OnTransactionCompleted?.Invoke(purchased.Count);
		}
	}
}
