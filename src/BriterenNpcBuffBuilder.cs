/*
 * Picks at most one battle buff for a player controller, in priority order. First comes a coin-up
 * buff read from mst_extra_coin_buff. Next is a job-specific buff, which needs a listed weapon
 * equipped (Satan gets one unconditionally). Last is an anti-air buff from the avatar's current
 * equipment. Each helper returns null when its condition fails, which passes control to the next
 * step. Weapon matches compare GetEquipWeaponItemId against a fixed id per job.
 */
using UnityEngine;

/// <summary>
/// 特殊効果発動のバトルバフ作成クラス
/// </summary>
public sealed class BriterenNpcBuffBuilder
{
	// 金策用効果量
	private static int[] m_KingolDoubleUpCoinBonus = { 0, 45, 78, 111, 134, 154, 171, 187, 200, 211, 222 };

	/// <summary>
	/// 先発効果オブジェクト作成
	/// </summary>
	/// <returns></returns>
	public static BriterenNpcBuff Create(BriterenPlayerBattleController2 pbc)
	{
		BriterenNpcBuff result = null;

		if (pbc == null)
			return null;

		//
		// パフェ＋キャラ共通
		//
		// ドロップアイテム培養槽
		result = CreateCoinUpBuff(pbc);
		// A coin-up buff wins outright; the job and anti-air checks are not reached.
		if (result != null)
			return result;

		//
		// キャラごとの効果
		//
		switch(pbc.GetJob())
		{
			// サタン
			case (int)BriterenOrganizedJob2.Satan:
				result = CreateSatanNpcBuff();
				break;
			// 神崎ウィザード杖
			case (int)BriterenOrganizedJob2.KanzakiWizard:
			case (int)BriterenOrganizedJob2.KanzakiWizardHope:
				result = CreateNpcBuffByWeapon(pbc, 50451, BriterenNpcBuff.Types.KanzakiWizSTST);
				break;
			// セイバー
			case (int)BriterenOrganizedJob2.Saver:
				result = CreateNpcBuffByWeapon(pbc, 10650, BriterenNpcBuff.Types.SaverWithExcalibur);
				break;
			// 弓兵
			case (int)BriterenOrganizedJob2.Archer:
				result = CreateNpcBuffByWeapon(pbc, 10651, BriterenNpcBuff.Types.ArcherWithCaladbolg);
				break;
			// 初号機
			case (int)BriterenOrganizedJob2.EVA01:
				{
					// The buff applies only when the cast succeeds and rampage mode is off;
					// otherwise result stays null and the anti-air check runs.
					GoeEva1stPlayerBattleController eva = pbc as GoeEva1stPlayerBattleController;
					if (eva != null && !eva.IsRampageMode())
					{
						result = CreateNpcBuffByWeapon(pbc, 129550, BriterenNpcBuff.Types.Eva1stWithPositronRifle);
					}
				}
				break;
			// 零号機
			case (int)BriterenOrganizedJob2.EVA00:
				result = CreateNpcBuffByWeapon(pbc, 219550, BriterenNpcBuff.Types.Eva0thWithN2Missile);
				break;
			// ランサー
			case (int)BriterenOrganizedJob2.LancerHaruta:
				result = CreateNpcBuffByWeapon(pbc, 30551, BriterenNpcBuff.Types.LancerWithGaeBolg);
				break;
			// 魔想＋さやか
			case (int)BriterenOrganizedJob2.MasouSayaka:
				result = CreateNpcBuffByWeapon(pbc, 10454, BriterenNpcBuff.Types.MasouSayaka);
				break;
			// 魔想＋杏子
			case (int)BriterenOrganizedJob2.MasouKyoko:
				result = CreateNpcBuffByWeapon(pbc, 30452, BriterenNpcBuff.Types.MasouKyoko);
				break;
			// 魔想＋マミ
			case (int)BriterenOrganizedJob2.MasouMami:
				result = CreateNpcBuffByWeapon(pbc, 120453, BriterenNpcBuff.Types.MasouMami);
				break;
			// 星霊 ルーシィ
			case (int)BriterenOrganizedJob2.Fairy_AquariusLucy:
				result = CreateNpcBuffByWeapon(pbc, 440551, BriterenNpcBuff.Types.LucyWithAquariusKey);
				break;
			// 巫女
			case (int)BriterenOrganizedJob2.Miko:
				result = CreateNpcBuffByWeapon(pbc, 20651, BriterenNpcBuff.Types.ReliefBow);
				break;
			// リズ
			case (int)BriterenOrganizedJob2.Avarice:
				result = CreateNpcBuffByWeapon(pbc, 10652, BriterenNpcBuff.Types.SevenSinLizSword);
				break;
			// 憤怒 ベルフェ
			case (int)BriterenOrganizedJob2.Rage:
				result = CreateNpcBuffByWeapon(pbc, 170650, BriterenNpcBuff.Types.SevenSinGroundGladius);
				break;
			// 2号機
			case (int)BriterenOrganizedJob2.EVA02:
				result = CreateNpcBuffByWeapon(pbc, 10653, BriterenNpcBuff.Types.Eva2ndWithThunderSpear);
				break;
			case (int)BriterenOrganizedJob2.Kyoko_2nd:
				result = CreateNpcBuffByWeapon(pbc, 10654, BriterenNpcBuff.Types.MagiAmonSword);
				break;
			case (int)BriterenOrganizedJob2.MagiAladdin:
				result = CreateNpcBuffByWeapon(pbc, 40650, BriterenNpcBuff.Types.MagiAladdinStaff);
				break;
			// These two jobs reuse the weapon ids and buff types of Avarice and Rage.
			case (int)BriterenOrganizedJob2.RizNoNai:
				result = CreateNpcBuffByWeapon(pbc, 10652, BriterenNpcBuff.Types.SevenSinLizSword);
				break;
			case (int)BriterenOrganizedJob2.HaruNoNai:
				result = CreateNpcBuffByWeapon(pbc, 170650, BriterenNpcBuff.Types.SevenSinGroundGladius);
				break;
		}

		// Jobs without a case, and jobs without the matching weapon, fall through to the anti-air
		// buff.
		if (result != null)
			return result;

		//
		// 全キャラ共通効果
		//
		// 迎撃兵装記述
		result = CreateAntiAirWeaponBuff(pbc);
		return result;
	}

