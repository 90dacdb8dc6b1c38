/*
 * Base for evolved player characters, providing landing checks and coroutine helpers. IsNodeLanded
 * resolves the named avatar nodes on first use. It then probes a small sphere at each node, with x
 * set to 0, against a fixed layer mask. Failing that, it probes a sphere at the bottom of the
 * capsule collider, scaled by the model scale. WaitTime and waitHitStop pause while the skill
 * manager reports hit stop. CloseHpPoint removes this unit's HP display.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GoeEvolvedPlayerBattleController : GoeFlightPlayerBattleController
{
	private Transform[] groundNodeArray;
	[SerializeField]
	private CapsuleCollider myCapsuleCollider;

	[SerializeField]
	private string[] groundNodeNameArray = new string[2];
	[SerializeField]
	private float groundSearchLength = 0.2f;

	protected IEnumerator waitHitStop()
	{
		while(mySkillManager.IsHitStop())
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Time counts down only on frames without hit stop: a 0.5 s wait that hits 0.2 s of hit stop
	/// takes about 0.7 s.
	/// </summary>
	protected IEnumerator WaitTime(float time)
	{
		while(time > 0f)
		{
			yield return new WaitForEndOfFrame();
			if (!mySkillManager.IsHitStop())
			{
				time -= Time.deltaTime;
			}
		}
	}

	private bool SettingGroundNodes()
	{
		// アセットでNodeが登録されていない場合はNG
		if (groundNodeNameArray.Length < 1) return false;

		bool ret = false;
		groundNodeArray = new Transform[groundNodeNameArray.Length];
		for(int i = 0; i < groundNodeNameArray.Length; ++i)
		{
			groundNodeArray[i] = myAvatar.GetNode(groundNodeNameArray[i]);
			if (groundNodeArray[i] != null)
			{
				// 取得できたNodeがちょっとでもあれば着地判定が起動するようにしてよかろう
				ret = true;
			}
		}
		// Returns true if any node resolved. Unresolved slots stay null and are skipped when
		// probing.
		return ret;
	}

	protected bool IsNodeLanded()
	{
		if (groundNodeArray == null || groundNodeArray.Length < 1)
		{
			// When no node resolves, this first call returns false without the capsule check.
			// Later calls find the array already built, skip its null slots and reach the capsule
			// check.
			bool b = SettingGroundNodes();
			if (!b) return false;
		}

		// 着地判定に使うレイヤ
		int layerMask = 1342193665;

		// 高速移動しているキャラもいるのでレイヤが変わるまでOverlapChekする。
		for(int i = 0; i < groundNodeArray.Length; ++i)
		{
			if (groundNodeArray[i] == null) continue;

			var pos = groundNodeArray[i].position;
			// x is zeroed so the probe sits on the x = 0 plane, whatever the node's x.
			pos.x = 0f;
			Collider[] cols = Physics.OverlapSphere(pos, groundSearchLength, layerMask);
			if (cols != null && 0 < cols.Length)
			{
				return true;
			}
		}

		if (IsMyCapsuleColliderLanded(layerMask))
		{
			return true;
		}

		return false;
	}

	private bool IsMyCapsuleColliderLanded(int layerMask)
	{
		if (myCapsuleCollider != null && mySkillManager != null)
		{
			var scale = mySkillManager.GetModelScale();
			var radius = myCapsuleCollider.radius * scale;
			var pos = myCapsuleCollider.transform.position;
			// The center drops by half the height minus the radius: with height 2, radius 0.5 and
			// scale 1, it drops 0.5.
			pos.y -= (myCapsuleCollider.height * 0.5f * scale - radius);

			Collider[] cols = Physics.OverlapSphere(pos, radius, layerMask);
			if (cols != null && 0 < cols.Length)
			{
				return true;
			}
		}
		return false;
	}

	protected void CloseHpPoint()
	{
		if (NorvaLixManager.Instance && NorvaLixManager.Instance.battleHpManagerGUI)
		{
			NorvaLixManager.Instance.battleHpManagerGUI.CloseId(GetID());
		}
	}
}
