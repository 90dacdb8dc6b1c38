/*
 * Applies a normal or deadly poison buff to the battle controller of the parent skill, but only
 * for unit types not listed in the early switch and only while that controller is running. The
 * strength starts from the parent skill's attack power, scaled by atkPowerRate and any critical
 * ratio. The poison table turns it into a stack count, which is added to what the target already
 * carries, turned into a level, and then into a per-turn value that accounts for the target's
 * resistance. A deadly poison absorbs an existing normal poison, and a normal poison landing on
 * deadly poison stacks onto the deadly one.
 */
using UnityEngine;
using System.Collections;
using GameDataEnums;


[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillPoisonBuffElement2")]
public class BriterenSkillPoisonBuffElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// Only NormalPoison and DeadlyPoison produce a buff; any other value makes RunElement return
	/// before anything is applied.
	/// </summary>
	public NorvaLixPoisonTable.PoisonType poisonType;

	public string buffIdleSkillName;	// バフ待機時のスキル
	public string buffInvalidSkillName;	// バフ継続エフェクトが無効にされた時のスキル
	public string buffBreakSkillName;	// バフ打ち消し効果を受けた時のスキル
	public string buffDamageSkillName;	// バフダメージを受けた時のスキル
	public string buffAttackSkillName;	// バフダメージ攻撃を行った時のスキル
	public string buffTurnEndSkillNameS;	// ターン終了時に出すスキル、小
	public string buffTurnEndSkillNameM;	// ターン終了時に出すスキル、中
	public string buffTurnEndSkillNameL;	// ターン終了時に出すスキル、大

	[Header("相手が無敵中は効果を発動しないかどうか")]
	public bool invalidIfTargetKnockbackMuteki;	// ノックバック無敵中ならスキルの発動を行わないか
	public bool invalidIfTargetBuffMuteki = false;		// バフ無敵中(ワリッツバフ中、エル＆プーカメレオン能力中)なら効果を行わないかどうか
	public float atkPowerRate = 1.0f;					// ダメージに乗算する倍率

    // アセットバンドルを取得する
    public override void GetAssetBundles(ArrayList abnames)
	{
		// Each of the eight skill names is added as it is, unset ones included.
		abnames.Add(buffIdleSkillName);
		abnames.Add(buffInvalidSkillName);
		abnames.Add(buffBreakSkillName);
		abnames.Add(buffDamageSkillName);
		abnames.Add(buffAttackSkillName);
		abnames.Add(buffTurnEndSkillNameS);
		abnames.Add(buffTurnEndSkillNameM);
		abnames.Add(buffTurnEndSkillNameL);
	}
	
	// エレメント実行時の処理
	public override void RunElement()
	{
		if (onceFlag) {
			return;
		}
		if (recoveryFlag) {
			return;
		}
		if (parentSkillManagerScr == null) {
			return;
		}
		NorvaLixController2 targetBtlCtrl = parentSkillManagerScr.GetBattleController();
		if (targetBtlCtrl == null) {
			return;
		}
		// Resistance is read once and used both for the level-1 immunity test and for the final
		// per-turn value.
		int poisonResist = targetBtlCtrl.poisonResistNo;

		// サポーターの場合は無効
		switch (targetBtlCtrl.myUnitType) {
		case NorvaLix.UnitType.None:
		case NorvaLix.UnitType.Princess:
		case NorvaLix.UnitType.Gimmick:
		case NorvaLix.UnitType.Coin:
		case NorvaLix.UnitType.Bullet:
		case NorvaLix.UnitType.Item:
		case NorvaLix.UnitType.Supporter:
		case NorvaLix.UnitType.Summon:
			return;
		default:
			break;
		}
		// A controller that is not running gets no poison.
		if (!targetBtlCtrl.IsRunning()) {
			return;
		}

		NorvaLix.BuffType type;
		if (poisonType == NorvaLixPoisonTable.PoisonType.NormalPoison) {
			type = NorvaLix.BuffType.Poison;
		} else if (poisonType == NorvaLixPoisonTable.PoisonType.DeadlyPoison) {
			type = NorvaLix.BuffType.DeadlyPoison;
		} else {
			// 対応してない場合は何もしない
			return;
		}

		// ノックバック無敵中は発動しない
		if (invalidIfTargetKnockbackMuteki && targetBtlCtrl.IsMuteki()) {
			return;
		}
		// バフ無敵中は発動しない
		if (invalidIfTargetBuffMuteki) {
			if (targetBtlCtrl.IsMutekiBuff() || targetBtlCtrl.IsEnabledSweetsShield()) {
				return;
			}
		}

		// すでにバフ状態だったら特殊操作を行うか調べる
		bool addBuffChance = targetBtlCtrl.CheckAddBuff(type);
		if (addBuffChance == false) {
			return;
		}
		// A table value of zero at level 1 for this resistance counts as full immunity, so nothing
		// is applied.
		if (NorvaLixManager.Instance.poisonTable.GetPoisonValueFromLevel(1, poisonResist, poisonType) == 0) {
			return;
		}

		// 敵状態の時は味方がやったバフは効果を受けない
		NorvaLixController2 topOwner = GetTopOwnerBattleController();
		if (topOwner != null) {
			if (NorvaLixManager.Instance.IsInvalidatedDamageByAutoNPC(topOwner)) {
				return;
			}
		}

		// スキルの攻撃力を取得する
		float bapow = parentSkill.GetSkillAtkPower();
		// Example: skill power 200 with atkPowerRate 1.5 gives 300 before any critical.
		float apow = bapow * atkPowerRate;

		// クリティカルが出るか判断する
		int criticalPower = parentSkill.GetSkillCriticalPower();
		float ratio;
		bool isCritical = targetBtlCtrl.CheckCritical(criticalPower, out ratio);
		// Only a critical multiplies the power and sends the notification, and the notification
		// carries the already multiplied power.
		if (isCritical) {
			apow *= ratio;

			// 会得処理
			if (NorvaLixManager.Instance != null) {
				NorvaLixManager.Instance.NotifySkillBuff(targetBtlCtrl, type, 1, apow, targetBtlCtrl.GetTargetPoint(), true);
			}
		}

		// The float power is truncated, so 300.9 is passed as 300, and the table turns it into the
		// number of stacks this hit adds.
		int onceCount = NorvaLixManager.Instance.poisonTable.GetPoisonAdd((int)(apow), poisonType);

		GoeBuff2 buff;

		// Normal poison on a target that already has deadly poison is promoted, so the new stacks
		// go onto the deadly buff instead of creating a second buff.
		if (type == NorvaLix.BuffType.Poison) {
			buff = targetBtlCtrl.GetBuff(NorvaLix.BuffType.DeadlyPoison);
			if (buff != null) {
				type = NorvaLix.BuffType.DeadlyPoison;
			}
		} else if (type == NorvaLix.BuffType.DeadlyPoison) {
			// Deadly poison on a target with normal poison takes over the normal buff's remaining
			// count: with 4 left and onceCount 3, onceCount becomes 7, and the normal buff is
			// deleted.
			buff = targetBtlCtrl.GetBuff(NorvaLix.BuffType.Poison);
			if (buff != null) {
				int beforeCount = buff.repeatCount;	// ターン終了時回数

				// 自然治癒の解除
				onceCount = onceCount + beforeCount;

				// 重ね掛けなら消す
				targetBtlCtrl.DeleteSkillBuff(NorvaLix.BuffType.Poison, true);
			}
		}

		int totalCount = 0;

		// スキルとして設定されたバフを検索する
		buff = targetBtlCtrl.GetBuff(type);
		if (buff != null) {
			// 付与された回数を取得する
			totalCount += buff.repeatCount;
		}

		// 今回の分を足し込んで累計状態を計算する
		totalCount += onceCount;

		// 累計回数からレベルを求める
		int plvl = NorvaLixManager.Instance.poisonTable.GetPoisonLevel(totalCount);

		// 毒か猛毒かからテーブルを探すのを区別する
		NorvaLixPoisonTable.PoisonType pt = NorvaLixPoisonTable.PoisonType.NormalPoison;
		if (type == NorvaLix.BuffType.DeadlyPoison) {
			pt = NorvaLixPoisonTable.PoisonType.DeadlyPoison;
		}

		// 耐性込みの値を求める
		int pd = NorvaLixManager.Instance.poisonTable.GetPoisonValueFromLevel(plvl, poisonResist, pt);
		// Example: a table value of 500 becomes 0.05.
		float atk = pd * 0.0001f;	// 表示上4ケタで割ってやる

		// バフにセットする

		// ターン終了時に出すスキルはキャラの大きさによって選ぶ
		string buffTurnEndSkillName = buffTurnEndSkillNameS;
		// Small is the default, so any size other than Middle or Large uses the S skill.
		NorvaLix.ModelSizeType modelSize = targetBtlCtrl.GetModelSizeType();
		if (modelSize == NorvaLix.ModelSizeType.Middle)
		{
			buffTurnEndSkillName = buffTurnEndSkillNameM;
		}
		else if (modelSize == NorvaLix.ModelSizeType.Large)
		{
			buffTurnEndSkillName = buffTurnEndSkillNameL;
		}

		// バトルスクリプトにバフを付与指示
		targetBtlCtrl.SetSkillBuff(type, onceCount, atk, plvl, buffIdleSkillName, buffInvalidSkillName, buffBreakSkillName, buffDamageSkillName, buffAttackSkillName, buffTurnEndSkillName, GetTopOwnerID());
	}
}
