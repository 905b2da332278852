/*
 * Store product row with a price chosen by language and an int lifetime flag.
 */
using UnityEngine;
public class TableStore
{
	public string ItemID;
	public string ProductID;
	public string ItemName;
	public string IconName;
	public int GoldCount;
	public int Bonus;
	public double PriceWon;
	public double PriceDollar;
	public int LifeTimeItem;
	public int Stat;

	public double GetPrice()
	{
		// Korean gets PriceWon; every other language, including unhandled ones, gets PriceDollar.
		if (LocalInfo.language == SystemLanguage.Korean) {
			return PriceWon;
		}

		return PriceDollar;
	}

	public bool IsLifeTimeItem()
	{
		// Only the value 1 counts as lifetime; 0, 2 or any other value gives false.
		return (LifeTimeItem == 1) ? true : false;
	}
}
