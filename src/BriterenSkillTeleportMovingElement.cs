/*
 * Moves the top owner in one step by destinationOffset, with its Z mirrored to the facing
 * direction, unless an obstacle lies on the way. GetTeleportPoint raycasts from the owner and
 * keeps the hit farthest along the travel direction. It passes obstacles whose controller is not
 * in battle and lands just past thin ones. Otherwise it stops just short of the hit point.
 */
using UnityEngine;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillTeleportMovingElement")]
public class BriterenSkillTeleportMovingElement : BriterenSkillBaseElement2
{
	// 移動ベクトル
	[HideInInspector]
	public Vector3 destinationOffset = Vector3.forward;
	//　通れる長さ
	[HideInInspector]
	public float passableLength      = 10.0f;

	// 現在の向き
	private float nowVector
	{
		// Returns +1 when facing right, -1 when facing left, and 0 without an owner, which turns
		// the offset's Z into 0.
		get
		{
			NorvaLixController2 owner = GetTopOwnerBattleController();
			if (owner == null)
			{
				return 0;
			}

			return owner.CheckRightDirection() ? 1 : -1;
		}
	}

	// 終着の向き
	private float terminalVector
	{
		// With an offset Z of -3 while facing left, this gives -1 * -1 = 1.
		get
		{
			// オフセットがどっち向きなのか
			float ofset = destinationOffset.z < 0 ? -1 : 1;

			return ofset * nowVector;
		}
	}

	public override void RunElement()
	{
		if (recoveryFlag == true)
		{
			return;
		}

		if (onceFlag == true)
		{
			return;
		}

		NorvaLixController2 owner = GetTopOwnerBattleController();
		if (owner == null)
		{
			return;
		}

		// ターゲット位置
		Vector3 destination = GetTeleportPoint();

		// ヒットした位置をもとにテレポートする。
		owner.transform.position = destination;
	}

	private Vector3 GetTeleportPoint()
	{
		NorvaLixController2 owner = GetTopOwnerBattleController();

		// 変化ベクトル
		Vector3 vecorData = destinationOffset;
		// Only Z is mirrored; X and Y of the offset are used as set.
		vecorData.z = destinationOffset.z * nowVector;

		// ターゲット位置
		Vector3 destination = owner.transform.position + vecorData;

		// 障害物をチェックする
		int layerMask = 1342177281;

		RaycastHit nearHit = new RaycastHit();
		// The ray uses the mirrored offset direction and is limited to the absolute Z length.
		Ray _ray = new Ray(owner.transform.position, vecorData.normalized);

		// The cast length is the offset's absolute Z, not the full length of the offset vector.
		RaycastHit[] hits = Physics.RaycastAll(_ray, Mathf.Abs(destinationOffset.z), layerMask);

		// 障害物があるかどうか
		if (hits.Length <= 0)
		{
			return destination;
		}

		// Keeps the hit whose collider transform lies farthest in Z along terminalVector. Moving
		// +Z with colliders at z 3 and 5 keeps the one at 5.
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider == null)
			{
				continue;
			}

			if (nearHit.collider == null)
			{
				nearHit = hit;
			}

			// 終着の向きが負の場合
			if (terminalVector < 0)
			{
				if (nearHit.collider.transform.position.z > hit.collider.transform.position.z)
				{
					nearHit = hit;
				}
			}
			else
			{
				if (nearHit.collider.transform.position.z < hit.collider.transform.position.z)
				{
					nearHit = hit;
				}	
			}
		}

		// 煉瓦に入る前までにする。
		NorvaLixController2 bc = nearHit.collider.gameObject.GetComponent<NorvaLixController2>();
		if (bc == null)
		{
			// GetComonentで見つからない場合、親の階層をたどり、NorvaLixController2を見つける
			int breakCount = 0;	// 万が一見つからない場合用
			Transform t = nearHit.collider.gameObject.transform;
			while (t != null)
			{
				breakCount++;
				t = t.transform.parent;
				if (t == null)
				{
					break;
				}
				bc = t.GetComponent<NorvaLixController2>();
				if (bc != null)
				{
					// 発見
					break;
				}
				// 見つからない場合が100回以上は異常なので、breakする
				if (100 < breakCount)
				{
					break;
				}
			}
		}
		// ダメージを受けないものは飛び越える
		if (bc != null && bc.IsBattle() == false)
		{
			return destination;
		}

		// ヒット中心位置
		Vector3 center = nearHit.collider.bounds.center;
		// ヒット物の半径
		float rad = nearHit.collider.bounds.extents.z;
		// 停止できるなら手前に停止
		if (nearHit.collider.bounds.size.z < passableLength)
		{
			// 煉瓦の手前止まり
			destination.z = center.z + rad * terminalVector;
			// デフォルトで角がるように修正
			destination.z = destination.z + owner.myAvatar.GetScale() * terminalVector;

			return destination;
		}

		// ヒットした位置
		destination.z = nearHit.point.z;
		// 現在位置より、前にあるので手前には戻らない。
		destination.z = destination.z - owner.myAvatar.GetScale() * terminalVector;

		// Deeper obstacles land the owner at the hit point's Z, pulled back by the avatar scale; a
		// hit at z 8 moving +Z with scale 0.5 gives 7.5.
		return destination;
	}
}