	/// <summary>
	/// 武器ＩＤによるタイプを指定して先発効果オブジェクトを作成
	/// </summary>
	/// <param name="pbc">バトルキャラ</param>
	/// <param name="weaponId">装備武器ＩＤ</param>
	/// <param name="appendNpcBuffType">装備武器由来の先発先発効果</param>
	/// <returns></returns>
	private static BriterenNpcBuff CreateNpcBuffByWeapon( BriterenPlayerBattleController2 pbc, int weaponId, BriterenNpcBuff.Types	appendNpcBuffType)
	{
		BriterenNpcBuff result = null;
		
		if (pbc != null)
		{
			int equipId = pbc.GetEquipWeaponItemId();
			// equipId must be positive, so a missing weapon never matches.
			if (equipId > 0 && equipId == weaponId)
			{
				// フィールドスキル値(指定なし)
				result = new BriterenNpcBuff(appendNpcBuffType, 0);
				// These fields are set after construction. GuiText was already built with Value 0
				// and does not depend on them.
				result.JobID = pbc.GetJob();
				result.charaNpcFlag = pbc.charaNpcFlag;

				// コラボキャラは ヒロイン扱い
				bool isCollabo = GoeDataTableManager.Instance.IsCollaborationCharacterByNpcEquipItemCategories(result.JobID);
				if ( isCollabo )
				{
					// A collaboration character is always shown as NPC, overriding the
					// controller's flag.
					result.charaNpcFlag = true;
				}

				result.charaName = pbc.charaName;
			}
		}
		return result;
	}

	/// <summary>
	/// サタンの先発効果オブジェクト作成
	/// </summary>
	/// <returns></returns>
	private static BriterenNpcBuff CreateSatanNpcBuff()
	{
		BriterenNpcBuff	result = null;

		// 回復無効
		result = new BriterenNpcBuff(BriterenNpcBuff.Types.NonRecovery, 0);
		// Satan's buff needs no weapon check and is always flagged as NPC.
		result.JobID = (int)BriterenOrganizedJob2.Satan;
		result.charaNpcFlag = true;		// サタンはＮＰＣ

		return result;
	}

