/*
 * Picks one of three skill names from the distance between the owner and its current enemy target,
 * then starts it directly on the owner's battle controller. It does nothing while onceFlag or
 * recoveryFlag is set.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 敵との距離により次に繋げる技を変更するエレメント.
/// </summary>
public class GoeSkillChangeByDistanceElement : BriterenSkillBaseElement2 {

	private enum CheckDistanceMode {
		HorizontalAndVertical,
		HorizontalOnly,
	}

	[SerializeField]
	private CheckDistanceMode m_CheckDistanceMode;

	[SerializeField]
	[HeaderAttribute("GoeSkillChangeByDistanceElement")]
	private float m_DistanceToUseFarSkill;		//!< 遠距離技を使用する距離

	[SerializeField]
	private string m_NearSkillName = string.Empty;		//!< 近距離技名

	[SerializeField]
	private string m_FarSkillName = string.Empty;		//!< 遠距離技名

	[SerializeField]
	private string m_NoTargetSkillName = string.Empty;	//!< ターゲット不在技名

	[SerializeField]
	private bool m_IsMainSkill;							//!< MainItemスキルで連携するか

	/// <summary>
	/// ファイル名リストアップ.
	/// </summary>
	public override void GetAssetBundles(ArrayList abnames)
	{
		base.GetAssetBundles(abnames);

		// Only the near and far names are listed; m_NoTargetSkillName is not added here.
		if (string.IsNullOrEmpty(m_NearSkillName) == false) {
			abnames.Add(m_NearSkillName);
		}
		if (string.IsNullOrEmpty(m_FarSkillName) == false) {
			abnames.Add(m_FarSkillName);
		}
	}

	public override void RunElement()
	{
		if (onceFlag || recoveryFlag) {
			return;
		}

		if (parentBattleController != null) {
			// 状況に合うスキルを実行.
			parentBattleController.GoDirectSkill(GetUseSkillName(), m_IsMainSkill, false);
		}
	}

	private string GetUseSkillName()
	{
		if (parentBattleController != null) {
			NorvaLixController2 targetBattleController = GoeSkillPoolManager.Instance.GetBattleController(parentBattleController.GetEnemyTargetID());
			if (targetBattleController != null) {
				Vector3 targetPoint;
				float targetRadius;
				targetBattleController.GetTargetPointAndRadius(out targetPoint, out targetRadius);
				// The distance runs between the two target points, minus the target's radius. A
				// target 6 units away with radius 1.5 and threshold 4 gives 4.5, which is not
				// below 4, so the far name wins.
				Vector3 parentPoint = parentBattleController.GetTargetPoint();
				// HorizontalOnly zeroes both heights, so only the X and Z distance counts.
				if (m_CheckDistanceMode == CheckDistanceMode.HorizontalOnly) {
					targetPoint.y = 0;
					parentPoint.y = 0;
				}
				// 近接.
				if (Vector3.Distance(targetPoint, parentPoint) - targetRadius < m_DistanceToUseFarSkill) {
					return m_NearSkillName;
				}
				else {
					// 遠距離.
					return m_FarSkillName;
				}
			}
		}
		// Reached when there is no owner or no controller is found for the owner's enemy target
		// id.
		return m_NoTargetSkillName;
	}
}
