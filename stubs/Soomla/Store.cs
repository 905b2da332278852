// Stands in for the Soomla Store billing plug-in: no market is reachable, so every market purchase answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string ItemId;

		/// <summary>
		/// Name and description are dropped here, while Soomla's items keep them.
		/// </summary>
		protected VirtualItem(string name, string description, string itemId) { ItemId = itemId; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		protected PurchasableVirtualItem(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		/// <summary>
		/// The amount, currency id and purchase type are dropped, so nothing here ever credits
		/// currency to a balance.
		/// </summary>
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId) { }
	}

	public class VirtualCategory
	{
		public VirtualCategory(string name, List<string> goodItemIds) { }
	}

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType
	{
		public PurchaseWithMarket(string productId, double price) { }
	}

	public static class StoreEvents
	{
		public static Action OnSoomlaStoreInitialized;
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
	}

	public static class SoomlaStore
	{
		internal static Dictionary<string, VirtualItem> items;

		public static bool Initialized { get { return items != null; } }

		public static bool Initialize(IStoreAssets storeAssets)
		{
			if (Initialized) return false;
			items = storeAssets.GetCurrencies().Concat<VirtualItem>(storeAssets.GetCurrencyPacks()).Concat(storeAssets.GetGoods()).ToDictionary(i => i.ItemId);
			if (StoreEvents.OnSoomlaStoreInitialized != null) StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		// The billing service runs in the market app, which is not here.
		public static void StartIabServiceInBg() { }

		public static void StopIabServiceInBg() { }
	}

	public static class StoreInventory
	{
		// Only a test sets this: it answers a market purchase with the receipt payload, or null for unpaid.
		public static Func<PurchasableVirtualItem, Dictionary<string, string>> Market;

		public static void BuyItem(string itemId)
		{
			if (SoomlaStore.items == null || !SoomlaStore.items.TryGetValue(itemId, out VirtualItem found) || !(found is PurchasableVirtualItem item))
				throw new KeyNotFoundException("No purchasable item " + itemId);
			Dictionary<string, string> payload = Market != null ? Market(item) : null;
			EngineHost.Post(() =>
			{
				if (payload == null) { if (StoreEvents.OnMarketPurchaseCancelled != null) StoreEvents.OnMarketPurchaseCancelled(item); }
				else if (StoreEvents.OnMarketPurchase != null) StoreEvents.OnMarketPurchase(item, payload.TryGetValue("purchaseToken", out string token) ? token : null, payload);
			});
		}
	}
}
