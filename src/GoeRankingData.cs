/*
 * Parses server responses held in Hashtables into three data holders: one player's status with
 * equipment, a coin ranking list, and a limited-period ranking list. Each holder starts invalid
 * from its constructor and becomes valid only through its Save method, which checks for required
 * keys before copying values. The two ranking holders keep a reference to the response's ArrayList
 * instead of copying it. They append a row for the local player when that player's friend code is
 * missing from the list. Their UpdateSelfData methods later rewrite that player's row in place
 * from GoeUserStatusManager.Instance.
 */
using System.Collections;

/// <summary>
/// Holds one player's status and six equipment slots; IsValid reports whether the last
/// SaveUserStatusData found every required key.
/// </summary>
public class UserStatusData
{
	//----------------------------------
	//	定数
	//----------------------------------
	//----------------------------------
	//	変数
	//----------------------------------
	public int stat;		//ステータス処理結果
	public int friendCd;	//フレンドコード
	public string user_name;
	public int title_name_id;//年間称号
	//キャラデータ
	public int chara_level;	//キャラ レベル
	public int chara_job;	//プレイヤー自身のジョブ
	public int chara_atk;	//キャラ 攻撃力
	public int chara_hp;	//キャラ 体力
	public int chara_exp;	//キャラ 経験値
	public int skill_lv;	//ブレイクスキルのレベル
	//装備品情報(武器,鎧,王女,王女アクセサリー1,2)
	//装備していない場合は、 item_idが0と取得キレます。
	public StatusItemInfo chara_weapon;
	public StatusItemInfo chara_acce;
	public StatusItemInfo chara_princess;
	public StatusItemInfo chara_princess_accse_1;
	public StatusItemInfo chara_princess_accse_2;
	public StatusItemInfo chara_supporter;
	public int SupporterAtk;
	public int SupportetHP;
	
	//装備品情報
	//装備していない場合は、 item_idが0と取得キレます。
	public struct StatusItemInfo
	{
		/// <summary>
		/// A zero item_id marks an empty slot, per the comment above; item_gage is only read for
		/// the supporter slot.
		/// </summary>
		public int item_id;
		public int item_level;
		public int item_num;
		public int item_exp;
		public int master_flg;
		public int item_gage; //サポーター専用
	}
	
	//実施形式
	//non static
	//----------------------------------
	//	構築
	//----------------------------------
	public UserStatusData()
	{
		// SaveUserStatusData never writes friendCd, so it keeps this -1.
		friendCd = -1;
		
		isValid = false;
	}
	
