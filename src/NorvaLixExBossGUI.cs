/*
 * Runs a two-step prompt before an EX boss battle. The first window shows up to two drop items for
 * the selected stage and battle rank, plus an optional danger badge. The second window offers OK
 * and Cancel. Start and OnDestroy register and unregister the component with NorvaLixManager, and
 * Init must run before each showing because it resets the tweens, buttons, item slots, badge and
 * ChoiceEnd. TapNextButton slides from the first window to the second, and the OK and Cancel
 * handlers forward the choice through pushButton once per Init. The static GetDangerType compares
 * player and enemy levels against thresholds read from the text table.
 */
using UnityEngine;

public class NorvaLixExBossGUI : NorvaLixGUIBase
{
	public GameObject window1;
	public GameObject window2;

	public TweenPosition window1Tween;
	public TweenPosition window2Tween;

	// アイコン
	public UISprite itemIcon1;
	public UISprite itemIcon2;

	// アイテム名
	public UILabel itemNameLabel1;
	public UILabel itemNameLabel2;

	// 各ウィンドウのボタン
	public BoxCollider nextButtonBox;
	public BoxCollider cancelButtonBox;
	public BoxCollider okButtonBox;

	// ドロップアイテムのない場合、アイテム情報を非表示にする
	public GameObject itemObject1;
	public GameObject itemObject2;

	// 危険度警告表示
	public UISprite DangerSprite;
	/// <summary>
	/// Holds the badge decision made in Init so the OK and Cancel handlers can reapply it to the
	/// sprite.
	/// </summary>
	private bool DangerSpriteFlag = false;
	public enum DangerTypes
	{
		None = 0,
		Danger,			// 危険
		UltraDanger,	// 超危険
	};

	/// <summary>
	/// Init sets this false and the first OK or Cancel tap sets it true; later taps then return
	/// early, so a choice is sent at most once per Init.
	/// </summary>
	public bool ChoiceEnd
	{
		get;
		set;
	}

	void Start()
	{
		if (NorvaLixManager.Instance) {
			NorvaLixManager.Instance.battleExBossGUI = this;
		}
	}

	void OnDestroy()
	{
		if (NorvaLixManager.Instance) {
			NorvaLixManager.Instance.battleExBossGUI = null;
		}
	}

