using UnityEngine;

/// <summary>
/// The page that sells coins.
/// </summary>
public class PurchasePanel : InstantiatedSingleton<PurchasePanel> {

	public bool IsShown;

	public void Show() {
		IsShown = true;
		D.L("PurchasePanel shown");
		FlurryEvents.Instance.PurchasePage();
	}
}
