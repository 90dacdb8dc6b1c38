/*
 * Spawns a pooled skill object each time the element runs while walking the element forward along
 * the ground. The spawn name is chosen from spawnAssetNames by spawnMode. On the first run frame
 * the element drops onto ground just below it. On later frames move steps it forward by
 * spawnWidth, snaps it to terrain found by a downward ray, and stops it at walls. SetupElement
 * must run first to build the layer masks those rays use. dontMove freezes the position, and
 * endMoveFlag stops spawning for good.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/GoeSkillGroundFitSpawnElement2")]
public class GoeSkillGroundFitSpawnElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// Loop wraps around, Clamp sticks on the last name, and Random draws any index.
	/// </summary>
	public enum SpawnMode
	{
		Loop,
		Clamp,
		Random,
	}

	public string[] spawnAssetNames;

	public SpawnMode spawnMode = SpawnMode.Loop;

	/// <summary>
	/// Forward step per moved frame along the flattened facing; its absolute value also sets the
	/// wall ray length.
	/// </summary>
	public float spawnWidth = 1f;
	/// <summary>
	/// Height above the next step where the downward ground ray starts; spawnLowHeight is how far
	/// below the step it may reach.
	/// </summary>
	public float spawnHiHeight = 3f;
	
	public float spawnLowHeight = 10f;

	public bool copyAtkPower = true;

	public bool checkCharacter = true;
	public bool throughWallWithoutBullet = false;

	public bool stopCharacterHit = false;
	public float stopCharacterSphereRadius = 2f;

	/// <summary>
	/// Starts at -1, so the first Loop or Clamp pick is index 0.
	/// </summary>
	private int spawnIndex = -1;

	/// <summary>
	/// Once true, later runs spawn at the current position without moving.
	/// </summary>
	private bool dontMove = false;

	private int groundHitLayerMask;
	private int horizonHitLayerMask;
	
	private int charaHitLayerMask;

	/// <summary>
	/// Once true, RunElement returns before choosing or spawning anything.
	/// </summary>
	private bool endMoveFlag = false;

	
    public override void GetAssetBundles (System.Collections.ArrayList abnames)
    {
    	if(spawnAssetNames != null)
    	{
    		foreach(string spawnAssetName in spawnAssetNames)
    		{
    			abnames.Add(spawnAssetName);
    		}
    	}
    }
	
	private void OnDrawGizmos()
	{
		
	}

	public override void SetupElement()
	{
		if(recoveryFlag)
			return;
		if(onceFlag)
			return;

		int myHitLayerMask = 0;
		// The character mask depends on the owner's layer; the mask constants are used as written.
		int myLayer = parentSkillManagerScr.GetGameObject().layer;
		if(myLayer == 31 || myLayer == 15)
		{
			myHitLayerMask = 1342177280;
		}
		else if(myLayer == 30)
		{
			myHitLayerMask = -1879048192;
		}
		else
		{
			myHitLayerMask = -1073741824;
		}

		charaHitLayerMask = myHitLayerMask;
		
		// 地面判定用マスク
		groundHitLayerMask = 1;
		// Wall collision joins the ground mask unless throughWallWithoutBullet is set.
		if(throughWallWithoutBullet == false)
		{
			groundHitLayerMask |= 16384;
		}
		if(checkCharacter)
		{
			groundHitLayerMask |= myHitLayerMask;
		}
		
		// 横レイ判定用マスク
		horizonHitLayerMask = 1;
		if(throughWallWithoutBullet == false)
		{
			horizonHitLayerMask |= 16384;
		}
		if(checkCharacter)
		{
			horizonHitLayerMask |= myHitLayerMask;
		}
	}

	public override void RunElement()
	{
		if(recoveryFlag)
			return;
		if(onceFlag)
			return;

		if(spawnAssetNames.Length == 0)
			return;
		
		if(endMoveFlag)
			return;
		
		switch(spawnMode)
		{
			case SpawnMode.Loop:
				// With three names, Loop yields 0, 1, 2, 0, 1 and so on, while Clamp yields 0, 1,
				// 2, 2, 2.
				spawnIndex++;
				if(spawnIndex >= spawnAssetNames.Length)
				{
					spawnIndex = 0;
				}
				break;
			case SpawnMode.Clamp:
				spawnIndex++;
				if(spawnIndex >= spawnAssetNames.Length)
				{
					spawnIndex = spawnAssetNames.Length - 1;
				}
				break;
			case SpawnMode.Random:
				{
					// Integer Random.Range excludes the upper bound, so any index from 0 to Length
					// - 1 can come up.
					spawnIndex = Random.Range( 0, spawnAssetNames.Length );
				}
				break;
		}
		
		string spawnAssetName = spawnAssetNames[spawnIndex];


		// 移動位置の計算
		
		if(dontMove == false)
		{
			// On the first frame the element only settles onto ground within 1 unit below, without
			// stepping forward.
			if(GetRunFrameCount() <= 1)
			{
				// 1f目
				checkGround(1f);
			}
			else
			{
				// 2f目以降
				move();
				// move may end the walk, in which case nothing spawns this frame.
				if(endMoveFlag)
					return;
			}
		}

		Vector3 pos = myTransform.position;
		Quaternion rot = Quaternion.identity;
		// Facing -z spawns the object turned 180 degrees about Y.
		if(myTransform.forward.z < 0.0f)
		{
			rot = new Quaternion(0f, 1f, 0f, 0f);
		}
		
		float parentScale = 1f;
		if(parentSkillManagerScr)
		{
			parentScale = parentSkillManagerScr.GetSkillScale();
		}
		
		BriterenSkillManager2 topSkillManager = GetTopSkillManager();
		if(topSkillManager)
		{
			NorvaLixController2 controller = topSkillManager.GetBattleController();
			if(controller)
			{
				// Spawns through the top skill manager, passing the controller's attack values.
				GameObject myObject = topSkillManager.ExecParallelAssetPoolSkill(
					pos, 
					rot, 
					GetTopOwnerID(), 
					topSkillManager.GetID(),
					spawnAssetName,
					controller.GetAtkPower(),
					controller.GetAtkAttribute(),
					controller.GetAtkCriticalPower(),
					controller.GetAtkHitRitu(),
					0
					);
			}
		}
	}
	
	private void checkGround(float h)
	{
		RaycastHit hitInfo;
		// If no ground lies within h below, the position is left unchanged.
		if(GoePhysics.RaycastNoTrigger( myTransform.position, Vector3.down, out hitInfo, h, groundHitLayerMask))
		{
			myTransform.position = hitInfo.point;
		}
	}
	
	private void move()
	{
		float parentScale = 1f;
		if(parentSkillManagerScr)
		{
			parentScale = parentSkillManagerScr.GetSkillScale();
		}

		// 移動の始点
		Vector3 startPos = myTransform.position;
		
		// X方向の移動量を算出
		Vector3 toForwardForward = myTransform.forward;
		toForwardForward.x = 0f;
		// x is zeroed so the step stays in the y-z plane.
		Vector3 moveWidth = toForwardForward * (spawnWidth);
		float horizonLength = Mathf.Abs( spawnWidth );

		// 移動量算出
		Vector3 toPos = startPos + moveWidth;
		
		if(stopCharacterHit)
		{
			// A solid character within the scaled radius holds the element in place this frame; it
			// still spawns where it stands.
			Collider[] iColliders = Physics.OverlapSphere(startPos, stopCharacterSphereRadius*parentScale, charaHitLayerMask);
			if(iColliders.Length > 0)
			{
				foreach(Collider iCollider in iColliders)
				{
					if(iCollider.isTrigger == false)
					{
						return;
					}
				}
			}
		}

		bool sameY = false;

		// Y方向の移動量を算出
		Vector3 pointUp = toPos + new Vector3(0, spawnHiHeight, 0f);
		Vector3 pointDown = toPos - new Vector3(0, spawnLowHeight, 0f);
		Vector3 downLine = pointDown - pointUp;

		// 移動終端からのレイ判定
		bool findTerrain = false;
		RaycastHit hitInfo;
		// Ray length is spawnHiHeight + spawnLowHeight: 3 + 10 = 13 with the defaults.
		if(GoePhysics.RaycastNoTrigger( pointUp, Vector3.down, out hitInfo, Mathf.Abs(downLine.y), groundHitLayerMask))
		{
			float _ny = hitInfo.normal.y;
			// Only surfaces facing mostly up count as ground; walls and steep faces are ignored.
			if(_ny > 0.1f)
			{
				// ヒット地点を移動先に設定
				toPos = hitInfo.point;
				toPos.x = 0;	// Xはまだ移動していない
				
				findTerrain = true;		// 地形を見つけた場合は移動し切る
			}
		}

		// 見つからなかったら
		if(findTerrain == false)
		{
			// No ground ahead: the element stops moving, and it also stops spawning unless a wall
			// lies ahead.
			dontMove = true;		// 下への移動はもうさせない
			
			// 後ろよりにレイ発射
			Vector3 backRayStart = startPos;
			backRayStart -= toForwardForward * 0.3f;
			
			float backRayHeight = 0.5f;
			backRayStart.y += backRayHeight;
			
			// Ray from 0.3 behind and 0.5 above the current point along the step direction,
			// reaching 0.3 past one step.
			if(!GoePhysics.RaycastNoTrigger( backRayStart, moveWidth.normalized, out hitInfo, horizonLength + 0.3f, horizonHitLayerMask))
			{
				endMoveFlag = true;
			}
			return;
		}
		else
		{
			// 同じ地面に乗っているかもしれないので
			// 後ろから前に向かって横レイを撮る
			
			Vector3 backRayStart = startPos;
			backRayStart -= toForwardForward * 0.3f;
			
			float backRayHeight = spawnHiHeight + 0.5f;
			backRayStart.y += backRayHeight;
			
			// The same wall ray, raised by spawnHiHeight. A hit means a wall ahead, so the element
			// stops at the hit point, lowered by the ray's height, and moves no further.
			if(GoePhysics.RaycastNoTrigger( backRayStart, moveWidth.normalized, out hitInfo, horizonLength + 0.3f, horizonHitLayerMask))
			{
				toPos = hitInfo.point;
				toPos.x = 0;
				
				// 後ろから伸ばす横レイのYを戻す
				toPos.y = toPos.y - backRayHeight;
				
				// 下への移動はもうさせない
				dontMove = true;
			}
		}
		
		myTransform.position = toPos;
	}
}
