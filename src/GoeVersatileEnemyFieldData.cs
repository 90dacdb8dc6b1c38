using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// あらゆることができる敵の基本フィールドデータ
/// </summary>
public class GoeVersatileEnemyFieldData : MonoBehaviour {
	/// <summary>
	/// ロードするファイル名（expaで固定のためexpaは不要）
	/// </summary>
	/// <returns>ファイル名</returns>
	public virtual List<string> GetAssetBundleNames() {
		// The base class has no fallback skills, so there is nothing to load.
		return new List<string>();
	}

	/// <summary>
	/// 敵の種別を取得する
	/// </summary>
	/// <returns>敵の種別</returns>
	public virtual ActionType GetActionType() {
		return ActionType.None;
	}

	/// <summary>
	/// 状態異常の監視タイプを設定する
	/// </summary>
	/// <returns>状態異常の監視タイプ</returns>
	public virtual MonitorBuffType GetMonitorBuffType() {
		return MonitorBuffType.None;
	}

	/// <summary>
	/// 状態異常の条件
	/// </summary>
	/// <returns>状態異常の条件</returns>
	public virtual List<NorvaLix.BuffType> GetMonitoredBuffTypes() {
		// Null means no monitored buffs, and the controller then keeps its normal skill.
		return null;
	}

	/// <summary>
	/// 状態異常の条件を満たしていない場合に使用するスキル
	/// </summary>
	/// <returns>状態異常を満たしていない際にキャストする機能</returns>
	public virtual List<string> GetSkillNamesForBuffExpired() {
		return null;
	}

	/// <summary>
	/// 状態異常の条件を判定する
	/// </summary>
	/// <returns>判定結果（falseの場合は通常使用するスキルをスキップし、状態異常を満たしていない種類に応じて別のスキルを使用する）</returns>
	public virtual bool IsMonitorBuff() {
		// The base class never monitors buffs.
		return false;
	}

	public enum ActionType {
		None,
		MonitorBuff, // 状態異常の条件を満たしていない場合に使用するスキルが登録されている場合、判定を行う
	}

	public enum MonitorBuffType {
		None,
		/// <summary>
		/// Both values are only checked when the action type is MonitorBuff.
		/// </summary>
		ExpiredAnyOne, // 1つでも条件が解除されている（どうかを判定する）
		ExpiredAll,    // すべての条件が解除されている（どうかを判定する）
	}
}
