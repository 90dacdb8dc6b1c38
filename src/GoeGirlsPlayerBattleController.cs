using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガールズのキャラクター: a player unit with the helpers its moving attacks share (waiting that
/// does not count hit stop, keeping the body offset while dashing, and the enemies whose weak
/// points are not aimed at).
/// </summary>
public class GoeGirlsPlayerBattleController : BriterenPlayerBattleController2
{
	[Header("GoeGirlsPlayerBattleController")]
	// ガールズのしくみを使うか.
	public bool IsEnabledGirlsSystem = false;
	// 胴体のX(奥行き)のずれを直す時の値.
	public float adjustBodyOffsetX = 0f;

	// 弱点を狙わない敵.
	[SerializeField]
	List<int> invalidWeakPointEnemyIDList = new List<int> {
		8040, 8041, 8042, 8043,
		8540, 8541,
		108040, 108041, 108042, 108043,
		167040, 167042,
		622040, 622041, 622043, 622044
	};

	protected bool IsInvalidWeakPointEnemy(NorvaLixController2 bc)
	{
		GoeEnemyBattleController2 enemy = bc as GoeEnemyBattleController2;
		return enemy != null && invalidWeakPointEnemyIDList.Contains(enemy.popEnemyID);
	}

	protected void AdjustBodyPositionX()
	{
		if (myAvatar) myAvatar.modelOffsetX = adjustBodyOffsetX;
	}

	protected void ResetBodyPositionX()
	{
		if (myAvatar) myAvatar.modelOffsetX = 0f;
	}

	// ヒットストップ中は数えずに待つ.
	protected IEnumerator WaitTime(float time)
	{
		while (time > 0f) {
			yield return null;
			if (!mySkillManager.IsHitStop()) {
				time -= Time.deltaTime;
			}
		}
	}
}
