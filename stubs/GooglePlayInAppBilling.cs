// Stand-in for the Google Play billing plug-in (GooglePlayInAppBilling): it answers unpaid; no SKU details, no purchase ever finishes.
using System;
using UnityEngine;

public class GooglePlayInAppBilling : MonoBehaviour
{
	/// <summary>Raised with the SKU of a finished purchase. The stand-in never raises it; only a test's own call may.</summary>
	public Action<string> OnInAppPurchaseFinishedAction;

	/// <summary>Store details (JSON) of the product: always "none", no details are known. Takes the game's product enum.</summary>
	public string GetSkuDetails(Enum sku)
	{
		return "none";
	}

	/// <summary>Starts no purchase.</summary>
	public void InAppBuyItem(string sku)
	{
	}

	/// <summary>Restores no purchase.</summary>
	public void RestorePurchases()
	{
	}
}