	//----------------------------------
	//	生成補助とクリア
	//----------------------------------
	//表示用データを登録する
	public void SaveUserStatusData(ref Hashtable _ht)
	{
		// A missing required key clears isOk but parsing goes on, so every key that is present is
		// still copied even when the result ends up invalid.
		bool isOk = true;
		// Values are unboxed with (int) casts, so a value boxed as another type, such as long,
		// throws InvalidCastException instead of clearing isOk.
		if (_ht.ContainsKey("stat")) stat = (int)_ht["stat"];
		else isOk = false;
		
		if (_ht.ContainsKey("user_name")) user_name = (string)_ht["user_name"];
		else isOk = false;
		if (_ht.ContainsKey("title_name_id")) title_name_id = (int)_ht["title_name_id"];
		else isOk = false;
		
		if (_ht.ContainsKey("chara_level")) chara_level = (int)_ht["chara_level"];
		else isOk = false;
		if (_ht.ContainsKey("chara_job")) chara_job = (int)_ht["chara_job"];
		else isOk = false;

		if (_ht.ContainsKey("chara_atk")) chara_atk = (int)_ht["chara_atk"];
		else isOk = false;
		if (_ht.ContainsKey("chara_hp")) chara_hp = (int)_ht["chara_hp"];
		else isOk = false;
		if (_ht.ContainsKey("chara_exp")) chara_exp = (int)_ht["chara_exp"];
		else isOk = false;
		if (_ht.ContainsKey("skill_lv")) skill_lv = (int)_ht["skill_lv"];
		else isOk = false;
		if (_ht.ContainsKey("chara_weapon"))
		{
			Hashtable ht = (Hashtable)(_ht["chara_weapon"]);
			// A slot table needs all five keys. If one is missing, none of the slot's fields are
			// written, so the slot keeps its earlier values, and the whole result is marked
			// invalid.
			if (ht.Contains("item_id") && ht.Contains("item_level") && ht.Contains("item_num") && ht.Contains("item_exp") && ht.Contains("master_flg"))
			{
				chara_weapon.item_id = (int)ht["item_id"];
				chara_weapon.item_level = (int)ht["item_level"];
				chara_weapon.item_num = (int)ht["item_num"];
				chara_weapon.item_exp = (int)ht["item_exp"];
				chara_weapon.master_flg = (int)ht["master_flg"];
			}
			else
			{
				isOk = false;
			}
		}
		else isOk = false;
		if (_ht.ContainsKey("chara_acce"))
		{
			Hashtable ht = (Hashtable)(_ht["chara_acce"]);
			if (ht.Contains("item_id") && ht.Contains("item_level") && ht.Contains("item_num") && ht.Contains("item_exp") && ht.Contains("master_flg"))
			{
				chara_acce.item_id = (int)ht["item_id"];
				chara_acce.item_level = (int)ht["item_level"];
				chara_acce.item_num = (int)ht["item_num"];
				chara_acce.item_exp = (int)ht["item_exp"];
				chara_acce.master_flg = (int)ht["master_flg"];
			}
			else
			{
				isOk = false;
			}
				
		}
		else isOk = false;
		if (_ht.ContainsKey("chara_princess"))
		{
			Hashtable ht = (Hashtable)(_ht["chara_princess"]);
			if (ht.Contains("item_id") && ht.Contains("item_level") && ht.Contains("item_num") && ht.Contains("item_exp") && ht.Contains("master_flg"))
			{
				chara_princess.item_id = (int)ht["item_id"];
				chara_princess.item_level = (int)ht["item_level"];
				chara_princess.item_num = (int)ht["item_num"];
				chara_princess.item_exp = (int)ht["item_exp"];
				chara_princess.master_flg = (int)ht["master_flg"];
			}
			else
			{
				isOk = false;
			}
		}
		else isOk = false;
		// The princess accessory slots are optional: a missing key leaves isOk alone, while a
		// present but incomplete table still clears it.
		if (_ht.ContainsKey("chara_p_acc1"))
		{
			Hashtable ht = (Hashtable)(_ht["chara_p_acc1"]);
			if (ht.Contains("item_id") && ht.Contains("item_level") && ht.Contains("item_num") && ht.Contains("item_exp") && ht.Contains("master_flg"))
			{
				chara_princess_accse_1.item_id = (int)ht["item_id"];
				chara_princess_accse_1.item_level = (int)ht["item_level"];
				chara_princess_accse_1.item_num = (int)ht["item_num"];
				chara_princess_accse_1.item_exp = (int)ht["item_exp"];
				chara_princess_accse_1.master_flg = (int)ht["master_flg"];
			}
			else
			{
				isOk = false;
			}
		}
		if (_ht.ContainsKey("chara_p_acc2"))
		{
			Hashtable ht = (Hashtable)(_ht["chara_p_acc2"]);
			if (ht.Contains("item_id") && ht.Contains("item_level") && ht.Contains("item_num") && ht.Contains("item_exp") && ht.Contains("master_flg"))
			{
				chara_princess_accse_2.item_id = (int)ht["item_id"];
				chara_princess_accse_2.item_level = (int)ht["item_level"];
				chara_princess_accse_2.item_num = (int)ht["item_num"];
				chara_princess_accse_2.item_exp = (int)ht["item_exp"];
				chara_princess_accse_2.master_flg = (int)ht["master_flg"];
			}
			else
			{
				isOk = false;
			}
		}
		
		// Like the accessory slots, chara_sup is optional for validity.
		if (_ht.ContainsKey("chara_sup"))
		{
			// The gauge is zeroed before the table is checked, so a supporter table without
			// item_gage shows 0 rather than a value from an earlier call.
			chara_supporter.item_gage = 0;

			Hashtable ht = (Hashtable)(_ht["chara_sup"]);
			if (ht.Contains("item_id") && ht.Contains("item_level") && ht.Contains("item_num") && ht.Contains("item_exp") && ht.Contains("master_flg"))
			{
				chara_supporter.item_id = (int)ht["item_id"];
				chara_supporter.item_level = (int)ht["item_level"];
				chara_supporter.item_num = (int)ht["item_num"];
				chara_supporter.item_exp = (int)ht["item_exp"];
				chara_supporter.master_flg = (int)ht["master_flg"];

				// item_gage is optional inside the supporter table and never affects isOk.
				if (ht.ContainsKey("item_gage"))
				{
					chara_supporter.item_gage = (int)ht["item_gage"];
				}
			}
			else
			{
				isOk = false;
			}
		}

		// The supporter attack and HP keys are optional and never affect validity; when absent,
		// the fields keep their previous values.
		if (_ht.ContainsKey("s_atk"))
		{
			SupporterAtk = (int)_ht["s_atk"];
		}

		if(_ht.ContainsKey("s_hp"))
		{
			SupportetHP=(int)_ht["s_hp"];
		}
		
		//通ってきたら正常な値に置き換え
		isValid = isOk;
	}
	
	
	//----------------------------------
	//	状態取得
	//----------------------------------
	//有効かどうか
	public bool IsValid()
	{
		return isValid;
	}
	
