// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with no billing. Initialising answers on a later frame with the products asked for; a purchase fails unless a test sets UnityPurchasing.PurchasesSucceed.
using System;
using System.Collections;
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
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();
		public void Add(string id, params string[] stores)
		{
			foreach (var store in stores) ids.Add(new KeyValuePair<string, string>(store, id));
		}
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public decimal localizedPrice { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public ProductMetadata(string priceString, decimal price, string currencyCode)
		{
			localizedPriceString = priceString;
			localizedPrice = price;
			isoCurrencyCode = currencyCode;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
			availableToPurchase = true;
		}
	}

	public class ProductCollection
	{
		private readonly List<Product> all;
		internal ProductCollection(List<Product> all) { this.all = all; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ConfigurationBuilder
	{
		public HashSet<ProductDefinition> products { get; private set; }
		private ConfigurationBuilder() { products = new HashSet<ProductDefinition>(); }
		public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = id;
			// The first pair's id is used whatever store it names; Unity IAP takes the id listed
			// for the store in use and falls back to the plain id.
			foreach (var pair in storeIDs) { storeId = pair.Value; break; }
			products.RemoveWhere(p => p.id == id);
			products.Add(new ProductDefinition(id, storeId, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Stand-in only, for a test's own call: when true, a purchase is paid and reaches ProcessPurchase; otherwise it fails.
		public static bool PurchasesSucceed;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var defs = builder.products.ToList();
			StandInAnswers.Post(() =>
			{
				if (defs.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
				// Every product gets the same fixed price metadata and stays available to
				// purchase, whereas Unity IAP fills price, currency and availability from the
				// store.
				var products = defs.Select(d => new Product(d, new ProductMetadata("$0.99", 0.99m, "USD"))).ToList();
				listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
			});
		}

		class ExtensionProvider : IExtensionProvider { }

		class StoreController : IStoreController
		{
			private readonly IStoreListener listener;
			private int transactions;
			public ProductCollection products { get; private set; }
			public StoreController(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

			public void InitiatePurchase(Product product)
			{
				StandInAnswers.Post(() =>
				{
					if (product == null || !product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
					if (!PurchasesSucceed) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable); return; }
					string transaction = "standin." + (++transactions);
					product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + transaction + "\",\"Payload\":\"{\\\"productId\\\":\\\"" + product.definition.storeSpecificId + "\\\"}\"}";
					// The returned result is ignored here, so Pending holds nothing open; in Unity
					// IAP a pending purchase is delivered again until it is confirmed.
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}
		}
	}
}
