public enum NonConsumablePurchase {
	noAds
}
