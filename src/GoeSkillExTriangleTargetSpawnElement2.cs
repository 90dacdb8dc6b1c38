/*
 * Works out where a triangle-target skill object spawns, starting from the base class's position
 * and then adjusting it. In TargetFoot mode it lowers the point by one unit when the target has a
 * player battle controller that reports power-up sweets. In TargetGround mode it asks
 * NorvaLixManager for a landing point near the target and uses that point only when one is found.
 * In every mode a positionOffset, with its z flipped to match the parent's facing, is added last.
 */
using UnityEngine;

/// <summary>
/// 三角スキルスポーン処理
/// 基本的には三角発動スキルを準備
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/GoeSkillExTriangleTargetSpawnElement2")]
public class GoeSkillExTriangleTargetSpawnElement2 : BriterenSkillTriangleTargetSpawnElement2
{
	public enum AdjustMode
	{
		None,
		TargetFoot,
		TargetGround
	}

	public AdjustMode			adjustMode;
	public Vector3				positionOffset;

	[HideInInspector]
	public bool					hitOther;
	[HideInInspector]
	public Vector3				searchPositionOffset = Vector3.zero;
	[HideInInspector]
	public float				ZLengthBase1st = 10.0f;
	[HideInInspector]
	public float				ZLengthBase2nd = -10.0f;
	[HideInInspector]
	public float				heightBase = 100.0f;
	[HideInInspector]
	public bool					doRetrySearch = true;

	protected override void CalcSpawnPositionAndRotation(NorvaLixController2 tbc, out Vector3 objPosition, out Quaternion objRotation)
	{
		base.CalcSpawnPositionAndRotation(tbc, out objPosition, out objRotation);

		switch (adjustMode)
		{
		case AdjustMode.TargetFoot:
		{
			BriterenPlayerBattleController2 powerupController = tbc.GetComponent<BriterenPlayerBattleController2>();
			if (powerupController != null && powerupController.CheckPowerUpSweets() == true)
			{
				// A fixed drop of one unit; without the power-up, or on a non-player target, the
				// base position is kept.
				objPosition.y = objPosition.y - 1.0f;
			}
		}
		break;

		case AdjustMode.TargetGround:
			if (tbc != null)
			{
				Vector3 searchPosition = Vector3.zero;
				if (targetSelectMode == TargetSelectMode.CenterOfAll)
				{
					// For CenterOfAll the search point is the spawn position relative to the
					// target plus the offset. z is mirrored for a target facing -z, so a relative
					// z of 2 becomes -2 and the search stays in the target's facing frame.
					searchPosition = objPosition - tbc.myTransform.position + searchPositionOffset;
					if (tbc.myTransform.forward.z < 0.0f)
					{
						searchPosition.z = searchPosition.z * -1.0f;
					}
				}
				else
				{
					searchPosition = searchPositionOffset;
				}

				Vector3 landingPosition = Vector3.zero;
				// Fallback height used when the parent battle controller is not a player
				// controller.
				float colliderHeight = 0.7f;
				BriterenPlayerBattleController2 playerController = parentBattleController as BriterenPlayerBattleController2;
				if (playerController)
				{
					colliderHeight = playerController.colliderHeight;
				}
				bool isLanded = NorvaLixManager.Instance.CalcLandingPosition(parentSkillManagerScr.GetSkillScale(), parentSkillManagerScr.GetSkillScale(), tbc.myTransform, colliderHeight, searchPosition, ZLengthBase1st, ZLengthBase2nd, hitOther, heightBase, out landingPosition, doRetrySearch, false, 0.866f, true);
				if (isLanded == true)
				{
					// If no landing point is found, the base position is kept unchanged.
					objPosition = landingPosition;
				}
			}
			break;
		}

		Vector3 correctedPositionOffset = positionOffset;
		// Scales the offset's z by the parent's forward.z, so an offset z of 0.5 adds 0.5 when
		// facing +z and -0.5 when facing -z.
		correctedPositionOffset.z = correctedPositionOffset.z * parentBattleController.myTransform.forward.z;
		objPosition += correctedPositionOffset;
	}
}
