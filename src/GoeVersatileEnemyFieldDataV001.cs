/*
 * Fills in the versatile enemy's field data from inspector values: the action type, the monitor
 * type, the monitored buff list and the fallback skill names. Every non-empty fallback skill name
 * is added to the asset bundle list. IsMonitorBuff is a percentage roll against m_MonitorBuffRate,
 * so the monitored buff check does not run every time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// あらゆることができる敵のフィールドデータ v001
/// </summary>
public class GoeVersatileEnemyFieldDataV001 : GoeVersatileEnemyFieldData {
	[SerializeField]
	[Header("GoeVersatileEnemyFieldDataV001")]
	private ActionType m_ActionType;
	[SerializeField]
	private MonitorBuffType m_MonitorBuffType;
	[SerializeField]
	private List<NorvaLix.BuffType> m_MonitoredBuffTypes;
	[SerializeField]
	private List<string> m_SkillNamesForBuffExpired;
	/// <summary>
	/// A chance in percent; 100 means the buff check runs every time.
	/// </summary>
	[SerializeField]
	private int m_MonitorBuffRate = 100;

	/// <summary>
	/// ロードするファイル名（expaで固定のためexpaは不要）
	/// </summary>
	/// <returns>ファイル名</returns>
	public override List<string> GetAssetBundleNames() {
		// The base returns a new empty list, so adding to it changes no shared list.
		List<string> list = base.GetAssetBundleNames();
		if (this.m_SkillNamesForBuffExpired != null && this.m_SkillNamesForBuffExpired.Count > 0) {
			for (int i = 0; i < this.m_SkillNamesForBuffExpired.Count; i++) {
				// Null or empty entries are skipped and not loaded.
				if (!string.IsNullOrEmpty(this.m_SkillNamesForBuffExpired[i])) {
					list.Add(this.m_SkillNamesForBuffExpired[i]);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// 敵の種別を取得する
	/// </summary>
	/// <returns>敵の種別</returns>
	public override ActionType GetActionType() {
		return this.m_ActionType;
	}

	/// <summary>
	/// 状態異常の監視タイプを設定する
	/// </summary>
	/// <returns>状態異常の監視タイプ</returns>
	public override MonitorBuffType GetMonitorBuffType() {
		return this.m_MonitorBuffType;
	}

	/// <summary>
	/// 状態異常の条件
	/// </summary>
	/// <returns>状態異常の条件</returns>
	public override List<NorvaLix.BuffType> GetMonitoredBuffTypes() {
		// May be null; the controller then keeps using its normal skill.
		return this.m_MonitoredBuffTypes;
	}

	/// <summary>
	/// 状態異常の条件を満たしていない場合に使用するスキル
	/// </summary>
	/// <returns>状態異常を満たしていない際にキャストする機能</returns>
	public override List<string> GetSkillNamesForBuffExpired() {
		return this.m_SkillNamesForBuffExpired;
	}

	/// <summary>
	/// 状態異常の条件を判定する
	/// </summary>
	/// <returns>判定結果（falseの場合は通常使用するスキルをスキップし、状態異常を満たしていない種類に応じて別のスキルを使用する）</returns>
	public override bool IsMonitorBuff() {
		// Random.Range with ints excludes 100, so it yields 0 to 99. A rate of 30 passes on 0 to
		// 29, which is 30 percent; 0 or below never passes, and 100 or above always passes.
		return Random.Range(0, 100) < this.m_MonitorBuffRate;
	}
}
