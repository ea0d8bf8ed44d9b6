// Stands in for the iOS StoreKit plug-in's StoreKitManager: the type alone, which the game names (this Android build raises none of its events).
public class StoreKitManager {
}