	/// <summary>
	/// 金策の先発効果オブジェクト作成
	/// </summary>
	/// <returns></returns>
	private static BriterenNpcBuff CreateCoinUpBuff(BriterenPlayerBattleController2 pbc)
	{
		// コインバフ

		// デッキに入っていない場合は処理しない
		if (pbc == null)
			return null;

		//ブレーカーステージ専用金策 
		GoeTableData	juz	= GoeDataTableManager.Instance.GetTableData("mst_extra_coin_buff");
		// Without the table, no coin buff exists, and Create moves on to the job checks.
		if (juz == null)
			return null;

		// 読み込みレベルを算出する
		int skillLevel		= 1;		//	survive_job_plusによる最大値が１だったので
		// Level 1 and job plus 1 remain in effect when a friend has no BattleData, or when the
		// player has no inventory info for the job.
		int jobPlusNum		= 1;	
		// フレンドの場合
		if (pbc.IsFriend())
		{
			// フレンドのスキルレベルが設定されている場合はその値を採用する
			if (GoeDynamicStatusManager.Instance.BattleData != null)
			{
				jobPlusNum = 0;	//	survive_job_plusによる最大値が１だったので
				// A friend with BattleData uses job plus 0 and the friend's skill level.
				skillLevel = GoeDynamicStatusManager.Instance.BattleData.GetFriendSkillLevel();
			}
		}
		// ユーザー所持の場合
		else
		{
			// ユーザーのステータスデータより算出する
			GoeInventoryInfo playerCharaInfo = GoeUserStatusManager.Instance.GetItemInfo(pbc.GetJob());
			if (playerCharaInfo != null)
			{
				skillLevel			= GoeDataTableManager.Instance.GetIntFromLabel("levelups", playerCharaInfo.itemLevel, "npc_skilllv");
				jobPlusNum			= playerCharaInfo.itemNum - 1;	// 性能補正値は 所持数 -1で算出する
				// For example, itemNum 4 gives 3, itemNum 0 gives -1 which clamps to 0, and
				// itemNum 20 clamps to 11.
				jobPlusNum			= Mathf.Clamp(jobPlusNum, 0, 11);
			}
		}

		// 読み込むカラムを決定する
		int id				= pbc.GetJob() * 100 + jobPlusNum;
		// The row id is job times 100 plus job plus, for example job 1234 with job plus 3 reads
		// row 123403, and skillLevel 2 reads column skill_lv2.
		string skillName	= "skill_lv" + skillLevel.ToString();
		if (juz.ContainsId(id) == false)
			return null;	// 指定したカラムが無ければ終了

		// IDとスキルレベルより取得する
		int jobPlusCoin = juz.GetIntFromId(id, skillName);

		// Zero or a negative value means no coin effect, so the later steps get their chance.
		if (jobPlusCoin <= 0)	// 取得を要求した場合に1以上でない場合は効果を無効にしたいため return する (nullを返却して先発効果を無効にしている)
			return null;

		// 先発効果オブジェクト作成
		BriterenNpcBuff result = new BriterenNpcBuff(BriterenNpcBuff.Types.CoinUp, jobPlusCoin);
		//【魔法少女まどか☆マギカ】ステージスキルの効果が更新されないバグ修正
		result.JobID = pbc.GetJob();
		// コインは npc_only でUI表記を区別する
		GoeTableData table = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
		int	npcOnly	= table.GetIntFromId(result.JobID, "npc_only");
		// npc_only set to 1 forces NPC display; any other value copies the controller's flag.
		if (npcOnly == 1)
		{
			result.charaNpcFlag = true;		// キャラは ＮＰＣ扱い
		}
		else
		{
			result.charaNpcFlag = pbc.charaNpcFlag;
		}

		return result;
	}

	/// <summary>
	/// 迎撃兵装（サブウェポン）による先発効果オブジェクト作成
	/// </summary>
	/// <returns></returns>
	private static BriterenNpcBuff CreateAntiAirWeaponBuff(BriterenPlayerBattleController2 pbc)
	{
		if (pbc == null)
			return null;

		if (pbc.myAvatar == null)
			return null;

		BriterenAvatarRequest avatar = pbc.myAvatar.GetNowEquip();
		if (avatar == null)
			return null;

		// Only equipment that reports an anti-air weapon produces this buff.
		if (!avatar.IsEquipAntiAirWeapon())
			return null;

		//=============================================================
		// 迎撃システム対応
		// 第2、第3の引数をint値からジョブIDと兵装IDに変更、第4引数削除
		// 他の兵装と方法を統一
		//=============================================================
		BriterenNpcBuff result = new BriterenNpcBuff(BriterenNpcBuff.Types.AntiAir, 0,
			pbc.GetJob(), pbc.GetEquipWeaponItemId());
		// The constructor fills only OwnerJobID and EquipID, so JobID is set here as well.
		result.JobID		= pbc.GetJob();

		
		result.charaNpcFlag = pbc.charaNpcFlag;
		result.charaName	= pbc.charaName;
		
		// 同じキャラはバフを適用しない
		System.Collections.Generic.List<BriterenNpcBuff> playerBuff = GoeDynamicStatusManager.Instance.BattleData.NpcBuffs;
		for (int i = 0; i < playerBuff.Count; i++)
		{
			if (playerBuff[i] == null)
				continue;
			if (playerBuff[i].Type != BriterenNpcBuff.Types.AntiAir)
				continue;
			// If an AntiAir buff owned by this same job already sits in NpcBuffs, the new buff
			// goes into PauseNpcBuffs instead. Returning null then keeps it from being applied
			// twice.
			if (playerBuff[i].OwnerJobID == pbc.GetJob())
			{
				// 同キャラクターの場合  サブ効果が重複しないようにキャラステ効果から外す（サブの通常攻撃時に発動する）
				GoeDynamicStatusManager.Instance.BattleData.PauseNpcBuffs.Add(result);
				return null;
			}
		}
		return result;
	}
}