	//----------------------------------
	//	内部状態
	//----------------------------------
	//ステータスデータが有効か
	bool isValid;
}//End of class : UserStatusData

/// <summary>
/// Coin ranking for the current period with the player's own rank and coin total; the row list is
/// the same ArrayList object found in the response table passed to SaveRankingListData.
/// </summary>
public class RankingListData
{
	//----------------------------------
	//	定数
	//----------------------------------
	//----------------------------------
	//	変数
	//----------------------------------
	public int my_rank;					//自分の順位
	/// <summary>
	/// A long, because the response may box mycoin as either int or long.
	/// </summary>
	public long my_rankCoin;				//順位点
	public int start_period;			//開始時刻（UNIXTIME)
	public int end_period;				//終了時刻（UNIXTIME）
	/// <summary>
	/// Set to 0 when SaveRankingListData is called with checkUpdatePeriod false.
	/// </summary>
	public int update_period;			//次回リクエスト時刻（UNIXTIME）
	//ランキングデータ
	public ArrayList ranking_data;		//下記データが順次格納
	
	
	
	//実施形式
	//non static
	//----------------------------------
	//	構築
	//----------------------------------
	public RankingListData()
	{
		// -1 in each field and a null list mark data that has not been loaded.
		my_rank = -1;
		my_rankCoin = -1;
		start_period = -1;
		end_period = -1;
		update_period = -1;
		ranking_data = null;
		
		isValid = false;
	}
	