	public void Init()
	{
		// Without both windows the prompt cannot be shown, so it behaves as an immediate OK.
		if (window1 == null || window2 == null) {
			TapOkButton();
			return;
		}

		// Plays both tweens backward so reused windows start from their tween's initial position.
		SetTweenPositionFrom();

		EnableButtonWindow1(true);
		EnableButtonWindow2(false);

		window1.gameObject.SetActiveRecursively(true);
		window2.gameObject.SetActiveRecursively(false);

		// 挑戦するステージのドロップ品アイテムIDを取得
		int itemId1 = 0;
		int itemId2 = 0;
		// Both IDs start at 0, and GetExItemId leaves them untouched when the table or a column is
		// missing, so 0 means no drop item.
		GetExItemId(ref itemId1, ref itemId2);
		// アイテム情報の設定
		if (itemId1 > 0 && itemId2 > 0) {
			SetItemInfo(itemId1, ref itemIcon1, ref itemNameLabel1);
			SetItemInfo(itemId2, ref itemIcon2, ref itemNameLabel2);
		}
		else if (itemId1 > 0) {
			SetItemInfo(itemId1, ref itemIcon1, ref itemNameLabel1);
			CenteringItemObject(itemObject1);
			DisableItemObject(itemObject2);
		}
		else if (itemId2 > 0) {
			SetItemInfo(itemId2, ref itemIcon2, ref itemNameLabel2);
			CenteringItemObject(itemObject2);
			DisableItemObject(itemObject1);
		}
		else {
			// どちらのドロップ品アイテムも設定されていない場合は、どちらも非表示にする。
			DisableItemObject(itemObject1);
			DisableItemObject(itemObject2);
		}

		// 「Y」危険度表示のEXボスだけ組み込みを行う。
		if (int.Parse(GoeDataTableManager.Instance.GetText(800000924)) != 0) {
			// EXボスのenemyIDを検索
			int maxLv = 0;
			int maxLvEnemyId = 0;
			// The boss is taken to be the enemy with the highest lv_rank value at the selected
			// stage level in the last wave; the strict comparison keeps the earlier enemy on ties.
			int lastWaveNo = GoeDynamicStatusManager.Instance.BattleData.waveDatas.Length;
			int enemyPopLen = GoeDynamicStatusManager.Instance.BattleData.waveDatas[lastWaveNo - 1].enemyPops.Length;
			for (int i = 0; i < enemyPopLen; i++) {
				int tmpEnemyId = GoeDynamicStatusManager.Instance.BattleData.waveDatas[lastWaveNo - 1].enemyPops[i].enemyID;
				int tmpEnemyLv = GoeDataTableManager.Instance.GetIntFromLabel("enemys", tmpEnemyId, "lv_rank" + GoeDynamicStatusManager.Instance.SelectStageLV.ToString());
				if (maxLv < tmpEnemyLv) {
					maxLv = tmpEnemyLv;
					maxLvEnemyId = tmpEnemyId;
				}
			}
			// maxLv stays 0 when the last wave has no enemies or no positive level, and no badge
			// is shown.
			if (maxLv != 0) {
				// 危険度の判定
				DangerTypes dangerType = GetDangerType(true, maxLvEnemyId);
				if (dangerType == DangerTypes.UltraDanger) {
					DangerSpriteFlag = true;
					DangerSprite.spriteName = "ic_danger2";
					// The scale sets the sprite's size, so the ultra badge is drawn wider (170)
					// than the normal one (122).
					DangerSprite.transform.localScale = new Vector3(170f, 61f, 1f);
				}
				else if (dangerType == DangerTypes.Danger) {
					DangerSpriteFlag = true;
					DangerSprite.spriteName = "ic_danger";
					DangerSprite.transform.localScale = new Vector3(122f, 61f, 1f);
				}
				else {
					DangerSpriteFlag = false;
				}
			}
			else {
				DangerSpriteFlag = false;
			}
		} else {
			DangerSpriteFlag = false;
		}

		DangerSprite.enabled = DangerSpriteFlag;

		ChoiceEnd = false;
	}

	public void SetTweenPositionFrom()
	{
		if (window1Tween != null) {
			window1Tween.Play(false);
		}
		
		if (window2Tween != null) {
			window2Tween.Play(false);
		}
	}

	// ドロップアイテムIDを検索して返す
	public void GetExItemId(ref int itemId1, ref int itemId2)
	{
		// Normal rank reads columns 1 and 2, Technical reads 3 and 4, and any other rank reads 5
		// and 6; each column is checked first, so a missing one keeps the caller's value.
		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData("stagedatas");
		if (tableData == null) {
			return;
		}

		int stageId = GoeDynamicStatusManager.Instance.SelectStageID;
		if (NorvaLixManager.Instance.GetBattleRankType() ==  NorvaLix.BattleRankType.Normal) {
			if (tableData.ContainsKey("ex_boss_item_id1")) {
				itemId1 = tableData.GetIntFromId(stageId, "ex_boss_item_id1");
			}
			if (tableData.ContainsKey("ex_boss_item_id2")) {
				itemId2 = tableData.GetIntFromId(stageId, "ex_boss_item_id2");
			}
		}
		else if (NorvaLixManager.Instance.GetBattleRankType() ==  NorvaLix.BattleRankType.Technical) {
			if (tableData.ContainsKey("ex_boss_item_id3")) {
				itemId1 = tableData.GetIntFromId(stageId, "ex_boss_item_id3");
			}
			if (tableData.ContainsKey("ex_boss_item_id4")) {
				itemId2 = tableData.GetIntFromId(stageId, "ex_boss_item_id4");
			}
		}
		else {
			if (tableData.ContainsKey("ex_boss_item_id5")) {
				itemId1 = tableData.GetIntFromId(stageId, "ex_boss_item_id5");
			}
			if (tableData.ContainsKey("ex_boss_item_id6")) {
				itemId2 = tableData.GetIntFromId(stageId, "ex_boss_item_id6");
			}
		}
	}

