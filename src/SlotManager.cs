/*
 * Manages the power-up slot upgrade level. levels maps each level to a pair of slot limit (-1
 * meaning unlimited) and purchase cost, and buying moves User's stored level one step up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class SlotManager 
{
	#region data
	public const int defaultSlotLevel = 0;
	
	public static Dictionary<int, KeyValuePair<int, int>> levels = new Dictionary<int, KeyValuePair<int, int>>()
	{
		{ 0 , new KeyValuePair<int ,int>(5, 0) } ,
		{ 1 , new KeyValuePair<int ,int>(10, 10000) } ,
		{ 2 , new KeyValuePair<int ,int>(-1, 20000) } ,
	};
	#endregion
	
	public static event Action onPurchase;
	
	#region utils	
	/// <summary>
	/// Clamps at the top level: at level 2, key 3 is missing, so 2 is returned.
	/// </summary>
	public static int nextLevel()
	{
		int next = User.getSlotLevel() + 1;
		
		if (!levels.ContainsKey(next))
		{
			next--;
		}
		
		return next;
	}
	#endregion
	
	#region getter
		
	public static int getSlotLimit()
	{
		// Throws if the stored level is not a key in levels.
		return levels[User.getSlotLevel()].Key;
	}
	
	public static bool isSlotUnlimited()
	{
		return getSlotLimit() == -1;
	}
	#endregion
	
	#region setter - buy
	public static bool nextLevelUnlimited()
	{
		return nextLevelLimit() == -1;
	}
	
	public static int nextLevelCost()
	{
		return levels[nextLevel()].Value;
	}
	
	public static int nextLevelLimit()
	{
		return levels[nextLevel()].Key;
	}
	
	public static void buyNextLevel()
	{
		// At the top level there is nothing left to buy.
		if(nextLevel() == User.getSlotLevel())
			return;
		
		int cost = nextLevelCost();
		
		if(User.getUserMoney() < cost)
		{
			// On low money the handler runs when the modal's OK is clicked, logging the reason and
			// opening the purchase panel.
			ModalPanel.Instance.onClickOk += delegate
			{
				FlurryEvents.Instance.askToBuy(FlurryEvents.whyBuy.lowCredits);
				PurchasePanel.Instance.Show();
			};
			
			ModalPanel.Instance.ShowModal("shop.buy.noCredits", "!");
		}
		else
		{
			// Logged before assignNextLevel, so nextLevelLimit still gives the new level's limit.
			// From level 0 it logs limit 10 and cost 10000.
			FlurryEvents.Instance.PowerUpSlotLevelBought(nextLevelLimit(), cost);
			User.addUserMoney(-cost);
			assignNextLevel();
			if(onPurchase != null)
				onPurchase();
		}
	}
	
	public static void assignNextLevel()
	{
		User.setSlotLevel(nextLevel());
	}
	#endregion
}