	//----------------------------------
	//	生成補助とクリア
	//----------------------------------
	//表示用データを登録する
	public void SaveRankingListData(ref Hashtable _ht, bool checkUpdatePeriod)
	{
		//対象のデータがそろっているか。
		if (checkUpdatePeriod && !_ht.ContainsKey("update_period")) return;
		// Any missing key returns before a field is written, so the values and isValid from an
		// earlier successful call stay in place.
		if (!_ht.ContainsKey("myrank")) return;
		if (!_ht.ContainsKey("start_period")) return;
		if (!_ht.ContainsKey("end_period")) return;
		if (!_ht.ContainsKey("mycoin")) return;
		
		if (!_ht.ContainsKey("ranking_data")) return;
		// The is test fails for a null value as well as for any other type, so either returns
		// here.
		if (!(_ht["ranking_data"] is ArrayList)) return;
		
		ArrayList listdata = (ArrayList)_ht["ranking_data"];
		if (listdata == null) return;
		// An empty list also returns without storing anything.
		if (listdata.Count == 0) return;
		
		bool check = false;
		for (int i = 0; i < listdata.Count; i++) {
			// Every row must be a Hashtable holding a boxed int under friend_cd; a row without it
			// makes the unboxing throw.
			Hashtable ht = (Hashtable)listdata[i];
			int friendcd = (int)ht["friend_cd"];
			if (friendcd == GoeUserStatusManager.Instance.GetFriendCode()) {
				check = true;
				break;
			}
		}

		// When the local player is not among the rows, a row is built from
		// GoeUserStatusManager.Instance and appended, but only if the player's coin total is not
		// negative.
		if (!check) {
			long value = 0;
			// The type test picks the unboxing: a boxed int 1500 goes through the first branch and
			// widens to 1500L, a boxed long through the second; any other type throws in the
			// second branch.
			if (_ht["mycoin"].GetType() == typeof(int)) {
				value = (int)_ht["mycoin"];
			} else {
				value = (long)_ht["mycoin"];
			}
			
			if (value >= 0) {
				Hashtable insertHash = new Hashtable();
				// The appended row carries rank 10000 and the coin total as value; its chara_data
				// holds item ids only.
				insertHash.Add("rank", 10000);
				insertHash.Add("friend_cd", GoeUserStatusManager.Instance.GetFriendCode());
				insertHash.Add("user_name", GoeUserStatusManager.Instance.getUserName());
				insertHash.Add("value", value);
				insertHash.Add("title_name_id", GoeUserStatusManager.Instance.GetTitleNameID());
				Hashtable subHash = new Hashtable();
				subHash.Add("chara_job", GoeUserStatusManager.Instance.GetJobID());
				subHash.Add("chara_level", GoeUserStatusManager.Instance.GetPlayerCharacterInfo().charaLevel);
				subHash.Add("chara_princess", GoeUserStatusManager.Instance.GetPrincessItemId());
				subHash.Add("chara_weapon", GoeUserStatusManager.Instance.GetWeaponItemId());
				subHash.Add("chara_p_acc1", GoeUserStatusManager.Instance.GetPrincessAcceItemId(0));
				subHash.Add("chara_p_acc2", GoeUserStatusManager.Instance.GetPrincessAcceItemId(1));
				insertHash.Add("chara_data", subHash);
				// This adds to the ArrayList object held in _ht, so the caller's table gains the
				// row too, and ranking_data ends up pointing at that same list.
				listdata.Add(insertHash);
			}
		}
		// Every key read below was checked above; update_period was checked only when
		// checkUpdatePeriod is true, which is why it is read only in that branch.
		isValid = true;
		if (checkUpdatePeriod)
		{
			update_period = (int)_ht["update_period"];
			
		}
		else
		{
			update_period = 0;
		}
		// myrank, start_period and end_period must be boxed ints; another type throws here after
		// isValid is already true.
		my_rank = (int)_ht["myrank"];
		if (_ht["mycoin"].GetType() == typeof(int)) {
			my_rankCoin = (int)_ht["mycoin"];
		} else {
			my_rankCoin = (long)(_ht["mycoin"]);
		}
		
		start_period = (int)_ht["start_period"];
		end_period = (int)_ht["end_period"];
		ranking_data = (ArrayList)_ht["ranking_data"];
	}
	
	
	//----------------------------------
	//	状態取得
	//----------------------------------
	//有効かどうか
	public bool IsValid(bool quickCheck)
	{
		// True after any successful SaveRankingListData; nothing in this class clears it.
		return isValid;
	}
	//----------------------------------
	// 自分のデータを更新する
	//----------------------------------
	public void UpdateSelfData()
	{
		// Rewrites the local player's row in place with the current name, title, job, level,
		// princess and weapon ids, so the change is also seen through the response table sharing
		// these Hashtables. Rank, value and the accessory ids stay as they were.
		if (ranking_data == null)
			return;
		
		for (int i = 0; i < ranking_data.Count; i++) {
			Hashtable ht = (Hashtable)ranking_data[i];
			// Rows without friend_cd are skipped.
			if (ht.ContainsKey("friend_cd")) {
				int friendCd = (int)ht["friend_cd"];
				if (friendCd == GoeUserStatusManager.Instance.GetFriendCode()) {
					ht["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
					ht["user_name"] = GoeUserStatusManager.Instance.getUserName();
					ht["title_name_id"] = GoeUserStatusManager.Instance.GetTitleNameID();
					// chara_data is only updated when the row already has it; no table is created.
					if (ht.ContainsKey("chara_data")) {
						Hashtable chara_data = (Hashtable)ht["chara_data"];
						chara_data["chara_job"] = GoeUserStatusManager.Instance.GetJobID();
						chara_data["chara_level"] = GoeUserStatusManager.Instance.GetPlayerCharacterInfo().charaLevel;
						chara_data["chara_princess"] = GoeUserStatusManager.Instance.GetPrincessItemId();
						chara_data["chara_weapon"] = GoeUserStatusManager.Instance.GetWeaponItemId();
					}
					// Only the first matching row is updated.
					break;
				}
			}
		}
	}
	
	//----------------------------------
	//	内部状態
	//----------------------------------
	//ランキングリストデータが有効か
	public bool isValid;
}//End of class : RankingListData



/// <summary>
/// Defeat-count ranking for a limited period; unlike RankingListData, it resets its own state at
/// the start of every save and holds a non-null list from construction.
/// </summary>
public class LimitRankingListData
{
	//----------------------------------
	//	定数
	//----------------------------------
	//----------------------------------
	//	変数
	//----------------------------------
	public int my_rank;					//自分の順位
	public int my_Count;				//自分の制限中撃破数
	/// <summary>
	/// Read from mp and copied into the appended self row under per.
	/// </summary>
	public int my_percent;			
	public ArrayList ranking_data;		//下記データが順次格納
	