	// アイテム名とアイコンを登録
	public void SetItemInfo(int itemId, ref UISprite itemIcon, ref UILabel itemNameLabel)
	{
		// The icon and label are passed by ref, but only their members are changed.
		if (itemId <= 0 || itemIcon == null || itemNameLabel == null) {
			return;
		}

		const string classname = "itemdatas";
		// An unknown item ID hides the icon and shows placeholder text instead of a name.
		if (!GoeDataTableManager.Instance.ContainsId(classname, itemId)) {
			itemIcon.enabled = false;
			itemNameLabel.text = "None Item";
			return;
		}

		GoeTableData tableData = GoeDataTableManager.Instance.GetTableData(classname);

		// アイコン
		int iconValue = tableData.GetIntFromId(itemId, "icon");
		GoeIconManager2.Instance.ApplyIcon(itemIcon, iconValue);
		
		// アイテム名
		int strId = GoeDataTableManager.Instance.GetIntFromLabel(classname, itemId, "text");
		itemNameLabel.text = GoeDataTableManager.Instance.GetText(strId);
	}

	public void CenteringItemObject(GameObject go)
	{
		if (go == null) {
			return;
		}

		// Only x is reset, so the slot's vertical position and depth keep their layout.
		Vector3 pos = go.transform.localPosition;
		pos.x = 0;
		go.transform.localPosition = pos;
	}

	public void DisableItemObject(GameObject go)
	{
		if (go == null) {
			return;
		}
		go.SetActiveRecursively(false);
	}

	public void DisableWindow1()
	{
		window1.gameObject.SetActiveRecursively(false);
	}

	public void ActiveButtonWindow2()
	{
		EnableButtonWindow2(true);
	}

	public void EnableButtonWindow1(bool flag)
	{
		if (nextButtonBox != null) {
			nextButtonBox.enabled = flag;
		}
	}

	public void EnableButtonWindow2(bool flag)
	{
		if (cancelButtonBox != null) {
			cancelButtonBox.enabled = flag;
		}
		if (okButtonBox != null) {
			okButtonBox.enabled = flag;
		}
	}

	public void TapNextButton()
	{
		if (window1Tween != null) {
			// Play(true) runs the tween forward, and Reset restarts it from the beginning. Window
			// 1 is deactivated once its slide ends, and window 2's buttons are enabled only after
			// its slide, so they cannot be tapped mid-animation.
			window1Tween.Play(true);
			window1Tween.Reset();
			Invoke("DisableWindow1", window1Tween.duration);
		}
		EnableButtonWindow1(false);

		if (window2Tween != null) {
			window2Tween.Play(true);
			window2Tween.Reset();
			Invoke("ActiveButtonWindow2", window2Tween.duration);
		}

		// Window 2 is activated at once so it is visible while sliding in.
		window2.gameObject.SetActiveRecursively(true);
	}

	public void TapOkButton()
	{
		if (ChoiceEnd) {
			return;
		}

		pushButton(NorvaLix.BattleMenu.ExBossOk, 0);
		EnableButtonWindow2(false);
		ChoiceEnd = true;
		// Reapplies the badge state decided in Init.
		DangerSprite.enabled = DangerSpriteFlag;
	}

	public void TapCancelButton()
	{
		if (ChoiceEnd) {
			return;
		}

		pushButton(NorvaLix.BattleMenu.ExBossCancel, 0);
		EnableButtonWindow2(false);
		ChoiceEnd = true;
		DangerSprite.enabled = DangerSpriteFlag;
	}

