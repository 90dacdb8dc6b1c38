/*
 * Each RunElement call picks one asset name by spawnMode and computes a pose. The pose is relative
 * to the parent skill manager unless inWorldSpace is set, plus a random Y-Z offset and an optional
 * random tilt about X. The asset is then either run as a parallel skill through the parent manager
 * or created as a pooled object whose battle controller copies the owner's stats. spawnIndex is
 * kept between calls so the Loop and Clamp modes advance.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// BriterenSkillSpawnElementをいつくみあわあせたclassです。
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillSphereSpawnElement2")]
public class BriterenSkillSphereSpawnElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// Loop wraps to the first name, Clamp stays on the last, and Random picks any index.
	/// </summary>
	public enum SpawnMode
	{
		Loop,
		Clamp,
		Random,
	}

	private const float DEFAULT_RADIUS = 5.0f;

	/// <summary>
	/// Used unscaled in calcSpawnArea and in the gizmo.
	/// </summary>
	public  float	radius							= DEFAULT_RADIUS;				//!< ランダム半径
	public  string[] spawnAssetNames;												//!< 出すスキルパス群
	public  SpawnMode spawnMode;													//!< 出し方
	public  bool	 isBulletSpawn;													//!< オブジェクトを発生するのかどうか
	public  bool	 inWorldSpace;													//!< ワールド座標に対して発生するのかどうか
	public  float	 rotationRandomAngle;											//!< 生成時に回転させる角度
	public  float	 forceMultiply;													//!< 速度の倍率
	public  bool	 copyOwnerEquipModel				= false;					//!< 親のEquipModelのコピーを行う
	public  bool	 throughWallWithoutBullet			= false;					//!< エリアから発生した場合の壁貫通機能の変更
	public  bool	 copyAtkPower						= true;						//!< 攻撃力をコピーするかどうか

	/// <summary>
	/// Starts at -1 so the first Loop or Clamp call yields index 0; nothing here resets it.
	/// </summary>
	int		spawnIndex						=	-1;

	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		if( spawnAssetNames != null )
		{
			foreach( string str in spawnAssetNames )
			{
				abnames.Add( str );
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color	= Color.white;
		Gizmos.DrawWireSphere( transform.position, radius );
	}

	public override void RunElement()
	{
		if( recoveryFlag )
		{
			return;
		}

		// スポーンするスキル名がないとき何もしない
		if( spawnAssetNames.Length == 0 )
		{
			return;
		}

		if( onceFlag )
		{
			return;
		}

		switch( spawnMode )
		{
		case SpawnMode.Loop:
			{
				// With three names, Loop gives 0,1,2,0,… and Clamp gives 0,1,2,2,….
				spawnIndex ++;
				if( spawnIndex >= spawnAssetNames.Length )
				{
					spawnIndex	=	0;
				}
			}
			break;
		case SpawnMode.Clamp:
			{
				spawnIndex ++;
				if( spawnIndex >= spawnAssetNames.Length )
				{
					spawnIndex	=	spawnAssetNames.Length - 1;
				}
			}
			break;
		case SpawnMode.Random:
			{
				// The integer overload of Random.Range excludes the upper bound, so the index
				// stays in range.
				spawnIndex	= Random.Range(0, spawnAssetNames.Length);
			}
			break;
		}

		string	assetPath		= spawnAssetNames[ spawnIndex ];

		if( rotationRandomAngle < 0.0f )
		{
			// The sign flip is written back to the field, so it persists for later calls.
			rotationRandomAngle = -rotationRandomAngle;
		}

		Vector3		objPosition	=  myTransform.position;
		Quaternion	objRotation	=  myTransform.rotation;

		if( parentSkillManagerScr && inWorldSpace == false )
		{
			// Relative placement: rotation is the manager's rotation times the local rotation.
			// Position is the local position turned into manager space, scaled by parentSkill's
			// local scale and added to the manager's position; for example, local (0,1,0) with
			// scale 2 and no rotation gives +(0,2,0).
			objRotation		=	parentSkillManagerScr.myTransform.rotation * myTransform.localRotation;

			Vector3 pos		=   parentSkillManagerScr.myTransform.TransformDirection( myTransform.localPosition );
			pos.Scale( parentSkill.myTransform.localScale );

			objPosition	=  parentSkillManagerScr.myTransform.position + pos;
		}

		objPosition	+= calcSpawnArea();

		if( rotationRandomAngle != 0.0f )
		{
			Quaternion	q		= Quaternion.AngleAxis( Random.Range( -rotationRandomAngle,
																	 rotationRandomAngle ), Vector3.right );
			
			// Right-multiplying tilts about the object's own X axis, in the range
			// ±rotationRandomAngle degrees.
			objRotation			*= q;
		}

		float skillScale		= 1.0f;
		if( parentSkillManagerScr )
		{
			skillScale	= parentSkillManagerScr.GetSkillScale();
		}

		// Only bulletSpawn applies skillScale to what it creates.
		if( isBulletSpawn )
		{
			bulletSpawn( assetPath, objPosition, objRotation, skillScale );
		}
		else
		{
			skillSpawn( assetPath, objPosition, objRotation, skillScale );
		}
	}

	void skillSpawn( string assetPath, Vector3 objPosition, Quaternion objRotation, float skillScale )
	{
		BriterenSkillManager2	skillmgr		= parentSkillManagerScr;
		NorvaLixController2 bc				= GetBattleController();
		if( skillmgr )
		{
			// Attack stats come from this element's battle controller; the spawned object's pose
			// is set after it is created.
			float				atkPower		= bc.GetAtkPower();
			
			GameObject spawnObj = skillmgr.ExecParallelAssetPoolSkill(
				GetTopOwnerID(), skillmgr.GetID(), assetPath, atkPower, bc.GetAtkAttribute(),
				bc.GetAtkCriticalPower(), bc.GetAtkHitRitu(), 0 );

			if( spawnObj != null )
			{
				Transform trans	= spawnObj.transform;
				trans.position	= objPosition;
				trans.rotation	= objRotation;
			}
		}
	}
	
	void bulletSpawn( string assetPath, Vector3 objPosition, Quaternion objRotation, float skillScale )
	{                                 
		// Loads the asset and takes an instance from the object pool; setup below runs only if the
		// instance has a battle controller.
		GameObject assetObj = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject, assetPath) as GameObject;

		GameObject spawnObj = BriterenObjectPoolManager.Instance.CreatePooled( myGameObject, assetObj, objPosition, objRotation );
		if( spawnObj )
		{
			NorvaLixController2	bc     = spawnObj.GetComponent< NorvaLixController2 >();
			if( bc)
			{
				bc.GetSkillManager().SetTopOwnerID( GetTopOwnerID() );
				bc.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
				if( parentSkillManagerScr )
				{
					spawnObj.layer = parentSkillManagerScr.myGameObject.layer;
				}

				// After the owner's layer is copied, throughWallWithoutBullet moves layer 31 to
				// 15.
				if( throughWallWithoutBullet && spawnObj.layer == 31 )
				{
					spawnObj.layer = 15;
				}

				// Scale is applied to both the transform and the skill manager so visuals and hit
				// sizes agree.
				bc.myTransform.localScale = new Vector3( skillScale, skillScale, skillScale );
				bc.GetSkillManager().SetSkillScale( skillScale );
				if( parentBattleController )
				{
					// Only atkPower depends on copyAtkPower; hit power, parent and attribute are
					// always copied when a parent controller exists.
					if( copyAtkPower )
					{
						bc.atkPower	= parentBattleController.GetAtkPower();
					}
					bc.hitRituPower = parentBattleController.GetAtkHitPower();
					bc.SetParentBattleController( parentBattleController );
					bc.attributeType = parentBattleController.GetAtkAttribute();
				}

				// 飛んでいく方向と力点を設定する
				if( bc && parentSkillManagerScr )
				{
					Rigidbody	r		= bc.myRigidbody;
					if( r && r.isKinematic == false )
					{
						if( parentSkillManagerScr.myRigidbody )
						{
							// Inherits the owner's rigidbody velocity; with forceMultiply at its
							// default of 0, the result is zero velocity. Kinematic bodies are left
							// untouched.
							r.velocity		= parentSkillManagerScr.myRigidbody.velocity * forceMultiply;
						}
					}
				}

				if( copyOwnerEquipModel )
				{
					CopyOwnerWeaponModel( bc );
				}
			}
		}
	}

	/// <summary>
	/// A point inside a sphere of the given radius with X zeroed gives an offset on the Y-Z plane
	/// no longer than radius; subclasses can override the shape.
	/// </summary>
	protected virtual Vector3 calcSpawnArea()
	{
		// 設定した半径の球で計算する
		Vector3		refpos					=  UnityEngine.Random.insideUnitSphere * radius;
		refpos.x	= 0.0f;
		return refpos;
	}
}
