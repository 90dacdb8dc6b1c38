/*
 * Player controller that drops a stage item when it kills an enemy. NotifyKill looks up the killed
 * unit, ignores anything that is not an enemy and takes its target point with x set to 0. A
 * coroutine then spawns killDropItem hidden with its collider off, waits killDropDelayTime, shows
 * it, turns the collider back on and runs the optional appearance skill at the drop point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// スキルマネージャ2.1.
[ExecuteInEditMode]
public class GoePiedoraPlayerBattleController2 : BriterenPlayerBattleController2
{
	public NorvaLix.StageItem	killDropItem;				//!< 敵をキルした時に落とすアイテム.
	public float				killDropDelayTime = 1.0f;	//!< 回収までの遅延時間.

	/// <summary>
	/// Registered for loading with the controller; when empty, the drop shows up with no appearance
	/// skill.
	/// </summary>
	public string					killDropEffectSkillAssetPath = string.Empty;				//!< フィールドを一望するカメラワーク用のスキルをAssetBundleから生成する場合のスキルAssetバンドル名.


	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		abnames.Add(killDropEffectSkillAssetPath);
	}

	//--------------------------------------------------------------------------------
	/*! 
	 * @brief    敵キルを通知する.
	 * @param    targetID   スキルが当たったユニットの先祖のアリーナID.
	 * @param    weak       唱和状態かどうか.
	 * @return   なし.
	*/
	//--------------------------------------------------------------------------------
	public override void NotifyKill(int targetID, bool weak)
	{
		base.NotifyKill(targetID, weak);

		NorvaLixController2	target = GoeSkillPoolManager.Instance.GetBattleController(targetID);
		// A target id with no controller ends the kill handling without a drop.
		if (target == null) { return; }

		if (target.myUnitType != NorvaLix.UnitType.Enemy) { return; }

		Vector3	pos = target.GetTargetPoint();

		// x軸を自キャラの列に合わせる.
		pos.x = 0.0f;

		StartCoroutine (createHeartItem (pos));
	}

	IEnumerator createHeartItem(Vector3 pos)
	{
		// If spawning returns nothing, or the item has no battle controller, the coroutine ends
		// with no delay, hiding or skill.
		GameObject	obj = NorvaLixManager.Instance.SpawnStageItem(pos, killDropItem, null);
		if (obj)
		{
			NorvaLixController2 bc = obj.GetComponent<NorvaLixController2>();
			if (bc)
			{
				// Hidden, with its collider off, during the delay, so it cannot be collected
				// before it shows.
				bc.SetDisplay(false, true);

				//	コライダも殺しておく
				if (obj.GetComponent<Collider>()){
					
					obj.GetComponent<Collider>().enabled = false;
				}
				
				yield return new WaitForSeconds(killDropDelayTime);

				bc.SetDisplay(true, true);

				//	コライダを復活.
				if (obj.GetComponent<Collider>()){

					obj.GetComponent<Collider>().enabled = true;
				}

				// The skill runs at the drop position, owned by this character's top owner.
				if( !string.IsNullOrEmpty( killDropEffectSkillAssetPath ) ){

					//	出現スキル起動
					mySkillManager.ExecParallelAssetPoolSkill(
										pos,
										Quaternion.identity,
										GetTopOwnerID(),
										0,
										killDropEffectSkillAssetPath,
										0.0f,
										NorvaLix.AttributeType.None,	// ※地上物なので属性関係無し
										0,
										10000,
										0);
				}

			}
		}
	}

}
