/*
 * Describes the store contents for the Soomla store: one gold currency, plus one market-bought
 * currency pack per store-table row that grants that row's gold count. The constructor builds the
 * packs from TableManager's store reader, so that reader must exist before construction. It also
 * rebuilds the shared static category from the packs' item IDs.
 */
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// 상점 재화 및 상품 정의
/// </summary>
public class StoreAssets : IStoreAssets
{
	public const string CURRENCY_ITEM_ID_GOLD	= "currency_gold";

	public static VirtualCurrency	CURRENCY_GOLD		= new VirtualCurrency("Gold", string.Empty, CURRENCY_ITEM_ID_GOLD);

	public static VirtualCategory	GENERAL_CATEGORY	= null;

	private List<VirtualCurrencyPack>	virtualCurrencyPacks	= new List<VirtualCurrencyPack>();

	private List<VirtualGood>			virtualGoods			= new List<VirtualGood>();

	private List<string>				generalCategories		= new List<string>();

	public StoreAssets()
	{
		List<TableStore> tableStores = TableManager.tableReaderStore.list;
		TableStore tableStore = null;
		for (int i = 0; i < tableStores.Count; ++i)
		{
			tableStore = tableStores[i];
			VirtualCurrencyPack pack = new VirtualCurrencyPack(tableStore.ItemName, string.Empty, tableStore.ItemID, tableStore.GoldCount, CURRENCY_ITEM_ID_GOLD,
																new PurchaseWithMarket(tableStore.ProductID, tableStore.GetPrice()));
			virtualCurrencyPacks.Add(pack);
			generalCategories.Add(tableStore.ItemID);
		}

		// Each construction overwrites this static, so GetCategories returns the category built by
		// the latest instance.
		GENERAL_CATEGORY = new VirtualCategory("General", generalCategories);
	}

	public int GetVersion()
	{
		return 2;
	}

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[] { CURRENCY_GOLD };
	}

	public VirtualGood[] GetGoods()
	{
		return virtualGoods.ToArray();
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return virtualCurrencyPacks.ToArray();
	}

	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[] { GENERAL_CATEGORY };
	}
} // class StoreAssets