	/// <summary>
	/// 危険度の判定を取得する
	/// </summary>
	public static DangerTypes GetDangerType(bool isExBoss, int enemyId)
	{
		DangerTypes dangerType = DangerTypes.None;
		
		int dangerLvHigh = 0;
		int dangerLvLow = 0;
		if (isExBoss) {
			// EXボス用
			int.TryParse(GoeDataTableManager.Instance.GetText(800000927), out dangerLvLow);
			int.TryParse(GoeDataTableManager.Instance.GetText(800000928), out dangerLvHigh);
		}
		else {
			// イベント用
			int.TryParse(GoeDataTableManager.Instance.GetText(800000925), out dangerLvLow);
			int.TryParse(GoeDataTableManager.Instance.GetText(800000926), out dangerLvHigh);
		}

		int userLv = GoeUserStatusManager.Instance.GetLevel();
		int enemyLv = GoeDataTableManager.Instance.GetIntFromLabel("enemys", enemyId, "lv_rank" + GoeDynamicStatusManager.Instance.SelectStageLV.ToString());
		// With low = -10 and high = 0, user level 20 against enemy 35 gives -15, which is
		// UltraDanger; against enemy 25 it gives -5, which is Danger; against enemy 18 it gives 2,
		// which is None. A failed TryParse leaves a threshold at 0.
		int diffLv = userLv - enemyLv;
		if (diffLv < dangerLvLow) {
			// 超危険
			dangerType = DangerTypes.UltraDanger;
		}
		else if (diffLv < dangerLvHigh) {
			// 危険
			dangerType = DangerTypes.Danger;
		}
		
		// 危険な敵ならば、倒せるかどうかを判定する
		if (dangerType != DangerTypes.None) {
			int stunResist = GoeDataTableManager.Instance.GetIntFromLabel("enemys", enemyId, "stun_resist");
			// 絶対的な状態異常耐性がない場合のみ判定
			if (stunResist != 7) {
				int userAtk = GoeUserStatusManager.Instance.GetAtk();
				int enemyDef = GoeDataTableManager.Instance.GetIntFromLabel("enemys", enemyId, "def_rank" + GoeDynamicStatusManager.Instance.SelectStageLV.ToString());
				// A negative defence is replaced with a huge value, so the damage estimate turns
				// negative and the warning is kept.
				if (enemyDef < 0) {
					enemyDef = 100000000;
				}
				int enemyHp = GoeDataTableManager.Instance.GetIntFromLabel("enemys", enemyId, "hp_rank" + GoeDynamicStatusManager.Instance.SelectStageLV.ToString());
				
				float bonus1 = 0f;	// 防御貫通攻撃ボーナス
				float per1 = 0f;	// 防御貫通攻撃確率
				float per2 = 0f;	// クリティカル確率
				float bonus2 = 0f;	// クリティカルボーナス
				float per3 = 0f;	// インパクト効果確率
				
				float.TryParse(GoeDataTableManager.Instance.GetText(800002041), out bonus1);
				// bonus1, per2 and bonus2 are scaled by 0.01 from percent values, while per1 and
				// per3 are used as read.
				bonus1 *= 0.01f;
				float.TryParse(GoeDataTableManager.Instance.GetText(800002042), out per1);
				float.TryParse(GoeDataTableManager.Instance.GetText(800002043), out per2);
				per2 *= 0.01f;
				float.TryParse(GoeDataTableManager.Instance.GetText(800002044), out bonus2);
				bonus2 *= 0.01f;
				float.TryParse(GoeDataTableManager.Instance.GetText(800002045), out per3);
				
				// The estimate is computed in float. For example, atk 1000, bonus1 3.0, def 500
				// and per1 1 give 2500 for the first term; with per3 0 the second term adds
				// nothing, and 2500 > hp 2000 clears the warning.
				if ((userAtk * bonus1 - enemyDef) * per1 + (userAtk * per2 * bonus2 - enemyDef) * per3 > enemyHp) {
					// 倒せるので危険度の対象から外す
					dangerType = DangerTypes.None;
				}
			}
		}
		
		return dangerType;
	}
}
