/*
 * Holds data for one dropped item: its position, type, coin value and a sort priority derived from
 * the type. One constructor describes a drop by index, with dead-drop and stolen flags, and leaves
 * the type at its default and the priority at None. The other takes a type and coin value and
 * derives the priority. setDropItemType and setCoin keep Priority matched to the type through
 * getSortPriority.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class BriterenDropItem
{
	//----------------------------------------------------
	// Enum.

	public enum SortPriority
	{
		/// <summary>
		/// Priority derived from the drop type. None marks items whose type never passed through
		/// getSortPriority, and Blank is the value for DropItemType.None.
		/// </summary>
		None = 0,
		PlatinumBox,
		MaterialBag,
		JewelleryBox,
		GoldBox,
		RedBox,
		WoodenBox,
		WeaponExperienceBall,
		AccessoryExperienceBall,
		DressExperienceBall,
		GoodsExperienceBall,
		Coin,
		Blank,
	}

	//----------------------------------------------------
	// Constructor.
	public BriterenDropItem(bool isDeadDrop, int index, Vector3 position, bool isStolen)
	{
		// The index constructor leaves mType at its enum default and mIgnoreCoinBuff false.
		IsDeadDrop = isDeadDrop;
		Index = index;
		Position = new Vector3(position.x, position.y, position.z);
		CoinValue = 0;
		Priority = BriterenDropItem.SortPriority.None;
		IsStolen = isStolen;
	}

	public BriterenDropItem(NorvaLix.DropItemType type, Vector3 position, int coinValue, bool ignoreCoinBuff)
	{
		mType = type;
		Position = new Vector3(position.x, position.y, position.z);
		CoinValue = coinValue;
		mIgnoreCoinBuff = ignoreCoinBuff;
		// Drops built from a type get Index -1 and are never dead drops or stolen.
		Index = -1;
		IsDeadDrop = false;
		Priority = getSortPriority(type);
		IsStolen = false;
	}

	//----------------------------------------------------
	// public property.

	public int Index { get; set; }

	public bool IsDeadDrop { get; set; }

	public NorvaLix.DropItemType Type { get { return mType; } }

	public Vector3 Position { get; set; }

	public int CoinValue { get; set; }

	public bool IgnoreCoinBuff { get { return mIgnoreCoinBuff; } }

	public SortPriority Priority { get; set; }

	public bool IsStolen { get; set; }

	//----------------------------------------------------
	// public function.

	public void setDropItemType(NorvaLix.DropItemType type)
	{
		mType = type;
		Priority = getSortPriority(type);
	}

	/// <summary>
	/// Also forces the type to Coin, so calling it on a box drop turns that drop into a coin.
	/// </summary>
	public void setCoin(int coinValue)
	{
		CoinValue = coinValue;
		mType = NorvaLix.DropItemType.Coin;
		Priority = getSortPriority(NorvaLix.DropItemType.Coin);
	}

	/// <summary>
	/// Logs each item's place in the list and its type, for example "[0]-&gt;Coin".
	/// </summary>
	public static void print(List<BriterenDropItem> dropItems)
	{
		int i = 0;
		foreach(BriterenDropItem item in dropItems)
		{
			UnityEngine.Debug.Log("[" + i + "]->" + item.Type);
			++i;
		}
	}

	//----------------------------------------------------
	// private function.

	private SortPriority getSortPriority(NorvaLix.DropItemType type)
	{
		// Types not listed in the switch keep None, the same as drops built with the index
		// constructor.
		SortPriority priority = SortPriority.None;
		switch(type)
		{
		case NorvaLix.DropItemType.PlatinumBox:
			priority = SortPriority.PlatinumBox;
			break;
		case NorvaLix.DropItemType.RagBag:
			priority = SortPriority.MaterialBag;
			break;
		case NorvaLix.DropItemType.JewelBox:
			priority = SortPriority.JewelleryBox;
			break;
		case NorvaLix.DropItemType.GoldBox:
			priority = SortPriority.GoldBox;
			break;
		case NorvaLix.DropItemType.SilverBox:
			priority = SortPriority.RedBox;
			break;
		case NorvaLix.DropItemType.WoodBox:
			priority = SortPriority.WoodenBox;
			break;
		case NorvaLix.DropItemType.ExpWeapon:
			priority = SortPriority.WeaponExperienceBall;
			break;
		case NorvaLix.DropItemType.ExpAcce:
			priority = SortPriority.AccessoryExperienceBall;
			break;
		case NorvaLix.DropItemType.ExpPrincess:
			priority = SortPriority.DressExperienceBall;
			break;
		case NorvaLix.DropItemType.ExpPrincessAcce:
			priority = SortPriority.GoodsExperienceBall;
			break;
		case NorvaLix.DropItemType.Coin:
			priority = SortPriority.Coin;
			break;
		case NorvaLix.DropItemType.None:
			priority = SortPriority.Blank;
			break;
		}
		return priority;
	}

	//----------------------------------------------------
	// variable.	

	private NorvaLix.DropItemType mType;

	/// <summary>
	/// Set only by the typed constructor; nothing else changes it.
	/// </summary>
	private bool mIgnoreCoinBuff;
}
