/*
 * Runs a gambler player character whose skills end in a slot result. Before a tap or normal skill
 * starts, GetSlotResult draws a result from a per-battle list held in the battle data, treats a
 * result of 2 as a bonus flag and draws again, and SetSlotSummary adds the drop count to
 * per-battle totals capped by limits. When the reel animation ends, GoSlotEndSkill reports the
 * drop and plays the skill mapped to the result. waitForSkillFinish is held from skill start until
 * the reel ends, and OnDisable is deferred while a bound slot controller is still spinning.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 自機キャラ(ギャンブラー) 制御
/// slot_result:	8=生チャ(超スロ)
///                1=宝箱
///                2=プリンセスミラクル
///                3=武器フィーバー
///                4=防具フィーバー
///                5=アクセサリーフィーバー
///                6=アイテムフィーバー
///                7=ミラクルゲージフィーバー
///                8=オーマイゴッド
/// </summary>
[ExecuteInEditMode]
public class GoeGamblerPlayerBattleController2 : GoeGirlsPlayerBattleController
{
	private const int ID_SLOT_DROP_NUM = 800000942;
	private const int ID_SLOT_SPECIAL_RATE = 800000943;

	public string slotSkillName;
	
	// slot_result test用
	[SerializeField]
	private int slotResult;
	[SerializeField]
	private bool isPM;

	public bool slotSkillPreview = false;
	public bool debugSlotResult = false;

	public string skillNameRoyalBox = string.Empty;
	public string skillNamePrincessMiracle = string.Empty;
	public string skillNameWeponFever = string.Empty;
	public string skillNameDressFever = string.Empty;
	public string skillNameAcceFever = string.Empty;
	public string skillNameGoodsFever = string.Empty;
	public string skillNameGoldenTime = string.Empty;
	public string skillNameOhMyGod = string.Empty;

	/// <summary>
	/// Drop counts per skill level, indexed by skillLevel - 1; SetTableDataValue can overwrite
	/// entries.
	/// </summary>
	private int[] slotDropNum = { 2, 4, 6, 8, 10 };
	/// <summary>
	/// Multiplier applied to drops while isPM is set.
	/// </summary>
	private int specialRate = 2; // オープン2倍
	
	private BriterenSlotBattleController2 slotBC;

	// -- ゲット枠に影響する部分 --
	/// <summary>
	/// 入手枠オーバーの状態か否
	/// </summary>
	protected	bool	isOver = false;
	/// <summary>
	/// 入手枠オーバーの場合で、入手枠を満たすだけのドロップ数
	/// </summary>
	protected	int		realDropNum;

	private bool enableEvent;

	public virtual int SlotResult
	{
		get { return slotResult; }
	}

	public bool isPrincessMiracle
	{
		get { return isPM; }
	}


	public void SetSlotBattleController (BriterenSlotBattleController2 sbc)
	{
		if (sbc == null) {
			return;
		}
		
		this.slotBC = sbc;
	}

	public void ClearSlotBattleController ()
	{
		this.slotBC = null;
	}
	
	public BriterenSlotBattleController2 GetSlotBattleController ()
	{
		return this.slotBC;
	}

	/**
	 * ドロップ枠を取得する
	 */
	public virtual int SlotDropNum
	{
		get {
			// 満枠の場合は専用の値を使用
			if (this.isOver) {
				return realDropNum;
			}
			if (this.slotDropNum == null) {
				return 0;
			}
			if (this.isPrincessMiracle) {
				// skillLevel must lie between 1 and the table length. Example: level 3 reads 6, or
				// 12 when isPM is set with rate 2.
				return this.slotDropNum [skillLevel - 1] * specialRate;
			} else {
				return this.slotDropNum [skillLevel - 1];
			}
		}
	}
	/// <summary>
	/// 必要AssetBundle名リストに内部情報のAssetBundle名を追加
	/// </summary>
	/// <param name="abnames">名称リスト</param>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames (abnames);

		abnames.Add (this.slotSkillName);
		abnames.Add (this.skillNameRoyalBox);
		abnames.Add (this.skillNamePrincessMiracle);
		abnames.Add (this.skillNameWeponFever);
		abnames.Add (this.skillNameDressFever);
		abnames.Add (this.skillNameAcceFever);
		abnames.Add (this.skillNameGoodsFever);
		abnames.Add (this.skillNameGoldenTime);
		abnames.Add (this.skillNameOhMyGod);
	}

	/// <summary>
	/// タップスキル実行
	/// </summary>
	public override void GoTapSkill (int index)
	{
		// スキル中は無効
		if (!IsRunning()) {
			return;
		}
		// The result is drawn before the base call, so the skill sees the new slotResult and isPM.
		this.isPM = GetSlotResult(out this.slotResult);
		this.waitForSkillFinish = true;
		base.GoTapSkill (index);
	}
	
	/// <summary>
	/// 通常スキル実行
	/// </summary>
	public override void GoNormalSkill (int index, bool isMain)
	{
		this.isPM = GetSlotResult(out this.slotResult);
		this.waitForSkillFinish = true;
		base.GoNormalSkill (index, isMain);
	}

	/// <summary>
	/// (自前)リール停止演出完了通知処理
	/// </summary>
	public void GoSlotEndSkill ()
	{
		// Result 8 reports no drop but still reaches the switch below and plays its mapped skill.
		if (this.SlotResult != 8) {
			NorvaLixManager.Instance.NotifyGambleSlotItem (this.slotResult, this.SlotDropNum, this.transform.position);
		}
		this.waitForSkillFinish = false;

		// If the character stopped running during the reel, the disable that OnDisable skipped is
		// carried out here.
		if (!IsRunning()) {
			// 先発演出がキャンセルされてたらここで終了。
			base.OnDisable ();
			this.enableEvent = false;
			return;
		}
		StopSkill ();
		// 必ずスキル再生する
		switch (this.SlotResult) {
			case 1: goSkill(this.skillNameRoyalBox, true, false);break;
			case 2: goSkill(this.skillNamePrincessMiracle, true, false);break;
			case 3: goSkill(this.skillNameWeponFever, true, false);break;
			case 4: goSkill(this.skillNameDressFever, true, false);break;
			case 5: goSkill(this.skillNameAcceFever, true, false);break;
			case 6: goSkill(this.skillNameGoodsFever, true, false);break;
			case 7: goSkill(this.skillNameGoldenTime, true, false);break;
			case 8: goSkill(this.skillNameOhMyGod, true, false);break;
		}
	}

	/// <summary>
	/// スキル再生停止処理
	/// </summary>
	public override void StopSkill ()
	{
		base.StopSkill ();
		// With a slot controller bound, the flag stays set until GoSlotEndSkill clears it.
		if (slotBC == null) {
			this.waitForSkillFinish = false;
		}
	}

	/**
	 * (TEST)リール停止
	 */
	public void GoSlotEndSkill (int slot_result)
	{
		if (!this.slotSkillPreview) {
			GoSlotEndSkill();
		} else {
			if(this.IsEnabledGirlsSystem){
				// Offsets the preview value when the girls system is on.
				slot_result+=500;
			}
			this.slotResult = slot_result;
			GoSlotEndSkill ();
		}
	}

	public int Test_GetSlotValue()
	{
		return GetSlotValue();
	}

	/// <summary>
	/// データテーブルから値を取ってくるようの処理
	/// もし量が多いならGoeDataTableManagerのimplで実装
	/// </summary>
	protected virtual void SetTableDataValue ()
	{
		// ドロップ枠
		string str = GoeDataTableManager.Instance.GetText (GoeGamblerPlayerBattleController2.ID_SLOT_DROP_NUM);
		/*<テーブルに値が入っている場合
		 * 800000942	44$66$88$110$132
		 * 800000943	2
		 * >
		 */
		if (!string.IsNullOrEmpty (str)) {
			string[] values = str.Split ('$');
			int index = 0;
			int temp = 0;
			// Values are stored by position, and an entry that fails to parse keeps its default.
			foreach (string s in values) {
				bool suc = int.TryParse (s, out temp);
				if (suc) {
					this.slotDropNum[index] = temp;
				}
				++index;
			}
		}

		// オープン時のドロップ倍率
		str = GoeDataTableManager.Instance.GetText (GoeGamblerPlayerBattleController2.ID_SLOT_SPECIAL_RATE);
		/*<テーブルに値が入っている場合
		 * 800000943    2
		 * >
		 */
		if (string.IsNullOrEmpty (str)) {
			return;
		}
		
		int rate = 0;
		bool suc2 = int.TryParse (str, out rate);
		if (suc2) {
			this.specialRate = rate;
		}
	}

	protected virtual int GetSlotValue()
	{
		
		// フィーバー後は生チャに
		int ret = 8;
		
		// おわりスロット（番人仕様）
		int idx = GoeDynamicStatusManager.Instance.BattleData.IndexGamblerSlot;
		// From index 200 on, the draw returns 8 without advancing the index or touching the
		// totals.
		if (200 <= idx) {
			return ret;
		}
		int[] results = GoeDynamicStatusManager.Instance.BattleData.resultGamblerSlot;
		if (results == null || results.Length <= 0) {
			return ret;
		}
		// Wraps the index into the list. Example: with 50 entries, index 120 becomes 70, then 20.
		for (; results.Length <= idx; idx -= results.Length) {
		}
		// Values outside 1 to 8 leave the default of 8.
		if (1 <= results[idx] && results[idx] <= 8) {
			ret = results[idx];
		}
		
		// サマリ取得
		this.SetSlotSummary (ret);
		
		// 次回のために下げとく
		GoeDynamicStatusManager.Instance.BattleData.IndexGamblerSlot++;
		return ret;
	}


	protected virtual void SetSlotSummary (int sVal)
	{
		// スロット演出が発生したら回数をカウントする
		if(!(1 <= sVal && sVal < 8)){
			//超スロ
			return;
		}

		int num = 0;
		int limit = 999;
		int count = 0;
		// num picks the totals slot: boxes use slot 0 or 1 depending on whether the wave is extra,
		// and results 3 to 7 use slot sVal - 1; result 2 records nothing.
		switch (sVal) {
			case 1: // BOX
				int wave = NorvaLixManager.Instance.nowWaveIndex;			
				bool flg = GoeDynamicStatusManager.Instance.BattleData.CheckExWave(wave);
				if(flg){
					// extra bnt
					num = 1;
				} else {
					// normal day
					num = 0;
				}
				limit = 99;
				break;
			case 2: // 番人スルー
				return;
			case 3: // 武器フィーバー
			case 4: // 防具フィーバー
			case 5: // ｱｸｾｻﾘﾌｨ
			case 6: // ﾀｲﾑﾌｨ
			case 7: // 魔ｹﾞフィ
				num = (sVal - 1);
				break;
		}
		
		int[] sums = GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot;
		int drnum = sums [num];

		int mydropnum = this.slotDropNum [this.skillLevel - 1];
		
		if (this.isPrincessMiracle) {
			mydropnum *= this.specialRate;
		}
		
		// Results 1 to 6 are capped and 7 is not. Boxes count against 99 across both box slots,
		// and the others count against 999 in their own slot.
		if (sVal < 7) {
			if (sVal == 1) {
				count = sums [0] + sums [1];
			} else {
				count = drnum;
			}
			
			// Example: box totals of 95 and a drop of 8 give 103, which is over 99, so only 4 is
			// added, isOver is set and SlotDropNum then reports 4.
			if (limit <= count) {
				mydropnum = 0;
				this.isOver = true;
			} else if (limit < count + mydropnum) {
				mydropnum = limit - count;
				this.isOver = true;
			}
			if (this.isOver) {
				this.realDropNum = mydropnum;
			}
		}
		
		drnum += mydropnum;
		sums [num] = drnum;
		
		GoeDynamicStatusManager.Instance.BattleData.summaryGamblerSlot = sums;
	}


	public bool GetSlotResult (out int sVal)
	{
	
		// isOver is cleared only here, so the debug path keeps whatever SetSlotSummary last set.
		if (!this.debugSlotResult) {
			this.isPM = false;
			this.isOver = false;
			// Each 2 sets isPM and draws again. The loop ends because the index grows on each
			// draw, and draws from 200 on return 8.
			do {
				sVal = GetSlotValue ();
				this.slotResult = sVal;
				if (this.SlotResult == 2) {
					this.isPM = true;
				}
			} while (this.SlotResult == 2);
		} else {
			int val = this.slotResult;
			sVal = val;
		}
		return this.isPM;
	}

	protected override void inputTouchDownEvent (Vector2 pos)
	{
		// スロット中断処理
		if (slotBC != null && slotBC.isSlotRunning ()) {
			slotBC.tapStop ();
		}
		
		base.inputTouchDownEvent (pos);
	}

	protected override void inputTouchUpEvent (Vector2 pos)
	{
		base.inputTouchUpEvent (pos);
	}
	

	protected override void OnEnable()
	{
		// enableEvent prevents running base.OnEnable twice when a deferred disable never happened.
		if (!this.enableEvent) {
			base.OnEnable();
			this.enableEvent = true;
		}
	}

	protected override void OnDisable()
	{
		// Disabling is skipped while the reel spins; GoSlotEndSkill finishes it later if the
		// character is no longer running.
		if (this.slotBC == null || 
		    !this.slotBC.isSlotRunning()) {
			base.OnDisable();
			this.enableEvent = false;
		}
	}

	/// <summary>
	/// スキルプレビュー用にスロットの結果抽選をランダム行使にする
	/// </summary>
	public void SetRandomResultForSkillPreview()
	{
		NorvaLix.GamblerSlotType[] dropResults = null;
		if (this.IsEnabledGirlsSystem) {
			dropResults = new NorvaLix.GamblerSlotType[]{
				NorvaLix.GamblerSlotType.G_PLATINUM_BOX, NorvaLix.GamblerSlotType.G_RED_BOX , NorvaLix.GamblerSlotType.G_WOOD_BOX, 
				NorvaLix.GamblerSlotType.G_GOLDEN_TIME, NorvaLix.GamblerSlotType.G_OH_MY_GOD
			};
		} else {
			dropResults = new NorvaLix.GamblerSlotType[]{
				NorvaLix.GamblerSlotType.ROYAL_BOX, NorvaLix.GamblerSlotType.WEPON_FEVER, NorvaLix.GamblerSlotType.DRESS_FEVER, NorvaLix.GamblerSlotType.ACCESORY_FEVER, NorvaLix.GamblerSlotType.GOODS_FEVER, NorvaLix.GamblerSlotType.GOLDEN_TIME, NorvaLix.GamblerSlotType.OH_MY_GOD
			};
		}
		// Picks one enum value at random and stores it as the raw slot result.
		this.slotResult = (int)dropResults[ Random.Range(0, dropResults.Length) ];
	}
}
