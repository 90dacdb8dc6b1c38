/*
 * Player battle controller that swaps in restraint weapon skills while the equipped weapon matches
 * the job's special-skill weapon and uses remain. Tap and normal attacks then take their skill
 * name from a list indexed by deviceAttackIndex. A drop fires a skill chosen by skill level and
 * spends one use. Initialize refills the use count from m_RestraintWeaponMaxUsageCount on battle
 * start, skill preview restart, next wave, retry and continue. Resume and LateRecovery save and
 * restore the count through NorvaLixResume. While the weapon is equipped, the controller also
 * reports a special attack buff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エルヴィン・スミスを管理するクラスです
/// </summary>
public class BriterenErwinSmithPlayerBattleController : BriterenSingekiPlayerBattleController2
{
	/// <summary>
	/// 拘束具の武器をデバッグで装備状態にするかどうかのフラグ
	/// </summary>
	[SerializeField][Header("BriterenErwinSmithPlayerBattleController")]
	private bool m_DebugIsEquippedSpecialWeapon = false;

	/// <summary>
	/// 拘束具の武器を使用できる最大回数
	/// </summary>
	[SerializeField]
	private int m_RestraintWeaponMaxUsageCount = 0;

	/// <summary>
	/// 拘束具の武器を使用した回数
	/// </summary>
	private int m_RestraintWeaponUsageCount = 0;

	// 拘束具の武器を使用したときのスキル
	[SerializeField]
	private List<string> m_RestraintWeaponSkillNames = new List<string>();	// スキル名最大4つ　添字0から3

	// タップスキル、通常スキルを拘束具の武器を使用したときのスキルにするリスト
	// 拘束具の武器だけ、タップしても通常攻撃（スラッシュ）になってしまうため、通常攻撃をスキルに変えるために用意した
	// 必ず要素数を１つ＋する　なぜなら、通常攻撃(左クリック）の配列と、タップスキルの配列が２つあり、最初の要素にnullを入れるため、要素数は拘束具の武器の威力の数＋１になる
	[SerializeField]
	private List<string> m_TapAndNormalSkillNamesByRestraintWeapon = new List<string>();

	/// <summary>
	/// アセットバンドル名群を取得する
	/// </summary>
	/// <param name="assetBundleNames"></param>
	protected override void getAssetBundleNames(ArrayList assetBundleNames)
	{
		// Base names come first; the restraint weapon skills are appended after them, so the same
		// pool loads both.
		base.getAssetBundleNames(assetBundleNames);

		if (assetBundleNames != null)
		{
			// 拘束具の武器を使用したときのスキルはアセットバンドル名に入れる
			for (int i = 0; i < m_RestraintWeaponSkillNames.Count; i++)
			{
				// Empty entries are skipped, for example the leading placeholder slot in the tap
				// and normal list.
				if (string.IsNullOrEmpty(m_RestraintWeaponSkillNames[i]) == false)
				{
					assetBundleNames.Add(m_RestraintWeaponSkillNames[i]);
				}
			}
			for (int i = 0; i < m_TapAndNormalSkillNamesByRestraintWeapon.Count; i++)
			{
				if (string.IsNullOrEmpty(m_TapAndNormalSkillNamesByRestraintWeapon[i]) == false)
				{
					assetBundleNames.Add(m_TapAndNormalSkillNamesByRestraintWeapon[i]);
				}
			}
		}
	}

	/// <summary>
	/// 特攻ボーナスを取得する
	/// </summary>
	public override BriterenNpcBuff GetSpecialBuffAbility()
	{
		// 拘束具の武器の場合は特攻ボーナスを適用する
		if (IsEquippedSpecialWeapon())
		{
			// Value is 0 and the NPC flag is true; the buff type alone identifies the effect, and
			// its text id is resolved inside the BriterenNpcBuff constructor.
			return new BriterenNpcBuff(BriterenNpcBuff.Types.AttackOnTitanErwinTrick, 0, GetJob(), true);
		}

		return null;
	}

	/// <summary>
	/// カメラをドロップ時の動きを開始する
	/// </summary>
	/// <returns></returns>
	protected override IEnumerator startDeviceMoveDrop()
	{
		yield return StartCoroutine(waitTime(0.1f));

		// This is the default stiffness after the drop. It is replaced by the fired skill's
		// intervalTime only when a skill object actually comes back.
		float skillWaitTime = skillEndWaitTime;

		// 拘束具の武器を装備していて、かつ使用可能回数が残っている場合
		if (IsEquippedSpecialWeapon() && 0 < m_RestraintWeaponUsageCount)
		{
			resetWireTarget();
			endWireShot();

			yield return StartCoroutine(waitTime(rotatoinAttackEndTime));

			// 横揺れ防止対策として、下の2行は必ずここに記載する
			ResetDirLockTime();
			SetDirMode(NorvaLix.DirMode.TargetEnemy);

			// 左右を固定値に上書きする
			FixedTargetLeftRightTransform(GetEnemyTargetPoint());

			// 継続攻撃の有無
			bool isContinueAttack = IsContinueAttack();

			// 継続攻撃する場合
			if (isContinueAttack)
			{
				// 使用可能回数を１減らす
				m_RestraintWeaponUsageCount--;

				// 攻撃を開始する

				int useSkillIndex = GetSkillLevel() - 1;

				// Skill level is 1-based and the list is 0-based, so level 3 fires index 2. An
				// out-of-range level fires nothing, but the use is still spent and the default
				// wait still applies.
				if(0 <= useSkillIndex && useSkillIndex < m_RestraintWeaponSkillNames.Count)
				{
					var skill = ExecMainAssetPoolSkill(m_RestraintWeaponSkillNames[useSkillIndex]);
					if (skill != null)
					{
						skillWaitTime = skill.intervalTime;
					}
				}

				// 攻撃後の硬直
				yield return StartCoroutine(waitTime(skillWaitTime));
			}
		}
		else
		{
			// タップドロップのスキル名が設定されていれば優先して使用する
			if (deviceAttackMode == DeviceAttackMode.TapSkill && string.IsNullOrEmpty(tapDropSkillName) == false)
			{
				// A tap-drop skill name takes priority only in TapSkill mode; otherwise the normal
				// drop skill runs.
				GoDirectSkill(tapDropSkillName);
			}
			else
			{
				GoDirectSkill(dropSkillName);
			}

			// スキルがヒットストップしている間は待つ
			while (mySkillManager.IsHitStop())
			{
				// The wire reset and the wait start only after the hit stop has ended.
				yield return new WaitForEndOfFrame();
			}

			resetWireTarget();
			endWireShot();

			yield return StartCoroutine(waitTime(skillWaitTime));

			// 横揺れ防止対策として、下の2行は必ずここに記載する
			ResetDirLockTime();

			// 横ブレを抑えるためにドロップの向きをstayの方向にリセット
			Vector3 dir = myTransform.forward;
			// Zeroing x keeps only the y and z parts of forward. For example, (0.6, 0, 0.8)
			// becomes (0, 0, 0.8), which normalizes to (0, 0, 1).
			dir.x = 0.0f;
			dir.Normalize();
			SetDir(dir);

			// 左右の向きは箱庭を基準にする
			SetDirMode(NorvaLix.DirMode.TargetEnemy);
		}

		// Both branches end here, including the case where continue attack was false and no use
		// was spent.
		ChangeDeviceMoveMode(DeviceMoveMode.None);
	}

	/// <summary>
	/// スキル間の時間かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsSkillInterval()
	{
		// Second attack mode also counts as a skill interval, on top of whatever the base class
		// reports.
		return base.IsSkillInterval() || Is2ndAttackMode();
	}


	/// <summary>
	/// バトルを初期化するとき通知される
	/// </summary>
	public override IEnumerator NotifyBattleInitialize()
	{
		// The use count is refilled before the base initialization enumerator is created and
		// returned.
		Initialize();

		return base.NotifyBattleInitialize();
	}

	/// <summary>
	/// スキルプレビューを再開するとき通知される
	/// </summary>
	public override void RestartSkillPreView()
	{
		base.RestartSkillPreView();
		Initialize();
	}

	/// <summary>
	/// 次のウェーブに遷移するとき通知される
	/// </summary>
	public override void NortifySetupNextWaveState()
	{
		base.NortifySetupNextWaveState();
		Initialize();
	}
	/// <summary>
	/// バトルをリトライするときに通知される
	/// </summary>
	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		Initialize();
	}
	/// <summary>
	/// バトルをコンティニューするときに通知される
	/// </summary>
	public override void NotifyBattleContinue(bool powerUpFlag)
	{
		base.NotifyBattleContinue(powerUpFlag);
		Initialize();
	}

	/// <summary>
	/// 初期化する
	/// </summary>
	private void Initialize()
	{
		// 拘束具の武器の使用可能回数を初期化する
		m_RestraintWeaponUsageCount = m_RestraintWeaponMaxUsageCount;
	}

	/// <summary>
	/// 装備している武器は特攻ボーナスが適用されるかどうか
	/// </summary>
	/// <returns></returns>
	private bool IsEquippedSpecialWeapon()
	{
		// Without a manager, or without special-skill data for this job, the weapon never counts
		// as special.
		if (NorvaLixManager.Instance != null)
		{
			// 特攻キャラに適用される特攻武器のIDを渡す
			var special = NorvaLixManager.Instance.GetSpecialSkillData(GetJob());
			if (special != null)
			{
				// 装備している武器のIDより既存の条件チェック
				if (special.ItemWeaponId.Equals(GetEquipWeaponItemId()))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// メインアセットプールのスキルを発動する
	/// </summary>
	/// <param name="skillName"></param>
	/// <returns></returns>
	private GoeSkill2 ExecMainAssetPoolSkill(string skillName)
	{
		// スキルを発動する
		GoeSkill2 skill = null;
		// Returns null when there is no skill manager, when the pool returns no object, or when
		// that object lacks GoeSkill2; callers then keep their default wait.
		if (mySkillManager != null)
		{
			GameObject obj =	mySkillManager.ExecMainAssetPoolSkill(	GetTopOwnerID(),
																		GetID(),
																		skillName,
																		GetAtkPower(),
																		GetAtkAttribute(),
																		GetAtkCriticalPower(),
																		GetAtkHitRitu());
			if (obj != null)
			{
				skill = obj.GetComponent<GoeSkill2>();
			}
		}

		return skill;
	}

	/// <summary>
	/// 通常スキル名取得
	/// </summary>
	/// <returns></returns>
	protected override string GetNormalSkillName()
	{
		// 拘束具の武器を装備していて、かつ使用可能回数が残っている場合、通常攻撃のスキル名を返却する
		if (IsEquippedSpecialWeapon() && 0 < m_RestraintWeaponUsageCount)
		{
			// While uses remain, this replaces the base normal skill even when the list yields
			// string.Empty.
			return GetSkillNameByRestraintWeapon();
		}

		return base.GetNormalSkillName();
	}

	/// <summary>
	/// タップスキル名取得
	/// </summary>
	/// <returns></returns>
	protected override string GetTapSkillName()
	{
		// 拘束具の武器を装備していて、かつ使用可能回数が残っている場合、タップスキルのスキル名を返却する
		if (IsEquippedSpecialWeapon() && 0 < m_RestraintWeaponUsageCount)
		{
			return GetSkillNameByRestraintWeapon();
		}

		return base.GetTapSkillName();
	}

	/// <summary>
	/// 拘束具の武器を使用したときのスキル名を取得する
	/// </summary>
	/// <returns></returns>
	private string GetSkillNameByRestraintWeapon()
	{
		// The index comes straight from deviceAttackIndex. An out-of-range index or an empty entry
		// returns string.Empty rather than the base skill name.
		if(m_TapAndNormalSkillNamesByRestraintWeapon != null && 0 <= deviceAttackIndex && deviceAttackIndex < m_TapAndNormalSkillNamesByRestraintWeapon.Count)
		{
			if(!string.IsNullOrEmpty(m_TapAndNormalSkillNamesByRestraintWeapon[deviceAttackIndex]))
			{
				return m_TapAndNormalSkillNamesByRestraintWeapon[deviceAttackIndex];
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// 中断から復帰
	/// </summary>
	/// <param name="key"></param>
	public override void Resume(string key)
	{
		base.Resume(key);

		if (NorvaLixResume.Instance != null)
		{
			// The key prefix keeps this value separate from other saved state; LateRecovery reads
			// it back under the same name.
			NorvaLixResume.Instance.SetInt(key + "restraintWeaponUsageCount",	m_RestraintWeaponUsageCount);
		}
	}
	
	/// <summary>
	/// 配置リソース再取得後から実行
	/// </summary>
	/// <param name="key"></param>
	public override void LateRecovery(string key)
	{
		base.LateRecovery(key);

		if (NorvaLixResume.Instance != null)
		{
			// This overwrites any refilled value, so a resumed battle keeps the uses it had left.
			m_RestraintWeaponUsageCount = NorvaLixResume.Instance.GetInt(key + "restraintWeaponUsageCount");
		}
	}

	/// <summary>
	/// 継続攻撃するかどうか
	/// </summary>
	/// <returns></returns>
	private bool IsContinueAttack()
	{
		if (NorvaLixManager.Instance != null)
		{
			// バトル終了後はtrueを返却してしまうため、先に判定しておく
			if (NorvaLixManager.Instance.battleState == NorvaLixManager.BattleState.Win ||
				NorvaLixManager.Instance.CheckWinGeneral())
			{
				// A won battle stops the follow-up attack even if IsBattle would still return
				// true.
				return false;
			}
		}

		return IsBattle();
	}

	/// <summary>
	/// デバッグ用　指定した拘束具の武器スキルを発動する
	/// </summary>
	/// <param name="useSkillIndex"></param>
	public void DebugGoRestraintWeaponSkill(int useSkillIndex)
	{
		// Same bounds check as the drop path, but no use is spent and no wait follows.
		if (0 <= useSkillIndex && useSkillIndex < m_RestraintWeaponSkillNames.Count)
		{
			ExecMainAssetPoolSkill(m_RestraintWeaponSkillNames[useSkillIndex]);
		}
	}
}
