// Stand-in for the platform app store's in-app purchases (outside service, not rebuilt): no payment can
// be taken here, so every purchase answers unpaid.
using UnityEngine;

public static class AppStore
{
	/// <summary>Test-only switch: a test sets it to make purchases answer paid. Nothing in the game, the
	/// stand-ins or the example host sets it.</summary>
	public static bool paysForTests;

	/// <summary>Buys the product; true when it was paid.</summary>
	public static bool Purchase(string sku)
	{
		Debug.Log("Store: " + sku + (paysForTests ? " paid" : " not paid"));
		return paysForTests;
	}
}
