/*
 * Turns a rank-up enemy into a commander by attaching a GoeCharacterCommander. Start initializes
 * the commander after base startup. Target search tries the commander's priority ranking first and
 * falls back to the base search when it finds nothing. Each spawned bullet is handed to the
 * commander to redirect. In the editor, gizmos mark the target point and draw each range band
 * along z.
 */
using UnityEngine;
using System.Collections;

public class GoeCommanderEnemyBattleController : GoeRankUpEnemyBattleController
{
	[SerializeField]
	[Header("司令官専用設定")]
	private GoeCharacterCommander chrCommander = new GoeCharacterCommander();

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		chrCommander.getAssetBundleNames(abnames);
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void OnDrawGizmos()
	{
		if (!IsRunning()) return;

		// 司令官の戦域領域を描画する
		var targetPosition = targetPos;
		// The sphere is drawn 10 units along x from the target point.
		targetPosition.x += 10f;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(targetPosition, 0.5f);

		var settings = chrCommander.skillRangeSettings;

		Vector3 from = myTransform.position;
		Vector3 to = myTransform.position;
		for(int i = 0; i < settings.Length; ++i)
		{
			if (settings[i] == null) continue;
			if (settings[i].maxDist <= 0f) continue;

			from = myTransform.position;
			// The band is drawn in the facing direction: minDist 10 and maxDist 20 facing left
			// span z-10 to z-20.
			from.z += settings[i].minDist * (CheckRightDirection() ? 1 : -1);

			to = myTransform.position;
			to.z += settings[i].maxDist * (CheckRightDirection() ? 1 : -1);

			// Priority 1 draws red, 2 yellow and 3 green, and anything else blue.
			switch(settings[i].priority)
			{
			default:
				Gizmos.color = Color.blue;
				break;
			case 1:
				Gizmos.color = Color.red;
				break;
			case 2:
				Gizmos.color = Color.yellow;
				break;
			case 3:
				Gizmos.color = Color.green;
				break;
			}

			Gizmos.DrawLine(from, to);
		}
	}

	protected override void Start()
	{
		base.Start();

		// Runs after base startup, and sorts the bands before any search uses them.
		chrCommander.Initialize(this);
	}

	protected override bool searchTargetPoint(bool far, NorvaLix.UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid)
	{
		// 司令官独自の狙い先探索 ※
		bool b = chrCommander.SearchTopPriorityTarget(out outpos, out outr, out outdist, out outtargetid);

		// だめなら従来の探索方法で探す。
		if (!b)
		{
			// The base search runs only when the commander found no target.
			b = base.searchTargetPoint(far, ttype, out outpos, out outr, out outdist, out outtargetid);
		}
		return b;
	}

	public override void NotifySpawnedBullet(int bulletID)
	{
		base.NotifySpawnedBullet(bulletID);
		// The bullet is redirected only after base spawn handling.
		chrCommander.GoHugeWeaponAttack(bulletID);
	}
}
