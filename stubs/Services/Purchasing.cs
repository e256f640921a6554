// Stand-in for the Unity IAP store service (UnityEngine.Purchasing): no network, no keys. The store answers unpaid
// (PaymentDeclined); only a test's own call to UnityPurchasing.setPaidForTests(true) makes it pay, with a receipt of its own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		/// <summary>
		/// Always true in this stub, whereas Unity reports what the store's product metadata says.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();
		public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
		public Product purchasedProduct { get; private set; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.list.Add(new Product { definition = new ProductDefinition { id = id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool paid;
		// Receipts this stand-in store issued (receipt -> product id); only these validate.
		internal static readonly Dictionary<string, string> issued = new Dictionary<string, string>();

		/// <summary>Test-only switch: nothing in the game or host calls it. True makes the store pay.</summary>
		public static void setPaidForTests(bool isPaid) { paid = isPaid; }

		/// <summary>
		/// OnInitialized is called at once and OnInitializeFailed never, whereas Unity initializes
		/// asynchronously and can fail.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Debug.Log("Store: initialized with " + string.Join(", ", builder.products.list.Select(p => p.definition.id)));
			var store = new Store(listener, builder.products);
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener listener;
			public ProductCollection products { get; private set; }
			public Store(IStoreListener l, ProductCollection p) { listener = l; products = p; }

			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			/// <summary>
			/// Nothing is restored and no ProcessPurchase calls follow, unlike Unity, which replays
			/// earlier purchases; the callback always gets true.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback)
			{
				Debug.Log("Store: restore transactions (none)");
				callback(true);
			}

			public void InitiatePurchase(Product product)
			{
				if (!paid)
				{
					Debug.Log("Store: purchase of " + product.definition.id + " declined (unpaid)");
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				string id = "standin." + Guid.NewGuid().ToString("N");
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + id + "\",\"Payload\":\"" + product.definition.id + "\"}";
				issued[product.receipt] = product.definition.id;
				Debug.Log("Store: purchase of " + product.definition.id + " paid, transaction " + id);
				// The returned result is ignored here; in Unity, Pending keeps the purchase open
				// until it is confirmed.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}
