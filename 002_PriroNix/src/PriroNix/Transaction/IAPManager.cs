/*
 * Wraps Unity IAP behind a lazily created singleton that reports store events through callbacks.
 * Initialize must run first: it loads the stored transaction id list, builds the product catalog
 * and starts the asynchronous store setup, which ends in OnInitialized or OnInitializeFailed.
 * PurchaseIAP then starts one purchase at a time, guarded by processingIAP. ProcessPurchase leaves
 * every purchase pending. ConfirmPendingPurchase later records its transaction id, confirms it
 * with the store and returns the receipt JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace PriroNix.Transaction {
	[AddComponentMenu("Engine/Core/IAP Manager")]
	public class IAPManager : IStoreListener {
		private static IAPManager _instance = null;

		/// <summary>
		/// True from InitiatePurchase until ProcessPurchase or OnPurchaseFailed, and while it is
		/// set PurchaseIAP reports ExistingPurchasePending.
		/// </summary>
		public bool processingIAP;

		private OnIAPInitializeSuccess onIAPInitializeSuccess;
		private OnIAPInitializeFailed onIAPInitializeFailed;
		private OnIAPPurchasePending onIAPPurchasePending;
		private OnIAPPurchaseSuccess onIAPPurchaseSuccess;
		private OnIAPPurchaseFailed onIAPPurchaseFailed;
		private OnIAPPurchasePostponed onIAPPurchasePostponed;
        private OnIAPPurchaseValidated onIAPPurchaseValidated;

		private OnIAPRestored onIAPRestored;

		private bool initialized = false;
		private IStoreController storeController = null;
		private string receivedTransactionsKey = "";
		private ReceivedTransactions receivedTransactions;
		/// <summary>
		/// Set by ProcessPurchase and read by ConfirmPendingPurchase for its receipt payload.
		/// </summary>
		private IAPTransaction lastTransaction;
		private ConfigurationBuilder builder;
		private Product currentProduct = null;

		public IAPManager() {
		}

		public static IAPManager Instance {
			get {
				if (_instance == null) {
					_instance = new IAPManager();
				}
				return _instance;
			}
		} 

		private void ReInitialize() {
			UnityPurchasing.Initialize(this, builder);
		}

		public void Initialize(IAPProduct[] products, OnIAPInitializeSuccess inOnIAPInitializeSuccess, OnIAPInitializeFailed inOnIAPInitializeFailed, OnIAPPurchasePending inOnIAPPurchasePending, string googleBillingKey) {
			
			receivedTransactionsKey = "receivedTransactions";
			// A null read means nothing was stored yet, so an empty id list is used.
			receivedTransactions = ADV.Save.GetData<ReceivedTransactions>(receivedTransactionsKey);
			if(receivedTransactions == null) {
				receivedTransactions = new ReceivedTransactions();
				receivedTransactions.data = new List<string>();
			}

			onIAPInitializeSuccess = inOnIAPInitializeSuccess;
			onIAPInitializeFailed = inOnIAPInitializeFailed;
			onIAPPurchasePending = inOnIAPPurchasePending;

			// The catalog is built only on the first call and later calls reuse it, though the
			// Google Play key is set again each time.
			if(builder == null) {
				var module = StandardPurchasingModule.Instance();
				builder = ConfigurationBuilder.Instance(module);


				int len = products.Length;
				for (int i = 0; i < len; i++) {
					IAPProduct product = products[i];
					builder.AddProduct(product.name, product.type);
				}
			}

			IGooglePlayConfiguration googlePlayConfig = builder.Configure<IGooglePlayConfiguration>();
			googlePlayConfig.SetPublicKey(googleBillingKey);
			UnityPurchasing.Initialize(this, builder);
		}

		public void PurchaseIAP(string productID, OnIAPPurchaseSuccess inOnIAPPurchaseSuccess, OnIAPPurchaseFailed inOnIAPPurchaseFailed, OnIAPPurchasePostponed inOnIAPPurchasePostponed, OnIAPPurchaseValidated inOnIAPPurchaseValidated) {
			onIAPPurchaseSuccess = inOnIAPPurchaseSuccess;
			onIAPPurchaseFailed = inOnIAPPurchaseFailed;
			onIAPPurchasePostponed = inOnIAPPurchasePostponed;
            onIAPPurchaseValidated = inOnIAPPurchaseValidated;

			PurchaseFailureReason failReason = PurchaseFailureReason.PurchasingUnavailable;
			bool isSuccess = false;
			// An uninitialized store triggers a new setup attempt, but this request still fails at
			// once with PurchasingUnavailable.
			if (!initialized) {
				ReInitialize();
				failReason = PurchaseFailureReason.PurchasingUnavailable;
			} else if (processingIAP) {
				failReason = PurchaseFailureReason.ExistingPurchasePending;
			} else {
				if (storeController != null) {
					isSuccess = true;
				}
			}

			if (isSuccess) {
				Product product = GetProduct(productID);
				// With no product of that id, no purchase starts and no callback fires.
				if(product != null) {
					processingIAP = true;
					storeController.InitiatePurchase(product);
				}
			} else {
				onIAPPurchaseFailed(productID, failReason);
			}
		}

		public Product GetProduct(string productID) {
			Product result = null;
			// Returns null before OnInitialized has run or when no product id matches.
			if (initialized) {
				Product[] products = storeController.products.all;
				int len = products.Length;
				for (int i = 0; i < len; i++) {
					Product prod = products[i];
					if(prod.definition.id == productID) {
						result = prod;
						break;
					}
				}
			} 
			return result;
		}

		/// <summary>
		/// storeController is null until OnInitialized, so this and GetPrice need the store to be
		/// initialized and the id to exist.
		/// </summary>
		public string GetCurrencyCode(string iapID) {
			return storeController.products.WithID(iapID).metadata.isoCurrencyCode;
		}

		public decimal GetPrice(string iapID) {
			return storeController.products.WithID(iapID).metadata.localizedPrice;
		}

		public void RestorePurchase(OnIAPRestored inOnIAPRestored) {
			// Reports false straight away without asking the store to restore anything.
			onIAPRestored = inOnIAPRestored;
			onIAPRestored(false);
		}

		public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
			storeController = controller;
			initialized = true;
			// Passes every product in the catalog to the success callback.
			onIAPInitializeSuccess(storeController.products.all);
		}

		public void OnInitializeFailed(InitializationFailureReason error) {
			switch (error) {
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				Debug.LogError("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				Debug.LogError("No products available for purchase!");
				break;
			}
			// The failure callback runs for every reason, logged or not.
			onIAPInitializeFailed(error.ToString());
		}

		public IAPReceiptWrapper ConfirmPendingPurchase(string productID) {
			IAPReceiptWrapper result = new IAPReceiptWrapper();
			result.valid = false;
			Product product = GetProduct(productID);
			if(product != null) {
				// Each transaction id is stored once and saved again only when it is new.
				if(!receivedTransactions.data.Contains(product.transactionID)) {
					receivedTransactions.data.Add(product.transactionID);
					ADV.Save.SetData<ReceivedTransactions>(receivedTransactionsKey, receivedTransactions);
				}

				storeController.ConfirmPendingPurchase(product);
				result.product = product;
				// Needs a prior ProcessPurchase, since the receipt comes from lastTransaction
				// rather than from the product found here.
				PriroNix.Tracking.GooglePlayReceiptPayload payload = JsonUtility.FromJson<PriroNix.Tracking.GooglePlayReceiptPayload> (lastTransaction.receiptData.Payload);
				result.receiptData = payload.json;
				result.valid = true;
			}
			return result;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
			if(onIAPPurchaseFailed != null) {
				onIAPPurchaseFailed(product.definition.id, reason);
			}
			// Clearing the flag lets the next PurchaseIAP go ahead.
			processingIAP = false;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
			Product product = e.purchasedProduct;
			ReceiptData receiptData = JsonUtility.FromJson<ReceiptData>(product.receipt);

			lastTransaction = new IAPTransaction(product, 1, receiptData);
			// onIAPPurchaseSuccess is null until PurchaseIAP has run, so purchases the store
			// delivers before that go to the pending callback from Initialize.
			if(onIAPPurchaseSuccess != null) {
				onIAPPurchaseSuccess(lastTransaction);
			} else {
				onIAPPurchasePending(lastTransaction);
			}
			
			ADV.Tracking.TrackAppsflyerIAPValidation(lastTransaction);
			if(onIAPPurchaseValidated != null) {
				string promotionCode = string.Empty;
            	// The validation callback always gets true and an empty promotion code.
            	onIAPPurchaseValidated.Invoke(true, product.definition.id, product.receipt, promotionCode);
			}
			
			processingIAP = false;
			// Pending keeps the purchase unconfirmed at the store until ConfirmPendingPurchase is
			// called for its product.
			return PurchaseProcessingResult.Pending;
		}

		public bool IsInitialized() {
			return initialized;
		}

		private void OnTransactionsRestored(bool success) {
			if(onIAPRestored != null) {
				onIAPRestored(success);
			}
		}

		private void OnPostponedPurchase(Product item) {
			onIAPPurchasePostponed(item.definition.id);
		}
	}
}
