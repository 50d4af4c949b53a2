/*
 * Static wrapper: the buy call forwards the product identifier to IAPNative; the create and
 * restore calls are empty.
 */
using UnityEngine;

public class IOSIAPPluginUtil
{
	public static void PLCreate(string[] productIdentifiers)
	{
	}

	public static void PLBuy(string productIdentifier)
	{
		IAPNative.Buy(productIdentifier);
	}

	public static void PLRestoreIAP()
	{
	}
}
