/*
 * Enemy whose normal skill sequence can be replaced by a fallback skill, depending on the buffs
 * currently on it. The rules come from a GoeVersatileEnemyFieldData component, which is found or
 * added in Awake. With action type None the base sequence always runs. With MonitorBuff, and only
 * when the field data's IsMonitorBuff check passes, the monitored buff list decides: ExpiredAll
 * falls back only when none of the listed buffs is present, and ExpiredAnyOne falls back when any
 * one is missing. The fallback runs the first listed skill name directly, or nothing when there is
 * none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// あらゆることができる敵のコントローラー
/// </summary>
public class GoeVersatileEnemyBattleController : GoeEnemyBattleController2 {
	protected GoeVersatileEnemyFieldData VersatileEnemyFieldData { get; private set; }

	protected override void Awake() {
		base.Awake();
		// Cached once here; GoNormalSkillSequence reads only this cached value.
		this.VersatileEnemyFieldData = this.GetVersatileEnemyFieldData();
	}

	protected override void getAssetBundleNames(ArrayList assetBundleNames) {
		// A null list is left untouched, and the base collection is skipped too.
		if (assetBundleNames == null) {
			return;
		}
		base.getAssetBundleNames(assetBundleNames);
		// Uses a fresh lookup, which adds a default component if none exists yet.
		assetBundleNames.AddRange(this.GetVersatileEnemyFieldData().GetAssetBundleNames());
	}

	public override void GoNormalSkillSequence(int sequenceNo) {
		var actionType = this.VersatileEnemyFieldData.GetActionType();
		// Action types other than None and MonitorBuff run no skill at all.
		if (actionType == GoeVersatileEnemyFieldData.ActionType.None) {
			base.GoNormalSkillSequence(sequenceNo);
		}
		else if (actionType == GoeVersatileEnemyFieldData.ActionType.MonitorBuff) {
			// Defaults to the normal sequence, so a failed IsMonitorBuff check, a None monitor
			// type, or an empty list keeps normal behaviour.
			bool isUseEnemySkill = true;
			if (this.VersatileEnemyFieldData.IsMonitorBuff()) {
				var buffType = this.VersatileEnemyFieldData.GetMonitorBuffType();
				if (buffType == GoeVersatileEnemyFieldData.MonitorBuffType.ExpiredAll) {
					// グループ化された条件（自分にかかっている状態異常や自分自身を対象とする）はすべて解除されているか判定する
					// なおリストの要素に不備がある場合は考慮しない
					var types = this.VersatileEnemyFieldData.GetMonitoredBuffTypes();
					// For example, with types [A, B] and A still on the enemy, the normal skill
					// runs; with neither present, the fallback runs.
					if (types != null && types.Count > 0) {
						isUseEnemySkill = false;
						for (int i = 0; i < types.Count; i++) {
							if (this.GetBuff(types[i]) != null) {
								isUseEnemySkill = true;
								break;
							}
						}
					}
				}
				else if (buffType == GoeVersatileEnemyFieldData.MonitorBuffType.ExpiredAnyOne) {
					// グループ化された条件（自分にかかっている状態異常や自分自身を対象とする）の中に1つでも解除されているものがあるか判定する
					// なおリストの要素に不備がある場合は考慮しない
					var types = this.VersatileEnemyFieldData.GetMonitoredBuffTypes();
					if (types != null && types.Count > 0) {
						for (int i = 0; i < types.Count; i++) {
							// For example, with types [A, B] and B missing, the fallback runs even
							// if A is present.
							if (this.GetBuff(types[i]) == null) {
								isUseEnemySkill = false;
								break;
							}
						}
					}
				}
			}
			if (isUseEnemySkill) {
				base.GoNormalSkillSequence(sequenceNo);
			}
			else {
				// When no fallback name is set, neither this nor the base sequence runs a skill
				// for this call.
				this.UseSkillForBuffExpired();
			}
		}
	}

	/// <summary>
	/// 状態異常の有無を判定した結果によって使用するスキル（未設定の場合はキャンセルする）
	/// </summary>
	private void UseSkillForBuffExpired() {
		// スキルを必ず実行する必要がないため、1つのみ使用する
		var assetPaths = this.VersatileEnemyFieldData.GetSkillNamesForBuffExpired();
		if (assetPaths != null && assetPaths.Count > 0) {
			// Only the first name is used; further entries are collected as asset bundles but
			// never cast here.
			this.GoDirectSkill(assetPaths[0]);
		}
	}

	/// <summary>
	/// あらゆることができる敵のフィールドデータを取得する
	/// 設定されていない場合は空データを返す
	/// </summary>
	/// <returns>あらゆることができる敵のフィールドデータ</returns>
	private GoeVersatileEnemyFieldData GetVersatileEnemyFieldData() {
		var fieldData = GetComponent<GoeVersatileEnemyFieldData>();
		if (fieldData == null) {
			// The added base component returns None for its action type, so the enemy then behaves
			// like a plain enemy.
			this.gameObject.AddComponent<GoeVersatileEnemyFieldData>();
			fieldData = GetComponent<GoeVersatileEnemyFieldData>();
		}
		return fieldData;
	}
}
