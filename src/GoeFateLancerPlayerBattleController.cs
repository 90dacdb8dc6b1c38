/*
 * Runs this character's tap and normal skills as a dash-strike-retreat sequence. Either entry
 * point records the attack type and skill index and enters StartAttack, which restarts the
 * StartAttackByFateLancer coroutine. That coroutine locks a target and switches the body to
 * kinematic. For normal attacks it plays a dash skill first. It then tweens toward the target over
 * a time scaled by distance, fires the Gae Bolg or normal skill depending on the special weapon,
 * searches a landing point and tweens back to it. While the state is not None, Update checks item
 * hits and IsSkillInterval reports true. Hit stop pauses the tween, and EndProcess returns
 * everything to rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ランサー
public class GoeFateLancerPlayerBattleController : GoeFatePlayerBattleController
{
	#region Types

	// 攻撃の種類
	private enum AttackTypes
	{
		None,
		Hit,
		Tap,
		Normal,
	}

	// 状態の種類
	private enum States
	{
		None,
		StartAttack,
	}

	// ダッシュ時の情報
	[Serializable]
	private class DashData
	{
		/// <summary>
		/// Height is added to the straight-line distance when timing the forward dash, and is
		/// passed to the tween as the arc height.
		/// </summary>
		[SerializeField]
		private float m_Height;
		[SerializeField]
		private iTween.EaseType m_EaseType = iTween.EaseType.linear;
		[SerializeField]
		private iTween.EaseType m_HeightEaseType = iTween.EaseType.linear;

		public float Height{ get { return m_Height; } }
		public iTween.EaseType EaseType{ get { return m_EaseType; } }
		public iTween.EaseType HeightEaseType{ get { return m_HeightEaseType; } }
	}

	// 着地点検索情報
	[Serializable]
	private class LandingSearchData
	{
		[SerializeField]
		private Vector3 m_Position = new Vector3( 0f, 6.0f, -4f );
		[SerializeField]
		private float[] m_Width = new float[] { -8f, 2f };
		/// <summary>
		/// Not serialized, so the landing search always receives float.MaxValue for this argument.
		/// </summary>
		private float m_Height = float.MaxValue;
		[SerializeField]
		private bool m_IsRetry = true;

		public Vector3 Position{ get { return m_Position; } }
		public float[] Width{ get { return m_Width; } }
		public float Height{ get { return m_Height; } }
		public bool IsRetry{ get { return m_IsRetry; } }
	}

	#endregion

	#region Serialize Fields

	// アイテム検出処理設定
	[Header( "GoeFateLancerPlayerBattleController" )]
	[SerializeField]
	private BriterenPlayerBattleController2.ItemCheckData m_ItemCheckData = new BriterenPlayerBattleController2.ItemCheckData();

	// ダッシュスキル名
	[SerializeField]
	private string m_DashSkillName = string.Empty;

	// ダッシュスキル後の待ち時間
	[SerializeField]
	private float m_WaitTimeAfterDashSkill;

	// ダッシュスキルの何秒前にローリングを終えるか
	[SerializeField]
	private float m_RollUpTimeDashEnd = 0.45f;

	// ダッシュ時の目標位置に加算するオフセット
	[SerializeField]
	private Vector3 m_OffsetPositionForDash = Vector3.zero;

	// ダッシュする時の距離の2点と移動時間を決めるための値
	[SerializeField]
	private float[] m_DashTimeDistanceMinMax = new float[ 2 ];
	/// <summary>
	/// Paired with m_DashTimeDistanceMinMax to map distance to dash time. For example, distances
	/// {5, 15} and times {0.3, 0.6} give 0.45 s for a distance of 10. Distances outside the range
	/// clamp to the end times.
	/// </summary>
	[SerializeField]
	private float[] m_DashTimeMinMax = new float[ 2 ];

	// ダッシュ時の情報
	[SerializeField]
	private DashData m_DashData = new DashData();

	// 後退ダッシュ時の情報
	[SerializeField]
	private DashData m_BackDashData = new DashData();

	// 後退ダッシュの着地点検索情報
	[SerializeField]
	private LandingSearchData m_LandingSearchData = new LandingSearchData();

	// 武器が後ろへ移動する時間
	[SerializeField]
	private float m_BackDashAnimationTime;

	// 後退時の武器演出で使われるスキル名
	[SerializeField]
	private string m_BackWeaponSkillName = string.Empty;

	// 武器の種類ごとの攻撃スキル名
	[SerializeField]
	private string[] m_GaeBolgSkillNames = new string[ 5 ];

	// 肩軸から離すオフセット値
	[SerializeField]
	private float m_AvatarModelOffsetX;

	#endregion

	#region Private Members

	// 使ったスキルのインデックス
	private int m_UseSkillIndex = -1;

	// ITweenを扱うクラス
	private GoeITweenSystem m_ITweenSystem = new GoeITweenSystem();

	// 攻撃の種類
	private AttackTypes m_AttackType;

	// 状態
	private States m_State;

	// 攻撃対象のID
	private int m_TargetId;

	// 攻撃対象の座標
	private Vector3 m_TargetPosition = Vector3.zero;

	#endregion

	#region Private Methods

	// インスタンスを使用する前に行う処理
	protected override void getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames( abnames );

		// Empty names are skipped so that unset skills are never queued for loading.
		if( !string.IsNullOrEmpty( m_DashSkillName ) )
		{
			abnames.Add( m_DashSkillName );
		}
		if( !string.IsNullOrEmpty( m_BackWeaponSkillName ) )
		{
			abnames.Add( m_BackWeaponSkillName );
		}

		for( int i = 0; i < m_GaeBolgSkillNames.Length; ++i )
		{
			if( !string.IsNullOrEmpty( m_GaeBolgSkillNames[ i ] ) )
			{
				abnames.Add( m_GaeBolgSkillNames[ i ] );
			}
		}
	}

	// 開始前
	protected override void Start()
	{
		base.Start();

		m_ITweenSystem.Initialize( this, 0.05f );
	}

	// 更新
	protected override void Update()
	{
		base.Update();

		// 攻撃中か
		if( m_State != States.None )
		{
			// m_OldPosition is passed by ref so each frame's check spans the movement since the
			// previous frame. It is reset to the current position at attack start and in
			// EndProcess.
			updateItemHit( m_ItemCheckData.Mode, m_ItemCheckData.HitRadius, ref m_ItemCheckData.m_OldPosition );
		}
	}

	// バトルモードが変わったときの処理
	protected override void battleChangeMode( NorvaLix.CharaMode oldmode )
	{
		// ベースクラスの処理
		base.battleChangeMode( oldmode );

		// バトル動作中でないので、呼出しコルーチンなどの予約停止を呼び出す
		if( !IsRunning() )
		{
			// 攻撃処理を終了する
			EndProcess();
		}
	}

	// 待機中か
	public override bool IsSkillInterval()
	{
		// 攻撃中か
		if( m_State != States.None )
		{
			// 攻撃中に待機中へ入った時のワークアラウンド対応
			return true;
		}

		// Outside an attack, the base class decides.
		return base.IsSkillInterval();
	}

	// タップスキル用処理
	public override void GoTapSkill( int index )
	{
		// タップ攻撃をするのだという情報
		m_AttackType = AttackTypes.Tap;

		// 使用したインデックス
		m_UseSkillIndex = index;

		// 状態を「攻撃開始」へする
		ChangeState( States.StartAttack );
	}

	// 通常スキル取得
	public override void GoNormalSkill( int index, bool isMain )
	{
		// 通常攻撃をするのだという情報
		m_AttackType = AttackTypes.Normal;

		// 使用したインデックス
		m_UseSkillIndex = index;

		// 状態を「攻撃開始」へする
		ChangeState( States.StartAttack );
	}

	// 再挑戦時のログ巻き戻し
	public override void NotifyBattleRetry()
	{
		// Also puts the rigidbody, collider hits and model offset back after a rewind.
		base.NotifyBattleRetry();

		// 攻撃処理を終了する
		EndProcess();
	}

	// プログラムイベント;ヒットストップ開始
	public override void NotifyStartHitStop()
	{
		// Freezes the dash tween so the character does not slide during hit stop.
		base.NotifyStartHitStop();

		// ITweenを一時停止する
		m_ITweenSystem.Pause();
	}

	// プログラムイベント;ヒットストップ終了
	public override void NotifyEndHitStop()
	{
		// Lets a paused dash tween continue once hit stop ends.
		base.NotifyEndHitStop();

		// ITweenを再開する
		m_ITweenSystem.Resume();
	}

	// ITweenの座標更新
	private void OnUpdatePositionByITweenSystem( float value )
	{
		m_ITweenSystem.UpdatePosition( value );
	}

	// ITweenの高さ更新
	private void OnUpdateHeightByITweenSystem( float value )
	{
		m_ITweenSystem.UpdateHeight( value );
	}

	// ITweenの座標完了
	private void OnCompletePositionByITweenSystem()
	{
		m_ITweenSystem.CompletePosition();
	}

	// 攻撃処理を終了する
	private void EndProcess()
	{
		// 状態を無しにする
		ChangeState( States.None );

		// アイテム検出にリセットをする
		m_ItemCheckData.Reset( myTransform.position );

		// ITweenを止める
		m_ITweenSystem.Stop();

		// リジッドボディを戻す
		SetRigidbody( true );

		// 反射無視フラグを解除する
		SetInvalidReflectDamage( false );

		// 軸へ影響するオフセットを解除
		SetEnableAvatarModelOffsetX( false );
	}

	// コルーチンを止める
	private void StopCoroutines()
	{
		// The string form matches the string-started coroutine in ChangeState.
		StopCoroutine( "StartAttackByFateLancer" );
	}

	// 状態を変更する
	private void ChangeState( States state )
	{
		// コルーチンを止める
		StopCoroutines();

		// 各状態に入る前の処理
		m_State = state;

		// 状態から呼び出すコルーチンを決める
		string functionName = string.Empty;
		// Only StartAttack maps to a coroutine. Because StopCoroutines runs first, entering
		// StartAttack again restarts the sequence from the top, and None simply stops it.
		switch( state )
		{
			case States.StartAttack:	functionName = "StartAttackByFateLancer"; break;
		}

		// 呼び出す名前があれば呼び出す
		if( !string.IsNullOrEmpty( functionName ) )
		{
			StartCoroutine( functionName );
		}
	}

	// 攻撃開始
	private IEnumerator StartAttackByFateLancer()
	{
		// 初期化
		m_ItemCheckData.Reset( myTransform.position );

		// 1フレーム待つ
		yield return StartCoroutine( m_ITweenSystem.WaitForSeconds( 0.01f ) );

		// 攻撃対象にロックオンをする
		if( TargetLock() )
		{
			// 再利用するのでリジッドボディを外しておく(ターゲット解除時必ず戻す)
			SetRigidbody( false );

			// 肩軸から離す
			SetEnableAvatarModelOffsetX( true );

			// 通常攻撃
			if( m_AttackType == AttackTypes.Normal )
			{
				// ダッシュ演出をする
				ExecMainAssetPoolSkill( m_DashSkillName );

				// ダッシュ演出待ち
				yield return StartCoroutine( m_ITweenSystem.WaitForSeconds( m_WaitTimeAfterDashSkill ) );
			}

			// 攻撃対象の位置とオフセットを決める
			Vector3 targetPosition = m_TargetPosition;
			// The offset grows with the skill scale, so larger skills stop farther from the
			// target.
			Vector3 offsetPosition = m_OffsetPositionForDash * mySkillManager.GetSkillScale();

			// 左右なら逆にする
			if( targetPosition.z - myTransform.position.z < 0f )
			{
				// When the target lies at lower z, the offset's z is mirrored. For example, an
				// offset z of 2 becomes -2 when the target is at z -5 and this character is at z
				// 0.
				offsetPosition.z = -offsetPosition.z;
			}

			// 加算する
			targetPosition += offsetPosition;

			// 距離を取る
			float distance = Vector3.Distance( myTransform.position, targetPosition ) + m_DashData.Height;

			// 時間を決める
			float moveTime = Mathf.Lerp( m_DashTimeMinMax[ 0 ], m_DashTimeMinMax[ 1 ], Mathf.InverseLerp( m_DashTimeDistanceMinMax[ 0 ], m_DashTimeDistanceMinMax[ 1 ], distance ) );

			// 移動を始める
			m_ITweenSystem.Start( targetPosition, moveTime, m_DashData.EaseType, m_DashData.Height, m_DashData.HeightEaseType );

			// 待ち時間を決める
			float waitTime = moveTime - m_RollUpTimeDashEnd;

			// 待ち時間がある
			if( waitTime > 0f )
			{
				// 目標座標まで到達するのを待つ
				yield return StartCoroutine( m_ITweenSystem.WaitForSeconds( waitTime ) );
			}

			// ターゲットの左右を向く
			FixedTargetLeftRightTransform( m_TargetPosition );

			// 特殊武器か
			if( IsEquippingSpecialWeapon() )
			{
				// 反射無視フラグを立てる
				SetInvalidReflectDamage( true );
			}

			// 武器の種類ごとの攻撃スキル
			GoeSkill2 useSkill = null;
			// This point is reached after moveTime minus m_RollUpTimeDashEnd, for example 0.6 -
			// 0.45 = 0.15 s, so the strike starts before the tween ends. With moveTime of 0.45 or
			// less, there is no wait at all.
			if( IsEquippingSpecialWeapon() )
			{
				// ゲイ・ボルク
				useSkill = ExecMainAssetPoolSkill( GetUseGaeBolgSkillName() );
			}
			else
			{
				// 通常のスキル
				useSkill = ExecMainAssetPoolSkill( GetUseNormalSkillName() );
			}
			// waitTime becomes the part of the skill left after its interval and the back dash.
			// For example, endTime 2.0, interval 0.5 and back dash 0.4 leave 1.1 s. With no skill
			// object, waitTime keeps its dash value.
			if( useSkill != null )
			{
				// 待ち時間を決める
				waitTime = useSkill.endTime - ( useSkill.intervalTime + m_BackDashAnimationTime );

				// スキルの間隔時間待つ
				yield return StartCoroutine( m_ITweenSystem.WaitForSeconds( useSkill.intervalTime ) );
			}

			// 着地点
			Vector3 landingPosition = Vector3.zero;

			// 侵入不可能範囲を含め、着地地点を検索
			bool isSuccess = NorvaLixManager.Instance.CalcLandingPosition
			(
				mySkillManager,
				colliderHeight,
				m_LandingSearchData.Position,
				m_LandingSearchData.Width[ 0 ],
				m_LandingSearchData.Width[ 1 ],
				true,
				m_LandingSearchData.Height,
				out landingPosition,
				m_LandingSearchData.IsRetry,
				false,
				0.866f,
				true
			);
			// If no landing point is found, there is no back dash and EndProcess runs with the
			// character still at the strike position.
			if( isSuccess )
			{
				// 帰ってくる時に高く上げるかチェック
				float height = m_BackDashData.Height;
				// The arc is only raised when landing lower than the current height. For example,
				// y 10 to y 2 gives 4, which is then held at no less than the configured Height.
				if( landingPosition.y < myTransform.position.y )
				{
					// 元の居る場所と着地位置の差から割り当てた高さの上昇を決める
					height = ( myTransform.position.y - landingPosition.y ) * 0.5f;
					if( height < m_BackDashData.Height ) height = m_BackDashData.Height;
				}

				// 後退ダッシュ
				m_ITweenSystem.Start( landingPosition, m_BackDashAnimationTime, m_BackDashData.EaseType, height, m_BackDashData.HeightEaseType );

				// 後退ダッシュの演出を終えるまで待つ
				yield return StartCoroutine( m_ITweenSystem.WaitForSeconds( m_BackDashAnimationTime ) );

				// ゲイ・ボルク
				if( IsEquippingSpecialWeapon() )
				{
					// 武器帰還演出をする
					ExecParallelAssetPoolSkill( m_BackWeaponSkillName );
				}

				// 待ち時間がある
				if( waitTime > 0f )
				{
					// 攻撃後待機時間待つ
					yield return StartCoroutine( m_ITweenSystem.WaitForSeconds( waitTime ) );
				}
			}
        }

		// 使い終わったので戻す
		EndProcess();
	}

	// 攻撃対象にロックオンする
	private bool TargetLock()
	{
		// [参照渡し]ターゲットのtransformを取得
		Transform targetTransform = null;

		// ターゲットロックオン
		if ( setHookTarget( false, 0, myTransform.position, null, out m_TargetId, out targetTransform, out m_TargetPosition ) )
		{
			// setHookTarget fills m_TargetId and m_TargetPosition through its out parameters.
			// Those values drive the dash target and facing.
			return true;
		}

		return false;
	}

	// リジッドボディを設定する
	private void SetRigidbody( bool enable )
	{
		// Without a rigidbody, neither physics nor collider hit is changed.
		if ( myRigidbody == null )
		{
			return;
		}

		// 使用中
		if ( enable )
		{
			myRigidbody.useGravity = true;
			myRigidbody.isKinematic = false;

			// ヒット判定を戻す
			if ( IsRunning() )
			{
				// Collider hits are only restored while running, so a non-running character stays
				// excluded.
				SetColliderHit( true );
			}
		}
		// 再利用
		else
		{
			// 物理挙動を止める
			if ( !myRigidbody.isKinematic )
			{
				// Velocities are cleared while the body is still dynamic, before it is made
				// kinematic.
				myRigidbody.angularVelocity = Vector3.zero;
				myRigidbody.velocity = Vector3.zero;
			}

			// 重力を無効にする
			myRigidbody.useGravity = false;

			// 物理挙動を利用しない
			myRigidbody.isKinematic = true;

			// Hit判定から除外するようにする
			if ( IsRunning() )
			{
				SetColliderHit( false );
			}
		}
	}

	// モデルのオフセットを使うかどうか設定する
	private void SetEnableAvatarModelOffsetX( bool enable )
	{
		if ( myAvatar != null )
		{
			// 使用する時は指定のオフセットを注入、使用しない時は消す
			if( enable )
			{
				// Applied while attacking and cleared to 0 by EndProcess. UpdateOffsetX then
				// applies either value.
				myAvatar.modelOffsetX = m_AvatarModelOffsetX;
			}
			else
			{
				myAvatar.modelOffsetX = 0f;
			}

			// 更新する
			myAvatar.UpdateOffsetX();
		}
	}

	// 攻撃の名前を取得する
	private string GetUseNormalSkillName()
	{
		// 安全性チェック
		if( m_UseSkillIndex >= 0 && normalSkillNames.Length > m_UseSkillIndex )
		{
			// An index out of range yields an empty string, which is still passed on to
			// ExecMainAssetPoolSkill.
			return normalSkillNames[ m_UseSkillIndex ];
		}

		return string.Empty;
	}

	// 攻撃の名前を取得する
	private string GetUseGaeBolgSkillName()
	{
		// 安全性チェック
		if( m_UseSkillIndex >= 0 && m_GaeBolgSkillNames.Length > m_UseSkillIndex )
		{
			return m_GaeBolgSkillNames[ m_UseSkillIndex ];
		}

		return string.Empty;
	}

	// Mainを発生させる
	private GoeSkill2 ExecMainAssetPoolSkill( string skillPath )
	{
		GoeSkill2 skill = null;

		// スキル管理クラスが設定されている
		if( mySkillManager != null )
		{
			// Returns null when there is no skill manager, when no object is spawned, or when the
			// object lacks a GoeSkill2.
			GameObject skillGameObject = mySkillManager.ExecMainAssetPoolSkill
			(
				GetTopOwnerID(),
				GetID(),
				skillPath,
				GetAtkPower(),
				GetAtkAttribute(),
				GetAtkCriticalPower(),
				GetAtkHitRitu(),
				0
			);
			if( skillGameObject != null )
			{
				skill = skillGameObject.GetComponent<GoeSkill2>();
			}
		}

		return skill;
	}

	// Parallelを発生させる
	private GoeSkill2 ExecParallelAssetPoolSkill( string skillPath )
	{
		GoeSkill2 skill = null;

		// スキル管理クラスが設定されている
		if( mySkillManager != null )
		{
			// Same as ExecMainAssetPoolSkill but through the parallel slot, used here for the
			// weapon return effect.
			GameObject skillGameObject = mySkillManager.ExecParallelAssetPoolSkill
			(
				GetTopOwnerID(),
				GetID(),
				skillPath,
				GetAtkPower(),
				GetAtkAttribute(),
				GetAtkCriticalPower(),
				GetAtkHitRitu(),
				0
			);
			if( skillGameObject != null )
			{
				skill = skillGameObject.GetComponent<GoeSkill2>();
			}
		}

		return skill;
	}

	#endregion

	#region Debug Methods

	// 後退スキルの演出を発生する
	public void DebugUseBackWeaponSkill()
	{
		// Debug entry that fires the return effect directly, outside the attack sequence.
		GoDirectSkill( m_BackWeaponSkillName );
	}

	#endregion
}
