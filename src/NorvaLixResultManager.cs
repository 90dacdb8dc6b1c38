/*
 * Builds the data behind the battle result screen. initialize copies the player's name, level, exp
 * and gold, plus the four equipped items' level, exp, max exp and pooled exp, from the status
 * managers. It then walks the battle data to fill one exp queue per equipment slot and queues per
 * treasure rank, and counts the treasure boxes. Callers read these through
 * getResultQueue/getTreasureQueue and consume entries with haveResult and haveTreasure. Those
 * update item exp and player exp and record entries in getItemArray and treasureArray. comit
 * empties all queues and lists for the next result. Instance lazily finds and caches the scene's
 * single manager.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One drop entry; itemID holds the item id or, for drops whose id came out as 0, stageExp.
/// isNewItem stays false until haveTreasure sets it.
/// </summary>
public struct ST_BATTLE_RESULT_ITEM_DATA
{
	public int enemyIndex;
	public int itemIndex;
	public int itemID;
	public bool isNewItem;
	public NorvaLix.DropItemType dropItemtype;

	public ST_BATTLE_RESULT_ITEM_DATA(int enemyIndex_, int itemIndex_, int data_, NorvaLix.DropItemType type_)
	{
		enemyIndex = enemyIndex_;
		itemIndex = itemIndex_;
		itemID = data_;
		isNewItem = false;
		dropItemtype = type_;
	}
}

public class NorvaLixResultManager : MonoBehaviour
{
	/// <summary>
	/// Cached by the Instance getter after the first successful FindObjectOfType.
	/// </summary>
	private static NorvaLixResultManager instance = null;
	/// <summary>
	/// These defaults are kept until initialize overwrites them.
	/// </summary>
	private string userName = "userName failed!!";
	private string titleName = "titleName failed!!";
	private int userJob = 0;	
	private int userLevel = 1;
	private int userExp = 55;
	private int userMaxExp = 100;
	private long userCoin = 300;
	private int stageLevelId = 10101;
	private int stageExp = 10;

	/// <summary>
	/// Index 0 is weapon, 1 accessory, 2 prince, 3 prince accessory, matching the fill order in
	/// initialize and the queue order in getResultQueue.
	/// </summary>
	private int[] itemIds = new int[] {10100, 970000, 980000, 980000};
	private int[] exps = new[] {50, 100, 200, 400};
	private int[] maxExps = new int[] {100, 200, 300, 400};
	private int[] levels = new[] {1, 2, 3, 4};
	private int[] bankCount = new[] {1, 2, 3, 4};

	/// <summary>
	/// Per-slot exp queues; their total count drives getResultCoin.
	/// </summary>
	private Queue weaponQueue = new Queue();
	private Queue acceQueue = new Queue();
	private Queue princeQueue = new Queue();
	private Queue princeAcceQueue = new Queue();

	/// <summary>
	/// Treasure queues by rank; rainbowQueue is shared by several box kinds, which getTreasureArray
	/// separates again by dropItemtype.
	/// </summary>
	private Queue cheapQueue = new Queue();
	private Queue normalQueue = new Queue();
	private Queue richQueue = new Queue();
	private Queue rainbowQueue = new Queue();

	public int expToCoinRate = 10;
	public int cheapToCoinRate = 100;
	public int normalToCoinRate = 200;
	public int richToCoinRate = 500;
	public int rainbowToCoinRate = 500;
	public int thiefToCoinRate = 500;

	/// <summary>
	/// getItemArray receives every consumed entry; treasureArray only receives treasures taken
	/// through haveTreasure, and isNewItem checks it for duplicates.
	/// </summary>
	public ArrayList getItemArray = new ArrayList();
	public ArrayList treasureArray = new ArrayList();
	public int treasureBoxCount = 0;

	public bool isMovedTreasure = false;

	public bool noNetwork = false;

	public string UserName { get { return userName; } }
	public string TitleName { get { return titleName; } }
	public int UserJob { get { return userJob; } }
	public int UserLevel { get { return userLevel; } }
	public int UserExp { get { return userExp; } }
	public int UserMaxExp { get { return userMaxExp; } }
	public long UserCoin { get { return userCoin; } }
	public int StageLevelId { get { return stageLevelId;} }
	public int StageExp { get { return stageExp; } }

	public void initialize ()
	{
		GoeUserStatusManager userManager = GoeUserStatusManager.Instance;
		userName = userManager.getUserName();
		titleName = userManager.GetTitleName();
		userJob = userManager.GetJobID();
		userLevel = userManager.GetLevel();
		userExp = userManager.GetExp();
		// Must come after userLevel is set, because setMaxExp looks up the table row for that
		// level.
		setMaxExp();
		userCoin = userManager.GetGold();

		NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;

		//武器
		int weaponItemId = userManager.GetWeaponItemId();
		itemIds[0] = weaponItemId;
		levels[0] = getItemLevel(weaponItemId);
		exps[0] = getItemExp(weaponItemId);
		maxExps[0] = getItemMaxExp(weaponItemId);
        // Pooled exp per slot comes straight from the battle data's poolEXP, using the same 0..3
        // slot order.
        bankCount[0] = data.poolEXP[0];

		//装飾品
		int acceItemId = userManager.GetAcceItemId();
		itemIds[1] = acceItemId;
		levels[1] = getItemLevel(acceItemId);
		exps[1] = getItemExp(acceItemId);
		maxExps[1] = getItemMaxExp(acceItemId);
        bankCount[1] = data.poolEXP[1];

		//王子ウェポン
		int princeItemId = userManager.GetPrincessItemId(); 
		itemIds[2] = princeItemId;
		levels[2] = getItemLevel(princeItemId);
		exps[2] = getItemExp(princeItemId);
		maxExps[2] = getItemMaxExp(princeItemId);
        bankCount[2] = data.poolEXP[2];

        // 王子装飾品
        int princecceItemId = userManager.GetPrincessAcceItemId(0);
		itemIds[3] = princecceItemId;
		levels[3] = getItemLevel(princecceItemId);
		exps[3] = getItemExp(princecceItemId);
		maxExps[3] = getItemMaxExp(princecceItemId);
		bankCount[3] = data.poolEXP[3];

		NorvaLixData2 battleData = GoeDynamicStatusManager.Instance.BattleData;
		// Stage id times 100 plus stage level; for example stage 101 at level 1 gives 10101.
		stageLevelId = GoeDynamicStatusManager.Instance.SelectStageID * 100 + GoeDynamicStatusManager.Instance.SelectStageLV;
		stageExp = battleData.GetStageExpValue();

		treasureBoxCount = 0;

		//お宝獲得みたいな便利なArrayList使わずに、独自に管理。なぜなら、お宝獲得リストができ終わって
		//から、ランクデータを見ないと何が出るかがわからないから。
		setItemQueue();
	}

	private void setItemQueue ()
	{
		// Reset so repeated calls do not add to an old count.
		treasureBoxCount = 0;
		NorvaLixData2 data = GoeDynamicStatusManager.Instance.BattleData;
		foreach (NorvaLixWaveData wave in data.waveDatas)
		{
			EnemyPopInfo2[] enemys = wave.enemyPops;
			// Assumes every wave has at least 10 enemyPops and every enemy at least 56 getinfo and
			// dropinfo entries.
			for (int i = 0;i < 10;i++)
			{
				EnemyPopInfo2 enemy = enemys[i];
				int[] dropInfo = enemy.dropinfo;
				byte[] getInfo = enemy.getinfo;
			
				for (int j = 0; j < 56; j++)
				{
					byte check = getInfo[j];
					// A nonzero getinfo byte marks that slot's drop as obtained; its id is read
					// from dropinfo at the same index.
					if (check > 0)
					{
						int dropId = dropInfo[j];
						int kind = 0;
						int itemId = 0;
						GoeDynamicStatusManager.Instance.DivideDropItemKindAndId(dropId, out kind, out itemId);
						// Drops with no item id store stageExp in itemID instead.
						if (itemId == 0)
						{
							itemId = stageExp;
						}

						// Indexed by kind: kind 1 goes to weaponQueue, 2 to acceQueue, 3 to
						// princeQueue, 8 to princeAcceQueue, 5 to 7 to the cheap/normal/rich
						// queues, and 9 to 13 to rainbowQueue; kinds 0 and 4 are not queued.
						Queue[] queues = new []{null, weaponQueue, acceQueue, princeQueue, null, cheapQueue, normalQueue, richQueue, princeAcceQueue, rainbowQueue, rainbowQueue, rainbowQueue, rainbowQueue, rainbowQueue};

						// Box kinds add to treasureBoxCount whether or not they are queued below.
						switch (kind)
						{
						case (int)NorvaLix.DropItemType.WoodBox:
						case (int)NorvaLix.DropItemType.SilverBox:
						case (int)NorvaLix.DropItemType.GoldBox:
						case (int)NorvaLix.DropItemType.RainbowBox:
						case (int)NorvaLix.DropItemType.ThiefBox:
						case (int)NorvaLix.DropItemType.JewelBox:
						case (int)NorvaLix.DropItemType.RagBag:
						case (int)NorvaLix.DropItemType.PlatinumBox:
							treasureBoxCount++;
							break;
						}
						Queue q = queues[kind];
						if (q != null)
						{
							q.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(i, j, itemId, (NorvaLix.DropItemType)kind));
						}
					}
				}
			}
		}

		//ギャンブルガールズスロットの結果を取得
		if (0 < GoeDynamicStatusManager.Instance.BattleData.IndexGamblerSlot && null != GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot)
		{
			// Element 0 of the slot summary is the number of result boxes drawn from
			// gamblerDropInfo.
			int num = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot[0];//リザルトで使う宝箱
			int[] gamblerDropInfo = GoeDynamicStatusManager.Instance.BattleData.gamblerDropInfo;
			if (null != gamblerDropInfo)
			{
				for (int i=0; i<num; i++)
				{
					int dropIndex = i;
					// Wraps the index back into the array; with Length 3 and i = 7, 7 becomes 4,
					// then 1.
					while (gamblerDropInfo.Length <= dropIndex && 0 != gamblerDropInfo.Length)
					{
						dropIndex -= gamblerDropInfo.Length;
					}
					int gamblerDropId = gamblerDropInfo[dropIndex];
					int kind = 0;
					int itemId = 0;
					GoeDynamicStatusManager.Instance.DivideDropItemKindAndId(gamblerDropId, out kind, out itemId);
					// Only GoldBox results go into richQueue, but treasureBoxCount below grows by
					// the whole num.
					if (kind == (int)NorvaLix.DropItemType.GoldBox)
					{
						richQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, itemId, NorvaLix.DropItemType.GoldBox));
					}
				}

				treasureBoxCount += num;
			}

			int numEx = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot[1];//銀枠スキル（A）で使う宝箱
			int[] gamblerDropInfoEX = GoeDynamicStatusManager.Instance.BattleData.gamblerDropInfoEX;
			if (null != gamblerDropInfoEX)
			{
				for (int i=0; i<numEx; i++)
				{
					int dropIndex = i;
					while (gamblerDropInfoEX.Length <= dropIndex && 0 != gamblerDropInfoEX.Length)
					{
						dropIndex -= gamblerDropInfoEX.Length;
					}
					int gamblerDropId = gamblerDropInfoEX[dropIndex];
					int kind = 0;
					int itemId = 0;
					GoeDynamicStatusManager.Instance.DivideDropItemKindAndId(gamblerDropId, out kind, out itemId);
					// Every EX entry is queued into richQueue with type GoldBox, whatever kind its
					// id split into.
					richQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, itemId, NorvaLix.DropItemType.GoldBox));
				}

				treasureBoxCount += numEx;
			}

			//XPが付く場合はストックに追加
			int xpWeaponNum    = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot[2];//装備品（武器）XP増加
			for (int i=0; i<xpWeaponNum; i++)
			{
				weaponQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, stageExp, NorvaLix.DropItemType.ExpWeapon));
			}

			int xpPrincessNum  = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot[3];//王子装備品（武器）XP増加
			for (int i=0; i<xpPrincessNum; i++)
			{
				princeQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, stageExp, NorvaLix.DropItemType.ExpPrincess));
			}
			int xpAcceNum      = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot[4];//装備品（装飾品）XP増加
			for (int i=0; i<xpAcceNum; i++)
			{
				acceQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, stageExp, NorvaLix.DropItemType.ExpAcce));
			}
			int xpPrincessAcceNum = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot[5];//王子装備品（装飾品）XP増加
			for (int i=0; i<xpPrincessAcceNum; i++)
			{
				princeAcceQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, stageExp, NorvaLix.DropItemType.ExpPrincessAcce));
			}
		}


		// ギャルフォルスの結果から宝箱のキューを再セットアップ
		SetItemQueueForGamblerGirls(this.rainbowQueue, this.normalQueue, this.cheapQueue);
	}

	/// <summary>
	/// 宝箱のキューに、ギャルフォルスの結果から得たキューを再セットアップする
	/// </summary>
	/// <param name="rainbowQueue"></param>
	/// <param name="normalQueue"></param>
	/// <param name="cheapQueue"></param>
	private void SetItemQueueForGamblerGirls(Queue rainbowQueue, Queue normalQueue, Queue cheapQueue)
	{
		// Runs only when a gambler girls lot result exists (LotResultIndex above 0).
		if (   null != GoeDynamicStatusManager.Instance
		    && null != GoeDynamicStatusManager.Instance.BattleData
		    && GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.LotResultIndex > 0)
		{

			var dropItemDatas = GoeDynamicStatusManager.Instance.BattleData.GamblerGirlsSlotData.GetAllDropItemDatas();
			if (   null != dropItemDatas
			    && dropItemDatas.Count > 0)
			{
				for (int i = 0; i < dropItemDatas.Count; ++i)
				{
					// PlatinumBox goes to rainbowQueue, SilverBox to normalQueue and WoodBox to
					// cheapQueue; any other type is not queued.
					switch (dropItemDatas[i].Type)
					{
						case NorvaLix.DropItemType.PlatinumBox:
							rainbowQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, dropItemDatas[i].ItemId, dropItemDatas[i].Type));
							break;

						case NorvaLix.DropItemType.SilverBox:
							normalQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, dropItemDatas[i].ItemId, dropItemDatas[i].Type));
							break;

						case NorvaLix.DropItemType.WoodBox:
							cheapQueue.Enqueue(new ST_BATTLE_RESULT_ITEM_DATA(0, 0, dropItemDatas[i].ItemId, dropItemDatas[i].Type));
							break;

						default:
							// ギャルフォルスの結果から得た宝箱以外が来たのでとりあえず無視する
							break;
					}
				}

				// ギャルフォルスの結果から得たキューをセットしたらその分宝箱の数を追加する必要があると思われるので加算する
				this.treasureBoxCount += dropItemDatas.Count;
			}
		}
	}

	/// <summary>
	/// Empties every queue and list and clears isMovedTreasure; treasureBoxCount is left for
	/// initialize to reset.
	/// </summary>
	public void comit ()
	{
		weaponQueue.Clear();
		acceQueue.Clear();
		princeQueue.Clear();
		princeAcceQueue.Clear();

		cheapQueue.Clear();
		normalQueue.Clear();
		richQueue.Clear();
		rainbowQueue.Clear();

		getItemArray.Clear();
		treasureArray.Clear();

		isMovedTreasure = false;
	}

	/// <summary>
	/// Returns false for ids of 0 or less, ids missing from itemdatas, material items, items
	/// already in the inventory, and ids already in treasureArray.
	/// </summary>
	public bool isNewItem (int itemId)
	{
		if (!isActiveItemId(itemId))
		{
			return false;
		}

		//DB存在チェック
		if (!GoeDataTableManager.Instance.ContainsId("itemdatas", itemId))
		{
			return false;
		}

		//素材はスルー
		int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "category");
		if (category == 96) //ITEMCATEGORYが96は素材
		{
			return false;
		}

		GoeUserStatusManager uscManager = GoeUserStatusManager.Instance;
		//DBにすでに存在するアイテムもスルー
		GoeInventoryInfo info = uscManager.GetItemInfo(itemId);
		if (info != null)
		{
			return false;
		}

		//配布された時点で、お宝獲得リストに含まれるアイテムもスルー
		for (int i = 0; i < treasureArray.Count; i++)
		{
			ST_BATTLE_RESULT_ITEM_DATA itemData = (ST_BATTLE_RESULT_ITEM_DATA)treasureArray[i];
			if (itemData.itemID == itemId)
			{
				return false;
			}
		}
		
		return true;
	}

	public int getExpCoinValue ()
	{
		return expToCoinRate;
	}

	public int getResultCoin ()
	{
		// For example, 3 queued entries with stageExp 10 and expToCoinRate 10 give 3 × 10 × 10 =
		// 300.
		return (weaponQueue.Count + acceQueue.Count + princeQueue.Count + princeAcceQueue.Count) * stageExp * expToCoinRate;
	}

	public int getItemId (QuataTec.ResultType type)
	{
		return itemIds[(int)type];
	}

	public int getItemIconId (QuataTec.ResultType type)
	{	
		// When the table's icon column is 0, the item id itself is used as the icon id.
		int itemId = itemIds[(int)type];
		int icon = 0;
		icon = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", itemId, "icon");
		if(icon == 0)
		{
			icon = itemId;
		}
		return icon;
	}

	public int getLevel (QuataTec.ResultType type)
	{
		return levels[(int)type];
	}

	public int getExp (QuataTec.ResultType type)
	{
		return exps[(int)type];
	}

	public int getMaxExp (QuataTec.ResultType type)
	{
		return maxExps[(int)type];
	}

	public int getBankCount (QuataTec.ResultType type)
	{
		return bankCount[(int)type];
	}

	public Queue getResultQueue (QuataTec.ResultType type)
	{
		// A new array is built on each call; the cast type picks slot 0 to 3.
		Queue[] queues = new Queue[] {weaponQueue, acceQueue, princeQueue, princeAcceQueue};
		return queues[(int)type];
	}

	public ArrayList getResultArray (QuataTec.ResultType type)
	{
		Queue q = getResultQueue(type);
		ArrayList list = new ArrayList();
		IEnumerator enumerator = q.GetEnumerator();
		while (enumerator.MoveNext())
		{
			ST_BATTLE_RESULT_ITEM_DATA itemData = (ST_BATTLE_RESULT_ITEM_DATA)enumerator.Current;
			list.Add(itemData.itemID);
		}
		return list;
	}

	public Queue getTreasureQueue (QuataTec.TreasureType type)
	{
		// Indices 0 to 2 map to the cheap, normal and rich queues; indices 3 to 7 all map to
		// rainbowQueue.
		Queue[] queues = new Queue[] {cheapQueue, normalQueue, richQueue, rainbowQueue, rainbowQueue,rainbowQueue,rainbowQueue,rainbowQueue};
		return queues[(int)type];
	}

	public ArrayList getTreasureArray (QuataTec.TreasureType type)
	{
		Queue q = getTreasureQueue(type);
		ArrayList list = new ArrayList();
		IEnumerator enumerator = q.GetEnumerator();
		while (enumerator.MoveNext())
		{
			ST_BATTLE_RESULT_ITEM_DATA itemData = (ST_BATTLE_RESULT_ITEM_DATA)enumerator.Current;
			//　箱種別がtypeと同じ場合のみ、配列にセットする
			switch (itemData.dropItemtype)
			{
				case NorvaLix.DropItemType.WoodBox:
				case NorvaLix.DropItemType.SilverBox:
				case NorvaLix.DropItemType.GoldBox:
					break;

				case NorvaLix.DropItemType.RainbowBox:
					if (type == QuataTec.TreasureType.rainbow)
					{
						break;
					}
					continue;

				case NorvaLix.DropItemType.ThiefBox:
					if (type == QuataTec.TreasureType.thief)
					{
						break;
					}
					continue;

				case NorvaLix.DropItemType.JewelBox:
					if (type == QuataTec.TreasureType.jewel)
					{
						break;
					}
					continue;

				case NorvaLix.DropItemType.RagBag:
					if (type == QuataTec.TreasureType.ragBag)
					{
						break;
					}
					continue;

				case NorvaLix.DropItemType.PlatinumBox:
					if (type == QuataTec.TreasureType.platinum)
					{
						break;
					}
					continue;

				default:
					break;
			}

			list.Add(itemData);
		}

		return list;
	}

	public void haveResult (QuataTec.ResultType type)
	{
		Queue q = getResultQueue(type);
		// An empty queue is a no-op.
		if (q.Count > 0)
		{
			ST_BATTLE_RESULT_ITEM_DATA itemData = (ST_BATTLE_RESULT_ITEM_DATA)q.Dequeue();
			exps[(int)type] += stageExp;
			// Item exp is capped at its max; for example 90 + 20 with a max of 100 becomes 100.
			if (exps[(int)type] > maxExps[(int)type])
			{
				exps[(int)type] = maxExps[(int)type];
			}

			// The player receives stageExp for every consumed entry, even when the item exp was
			// capped.
			addPlayerExp(stageExp);
			getItemArray.Add(itemData);
		}
	}

	public bool haveTreasure (QuataTec.TreasureType type, int itemID)
	{
		//今回の戦いで拾えない種類ならfalse
		if (type == QuataTec.TreasureType.none)
		{
			return false;
		}

		Queue q = getTreasureQueue(type);
		bool ret = false;
		if (q.Count > 0)
		{
			bool find = false;
			// Entries with another id are rotated to the back, so the queue order changes until
			// the first matching entry is dequeued.
			while (!find)
			{
				ST_BATTLE_RESULT_ITEM_DATA itemData = (ST_BATTLE_RESULT_ITEM_DATA)q.Dequeue();
				//アイテムIDが違ったらもう一回
				if (itemData.itemID != itemID)
				{
					q.Enqueue(itemData);
					continue;
				}

				find = true;
				// isNewItem runs before the entry is added to treasureArray, so only the first
				// entry with a given id is flagged new.
				ret = isNewItem(itemData.itemID);
				itemData.isNewItem = ret;
				getItemArray.Add(itemData); //結果アイテム画面表示の表示制御処理をするために使う。
				treasureArray.Add(itemData); //こちらはお宝獲得画面に表示。
			}
		}
		return ret;
	}

	private GoeDataTableManager getDataTableManager ()
	{
		return GoeDataTableManager.Instance;
	}

	private void setMaxExp ()
	{
		// The max comes from the levelups row for the current userLevel, column exp_ball_0.
		userMaxExp = getDataTableManager().GetIntFromLabel("levelups", userLevel, "exp_ball_0");
	}

	private GoeInventoryInfo getUserStatusManagerItemInfo(int itemId)
	{
		if(!isActiveItemId(itemId))
		{
			return null;
		}
		
		GoeUserStatusManager uscManager = GoeUserStatusManager.Instance;
		GoeInventoryInfo info = uscManager.GetItemInfo(itemId);
		
		return info;
	}

	private int getItemLevel (int itemId)
	{
		if (!isActiveItemId(itemId))
		{
			return 0;
		}
		
		GoeInventoryInfo info = getUserStatusManagerItemInfo(itemId);
		if (info == null)
		{
			return 0;
		}
		
		return info.itemLevel;
	}

	private int getItemExp (int itemId)
	{
		if (!isActiveItemId(itemId))
		{
			return 0;
		}

		GoeInventoryInfo info = getUserStatusManagerItemInfo(itemId);
		if (info == null)
		{
			return 0;
		}

		return getUserStatusManagerItemInfo(itemId).itemExp;
	}

	private int getItemMaxExp (int itemId)
	{
		if (!isActiveItemId(itemId))
		{
			return 0;
		}

		int level = getItemLevel(itemId);
		// Level 3 reads column expball_lv3; an item not in the inventory has level 0 and reads
		// expball_lv0.
		string maxLevelLabel = "expball_lv" + level.ToString();

		return getDataTableManager().GetIntFromLabel("itemdatas", itemId, maxLevelLabel);
	}

	private void addPlayerExp (int exp)
	{
		userExp += exp;
		// Overflow carries into the next level; for example userExp 90, max 100 and +25 gives 115.
		// Level goes up, userExp resets to 0, and the remaining 15 is added again against the new
		// max.
		if (userExp >= userMaxExp)
		{
			int nextExp = userExp - userMaxExp;
			userExp = 0;
			userLevel++;
			setMaxExp();

			if (nextExp > 0)
			{
				addPlayerExp(nextExp);
			}
		}
	}

	public bool isActiveItemId (int itemId)
	{
		//挙動不審になる可能性があるので０以下なら操作できないようにしておく
		if(itemId <= 0)
		{
			return false;
		}
		
		return true;
	}
	
	public static NorvaLixResultManager Instance
	{
		get
		{
			// Returns null outside play mode, so editor-time callers get no instance.
			if (!Application.isPlaying)
			{
				return null;
			}
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(NorvaLixResultManager)) as NorvaLixResultManager;
			}
			return instance;
		}
	}
}
