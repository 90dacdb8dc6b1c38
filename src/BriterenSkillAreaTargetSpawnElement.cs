/*
 * Spawns one pooled projectile toward the unit with the given id on each generateSkill call, using
 * an asset picked by choiceSkill. generateSkill resolves the target's controller and transform,
 * calcPositionAndRotation aims this element's rotation at the target, and generateObject applies
 * the spawn offset and optional random tilt, creates the object, copies the owner's attack stats
 * and sets the bullet's target and speed.
 */
using UnityEngine;

//エリア検知グループタイプより範囲内のキャラクターを取得してスキルをスポーンさせるスキルエレメント
//ターゲットは当たった数だけ発生する
//攻撃対象が一体もいない場合は発生しない
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/BriterenSkillAreaTargetSpawnElement")]
public class BriterenSkillAreaTargetSpawnElement : BriterenSkillAreaTargetElement2
{
	/// <summary>
	/// When true, the bullet gets the target position read at generation time instead of following
	/// the target's transform.
	/// </summary>
	public bool		isLockTargetPosition = false;			//攻撃対象の位置を発行時のみにする

	public bool		powerUpSpeed;				// 生成飛び道具の速度をスケール倍率にして速くするかどうか
	/// <summary>
	/// Fraction of moveSpeed added at random, e.g. 0.2 on speed 10 adds between 0 and 2.
	/// </summary>
	public float	randomBulletSpeed = 0.0f;			// 生成飛び道具の速度にランダムで加算する割合
	public float	spawnOffsetX;		//スポーンされる位置のオフセット
	public float	targetOffsetX;		//攻撃対象位置のオフセット
	
	public bool		spawnXRandomRotation;		// スポーン位置のX方向に回転を加えるかどうか
	public float	spawnXRandomRotationMin;	// スポーン位置のX方向に回転を加える場合の最小値
	public float	spawnXRandomRotationMax;	// スポーン位置のX方向に回転を加える場合の最大値

	protected override void generateSkill(int targetId)
	{
		// ID = 0は自分が採用される可能性があるので省く.
		if ( targetId == 0 )
		{
			return;
		}
		//ターゲットに向かって発生させるアセットを選択
		string assetName = choiceSkill();
		if (string.IsNullOrEmpty(assetName))
		{
			return;
		}

		NorvaLixController2 tbc = GoeSkillPoolManager.Instance.GetBattleController( targetId );
		if( tbc == null )
			return;
		//攻撃対象の座標を取得
		Transform target = tbc.GetTargetTransform();
		// Read once here; this position is used for the locked target and for the tilt direction
		// test.
		Vector3 targetPos = target.position;
		
		// 拡縮を取得.
		float skillScale = 1.0f;
		if( parentSkillManagerScr )
			skillScale = parentSkillManagerScr.GetSkillScale();
			
		Vector3 gpos;
		Quaternion grot;
		calcPositionAndRotation( out gpos, out grot, tbc, target );
		
		generateObject( assetName, skillScale, targetId, tbc, target, targetPos, gpos, grot );
	}
	
	/// <summary>
	/// Starts from this element's position and rotation and prefixes the rotation that turns the
	/// current forward onto the direction to the target, so the result's forward points at the
	/// target.
	/// </summary>
	private void calcPositionAndRotation( out	Vector3 gpos, out Quaternion grot, NorvaLixController2 tbc, Transform target )
	{
		gpos = myTransform.position;	// 発射地点.
		grot = myTransform.rotation;	// 発射方向.
		
		// お互いの距離を取得.
		Vector3 dpos = target.position - gpos;
		// 発射方向と距離から発射方向へ何処かへ向けるのかを取得する.
		Quaternion deltaDirQuat = Quaternion.FromToRotation( myTransform.forward, dpos );
		// 発射方向を掛け合わせ、回転方向を決定する.
		grot = deltaDirQuat * grot;
	}
	
	//生成部分
	//スポーンオフセットのみgposに依存、targetOffsetXはパラメータ、targetPosに依存
	private void generateObject( string assetName, float skillScale, int targetId, NorvaLixController2 tbc, Transform target, Vector3 targetPos, Vector3 gpos, Quaternion grot )
	{
		// スポーン位置のオフセットを加算.
		gpos.x += spawnOffsetX;
		
		// Bullet（アセット）を接続.
		GameObject asset = BriterenPatchManager.Instance.GetAssetBundleObject( myGameObject, assetName ) as GameObject;
		if ( asset == null )
		{
			return;
		}
		
		//ターゲットが今見ている方向からランダムで回転を加える
		if( spawnXRandomRotation == true )
		{
			// The sign of the target's z offset picks the axis: right when the target is ahead or
			// level in z, left otherwise, so the same drawn angle tilts the opposite way on each
			// side.
			Vector3 tvec = targetPos - myTransform.position;
			// The float form of Random.Range includes both ends, so a min of -10 and a max of 10
			// can draw any angle in that span.
			float wTarAngle = Random.Range(  spawnXRandomRotationMin, spawnXRandomRotationMax );
			if( tvec.z >= 0.0f )
			{
				Quaternion qRotate = Quaternion.AngleAxis( wTarAngle , Vector3.right );
				grot = qRotate * grot;
			}
			else
			{
				Quaternion qRotate = Quaternion.AngleAxis( wTarAngle , Vector3.left );
				grot = qRotate * grot;
			}
		}

		// Object Poolからオブジェクトを作る.
		GameObject obj = BriterenObjectPoolManager.Instance.CreatePooled( myGameObject, asset, gpos, grot );
		if ( obj )
		{
			NorvaLixController2 tbc2 = obj.GetComponent<NorvaLixController2>();
			tbc2.GetSkillManager().SetTopOwnerID( GetTopOwnerID() );
			tbc2.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;
			
			obj.layer = parentSkillManagerScr.myGameObject.layer;
			
			//attackerのランクで拡縮（倍率が１以上ならランク差でアップする）
			tbc2.myTransform.localScale = new Vector3(skillScale, skillScale, skillScale);
			tbc2.GetSkillManager().SetSkillScale( skillScale );
			
			//攻撃力などを設定する
			//母艦の設定を設定
			tbc2.atkPower = parentBattleController.GetAtkPower();
			tbc2.hitRituPower = parentBattleController.GetAtkHitPower();
			tbc2.SetParentBattleController( parentBattleController );
			tbc2.attributeType = parentBattleController.GetAtkAttribute();

			//標的は念のため再確認
			GoeExBulletBattleController bollet = tbc2 as GoeExBulletBattleController;
			if( bollet != null )
			{
				//標的の設定
				if( isLockTargetPosition == false )
				{
					if( target != null )
					{
						bollet.SetTargetTransform( target );
					}
					else
					{
						bollet.SetTargetPosition( targetPos );
					}
				}
				else
				{
					bollet.SetTargetPosition( targetPos );
				}
				//攻撃対象オフセット
				bollet.SetTargetOffset( new Vector3( targetOffsetX, 0.0f, 0.0f ) );
				
				//スピードアップ
				if( powerUpSpeed == true )
				{
					// Scaling comes before the random bonus, so speed 10 at scale 1.5 becomes 15
					// and then gains up to 3 with randomBulletSpeed 0.2.
					bollet.moveSpeed *= skillScale;
				}
				//スピードランダム
				if( randomBulletSpeed > 0.0f )
				{
					float wRnd = bollet.moveSpeed * randomBulletSpeed;
					bollet.moveSpeed += Random.Range( 0.0f, wRnd );
				}
			}
		}
	}
}