	//実施形式
	//non static
	//----------------------------------
	//	構築
	//----------------------------------
	public LimitRankingListData()
	{
		my_rank = -1;
		my_Count = -1;
		my_percent = -1;
		// A non-null empty list lets SaveRankingListData call Clear on its first call.
		ranking_data = new ArrayList();
		
		isValid = false;
	}
	
	//----------------------------------
	//	生成補助とクリア
	//----------------------------------
	//表示用データを登録する
	public void SaveRankingListData(ref Hashtable _ht)
	{
		// State is reset first, so any early return below leaves the -1 defaults, an empty list
		// and isValid false.
		my_rank = -1;
		my_Count = -1;
		my_percent = -1;
		// Clear empties whatever list ranking_data refers to; after an earlier successful call
		// that is the ArrayList from the earlier response table.
		ranking_data.Clear();
		isValid = false;
		
		//対象のデータがそろっているか。
		if (!_ht.ContainsKey("mr")) return;
		if (!_ht.ContainsKey("mc")) return;
		if (!_ht.ContainsKey("mp")) return;
		// Rank, count and percent are stored before rd is checked, so they can hold response
		// values while isValid stays false.
		my_rank = (int)_ht["mr"];
		my_Count = (int)_ht["mc"];
		my_percent = (int)_ht["mp"];
		
		if (!_ht.ContainsKey("rd")) return;
		if (!(_ht["rd"] is ArrayList)) return;
		ArrayList listdata = (ArrayList)_ht["rd"];
		if (listdata == null) return;
		if (listdata.Count == 0) return;
		
		bool check = false;
		
		for (int i = 0; i < listdata.Count; i++) {
			Hashtable ht = (Hashtable)listdata[i];
			// As in RankingListData, each row needs a boxed int friend_cd or the unboxing throws.
			int friendcd = (int)ht["friend_cd"];
			
			if (friendcd == GoeUserStatusManager.Instance.GetFriendCode()) {
				check = true;
				break;
			}
		}
		
		// The self row is added only when the player is absent and the count is not negative; with
		// mc at -1 the list is stored unchanged.
		if (!check && my_Count >= 0) {
			
			Hashtable insertHash = new Hashtable();
			insertHash.Add("rank", 10000);
			insertHash.Add("friend_cd", GoeUserStatusManager.Instance.GetFriendCode());
			insertHash.Add("user_name", GoeUserStatusManager.Instance.getUserName());
			insertHash.Add("value", my_Count);
			insertHash.Add("per", my_percent);
			insertHash.Add("title_name_id", GoeUserStatusManager.Instance.GetTitleNameID());
			Hashtable subHash = new Hashtable();
			subHash.Add("chara_job", GoeUserStatusManager.Instance.GetJobID());
			subHash.Add("chara_level", GoeUserStatusManager.Instance.GetPlayerCharacterInfo().charaLevel);
			subHash.Add("chara_princess", GoeUserStatusManager.Instance.GetPrincessItemId());
			subHash.Add("chara_weapon", GoeUserStatusManager.Instance.GetWeaponItemId());
			subHash.Add("chara_p_acc1", GoeUserStatusManager.Instance.GetPrincessAcceItemId(0));
			subHash.Add("chara_p_acc2", GoeUserStatusManager.Instance.GetPrincessAcceItemId(1));
			insertHash.Add("chara_data", subHash);
			// Appends to the response's own list, which is the list stored in ranking_data below.
			listdata.Add(insertHash);
		}

		isValid = true;
		ranking_data = (ArrayList)_ht["rd"];
	}
	
	
	//----------------------------------
	//	状態取得
	//----------------------------------
	//有効かどうか
	public bool IsValid(bool quickCheck)
	{
		return isValid;
	}
	//----------------------------------
	// 自分のデータを更新する
	//----------------------------------
	public void UpdateSelfData()
	{
		// Same in-place refresh as RankingListData.UpdateSelfData; a self row added by
		// SaveRankingListData also matches, since it carries the local friend code.
		if (ranking_data == null)
			return;
		
		for (int i = 0; i < ranking_data.Count; i++) {
			Hashtable ht = (Hashtable)ranking_data[i];
			if (ht.ContainsKey("friend_cd")) {
				int friendCd = (int)ht["friend_cd"];
				if (friendCd == GoeUserStatusManager.Instance.GetFriendCode()) {
					ht["friend_cd"] = GoeUserStatusManager.Instance.GetFriendCode();
					ht["user_name"] = GoeUserStatusManager.Instance.getUserName();
					ht["title_name_id"] = GoeUserStatusManager.Instance.GetTitleNameID();
					if (ht.ContainsKey("chara_data")) {
						Hashtable chara_data = (Hashtable)ht["chara_data"];
						chara_data["chara_job"] = GoeUserStatusManager.Instance.GetJobID();
						chara_data["chara_level"] = GoeUserStatusManager.Instance.GetPlayerCharacterInfo().charaLevel;
						chara_data["chara_princess"] = GoeUserStatusManager.Instance.GetPrincessItemId();
						chara_data["chara_weapon"] = GoeUserStatusManager.Instance.GetWeaponItemId();
					}
					break;
				}
			}
		}
	}
	//----------------------------------
	//	内部状態
	//----------------------------------
	//ランキングリストデータが有効か
	public bool isValid;
}//End of class : LimitRankingListData
