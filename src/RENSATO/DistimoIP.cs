/*
 * Declares an OperationToken type with a private constructor, and a DistimoIP singleton that
 * forwards analytics calls to an Android SDK class over JNI. Awake posts the SDK's initialisation
 * to the Android UI thread, then sets the user id when one exists. The other methods pass their
 * arguments to static SDK methods and return the instance for chaining.
 */
using UnityEngine;

namespace RENSATO
{
	public class OperationToken{
		private OperationToken(){}
		public void Cancel(){}
		public void CancelAfter(int millisecondsDelay){}
		public void Dispose(){}
		public bool IsCancellationRequested{
			get{ return false; }
		}
	}

}

public class DistimoIP : InstantiatedSingleton<DistimoIP> {
	static string applicationKey = "YOUR_DISTIMO_APP_KEY";	
	
	private AndroidJavaClass androidDistimoAgent;
	
	private AndroidJavaClass cls_DistimoAgent {
		get {
			if (androidDistimoAgent == null) {
				androidDistimoAgent = new AndroidJavaClass("com.distimo.sdk.DistimoSDK");
			}
			return androidDistimoAgent;
		}
	}
	
	/// <summary>
	/// Body of the runnable that Awake posts: it initialises the SDK with the current activity and
	/// applicationKey.
	/// </summary>
	void runOnUiThread()
	{
		using(AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject activity = ajc.GetStatic<AndroidJavaObject>("currentActivity")) {
				cls_DistimoAgent.CallStatic("onCreate", activity, applicationKey);
			}
		}		
	}
	
	protected override void Awake() {
		base.Awake();
				
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The delegate is wrapped in an AndroidJavaRunnable, so Android runs it on its UI
				// thread instead of the calling thread.
				activity.Call(
		              "runOnUiThread",
		              new AndroidJavaRunnable(runOnUiThread)
		              );
			}
		}
		
		// A user id of 0 or less counts as no user and is not sent.
		if (User.getUserId() > 0) {
			setUserID(User.getUserId().ToString());
		}
	}
	
	// Registra il click su un banner (?!?)
	public DistimoIP logBannerClick (string publisher) {
		cls_DistimoAgent.CallStatic("onBannerClick", publisher);
		
		return this;
	}
	
	// Invia al server di analytics l'acquisto dei microguadagni (monete)
	public DistimoIP logExternalPurchase(string productID, string currency, double price, int quantity) {
		cls_DistimoAgent.CallStatic("onExternalPurchase", productID, currency, price, quantity);
		
		return this;
	}
	
	public DistimoIP logInAppPurchase (string productID, string formattedPrice, string orderID = null) {
		cls_DistimoAgent.CallStatic("onInAppPurchase", productID, orderID);
		
		return this;
	}
	
	// Invia al server di analytics il tap tapResult per la registrazione dell'utente
	public DistimoIP logUserRegistered () {
		cls_DistimoAgent.CallStatic("onUserRegistered");

		return this;
	}
	
	public DistimoIP openAppLink (string applinkHandle, string campaignHandle) {
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// Needs the current activity, obtained as in Awake.
				cls_DistimoAgent.CallStatic("openAppLink", applinkHandle, campaignHandle, activity);
			}
		}		
		
		return this;
	}
	
	public DistimoIP setUserID (string userID) {
		cls_DistimoAgent.CallStatic("setUserID", userID);
		
		return this;
	}	
}
