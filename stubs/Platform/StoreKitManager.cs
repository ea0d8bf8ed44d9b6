// Stands in for the iOS StoreKit plug-in's StoreKitManager: its static events, declared only (this Android build never raises them).
using System;

public class StoreKitManager {
	public static event Action<string> productListReceivedEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<string> restoreTransactionsFailedEvent;
	public static event Action<string> purchaseSuccessfulEvent;
	public static event Action restoreTransactionsFinishedEvent;
	public static event Action receiptValidationSuccessfulEvent;
	public static event Action<string> receiptValidationRawResponseReceivedEvent;
	public static event Action<string> productPurchaseAwaitingConfirmationEvent;
	public static event Action<string> paymentQueueUpdatedDownloadsEvent;
}
