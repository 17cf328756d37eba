/// <summary>
/// Buys gold packs from the app store; the gold is credited only when the store reports the purchase paid.
/// </summary>
public class IAPHelper : Singleton<IAPHelper> {

	/// <summary>
	/// Pack SKUs are named prefix_GOLD_gold (see BuyGoldPanel), so the gold count is the middle part.
	/// </summary>
	public void Purchase(string sku) {
		CustomLogger.LogIAP("Purchase " + sku);
		if (!AppStore.Purchase(sku)) {
			CustomLogger.LogIAP("Purchase not paid " + sku);
			return;
		}
		Singleton<GameManager>.Instance.playerManager.AddResource("Gold", int.Parse(sku.Split('_')[1]));
	}
}
