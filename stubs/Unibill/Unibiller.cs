// Plain stand-in for the Unibill billing plug-in (not the plug-in itself). It reads the item list
// from Resources/BillingItems.json and answers unpaid: nothing is bought and no purchase completes,
// unless a test's own call to SetPaysForTest(true) has set it to pay. The store gives no price.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public enum UnibillState
{
	SUCCESS,
	CRITICAL_ERROR
}

public class PurchasableItem
{
	public string Id { get; set; }
	public string localizedTitle { get; set; }
	public string localizedDescription { get; set; }
	public string localizedPriceString { get { return string.Empty; } }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<bool> onTransactionsRestored;
	public static bool Initialised { get; private set; }
	static List<PurchasableItem> _items = new List<PurchasableItem>();
	static bool _paysForTest;

	/// <summary>Test-side only: makes purchases complete.</summary>
	public static void SetPaysForTest(bool pays)
	{
		_paysForTest = pays;
	}

	/// <summary>Host-side: drops every handler and the paying setting, for a fresh run.</summary>
	public static void Reset()
	{
		onBillerReady = null;
		onPurchaseComplete = null;
		onTransactionsRestored = null;
		_paysForTest = false;
		Initialised = false;
	}

	public static void Initialise()
	{
		TextAsset list = Resources.Load("BillingItems", typeof(TextAsset)) as TextAsset;
		_items = list == null ? new List<PurchasableItem>() : JsonSerializer.Deserialize<List<PurchasableItem>>(list.text);
		Initialised = list != null;
		if (onBillerReady != null)
			onBillerReady(Initialised ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return _items.Find(item => item.Id == id);
	}

	public static void initiatePurchase(string id)
	{
		if (!_paysForTest)
		{
			Console.WriteLine("Billing: " + id + " not bought (the store stand-in answers unpaid)");
			return;
		}
		Console.WriteLine("Billing: " + id + " bought");
		if (onPurchaseComplete != null)
			onPurchaseComplete(GetPurchasableItemById(id));
	}

	public static void restoreTransactions()
	{
		Console.WriteLine("Billing: nothing to restore");
		if (onTransactionsRestored != null)
			onTransactionsRestored(true);
	}
}
