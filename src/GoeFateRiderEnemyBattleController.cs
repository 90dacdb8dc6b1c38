/*
 * Enemy controller whose normal skill is a wire attack run through m_ZenigataSystem. GoNormalSkill
 * stores the index and main flag and tries a wire lock-on. If the lock succeeds, the
 * StartNormalSkillByRider coroutine plays the normal skill, starts the wire shot with a camera
 * adjustment, fires the hit skill for that index, ends the wire and waits out the closing
 * animation. Otherwise EndProcess resets at once. The separate m_BloodFortAndromedaSkillName skill
 * fires on entry and again after recovery from the pool. EndProcess stops the coroutine and resets
 * the wire system, and also runs when the unit leaves running mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fateコラボイベントの敵キャラ「ライダー」のバトルに関する制御
/// </summary>
public class GoeFateRiderEnemyBattleController : GoeEnemyBattleController2
{
	#region Types

	// 状態の種類
	private enum State
	{
		None,
		StartNormalSkill,
	}

	#endregion

	#region Serialize Field

	// ワイヤー演出管理
	[Header( "GoeFateRiderEnemyBattleController" )]
	[SerializeField]
	private GoeZenigataSystem m_ZenigataSystem = new GoeZenigataSystem();

	// ワイヤーヒット時間
	[SerializeField]
	private float m_LoopChainsAnimationTime;

	// ワイヤーヒットスキル名
	[SerializeField]
	private List<string> m_HitSkillNames = new List<string>();

	// 血塗られた星
	[SerializeField]
	private string m_BloodFortAndromedaSkillName = string.Empty;

	// 攻撃演出時間の先行で経過する時間
	[SerializeField]
	private float m_StartAnimationLength = 1.0f;

	// 攻撃演出の終了で経過する時間
	[SerializeField]
	private float m_EndAnimationLength = 1.0f;

	// ワイヤー演出時間
	[SerializeField]
	private float m_StartChainsAnimationTime = 0.2f;

	// ワイヤー演出終了時間
	[SerializeField]
	private float m_EndChainsAnimationTime = 0.2f;

	#endregion

	#region Private Members

	// メインスキルだったかどうか
	private bool m_IsUseMainSkill;

	// 使ったスキルのインデックス
	private int m_UseSkillIndex = -1;

	// 状態
	private State m_State;

	#endregion

	#region Private Methods

	// インスタンスを使用する前に行う処理
	protected override void getAssetBundleNames( ArrayList assetBundleNames )
	{
		base.getAssetBundleNames( assetBundleNames );

		// Wire assets are added only when the wire system reports any.
		if( m_ZenigataSystem.IsExistAssetBundle() )
		{
			// ゼニガタ
			assetBundleNames.AddRange( m_ZenigataSystem.GetAssetBundleNames() );
		}

		for( int i = 0; i < m_HitSkillNames.Count; ++i )
		{
			// Entries line up with normal skill indices, since UseHitSkill reads this list with
			// the same index.
			if( !string.IsNullOrEmpty( m_HitSkillNames[i] ) )
			{
				// ヒット
				assetBundleNames.Add( m_HitSkillNames[i] );
			}
		}
		if( !string.IsNullOrEmpty( m_BloodFortAndromedaSkillName ) )
		{
			// 血塗られた星
			assetBundleNames.Add( m_BloodFortAndromedaSkillName );
		}
	}

	// 開始前
	protected override void Start()
	{
		base.Start();

		m_ZenigataSystem.Initialize( this );
	}

	// 更新後
	protected override void LateUpdate()
	{
		base.LateUpdate();

		// The wire system updates after the base LateUpdate each frame.
		m_ZenigataSystem.LateUpdate();
	}

	// バトルモードが変わったときの処理
	protected override void battleChangeMode( NorvaLix.CharaMode oldmode )
	{
		// ベースクラスの処理
		base.battleChangeMode( oldmode );

		// バトル動作中でないので、呼出しコルーチンなどの予約停止を呼び出す
		if( !IsRunning() )
		{
			// 処理を終える
			EndProcess();
		}
	}

	// 通常スキル取得
	public override void GoNormalSkill( int index, bool isMain )
	{
		// メインスキルフラグを記録しておく
		m_IsUseMainSkill = isMain;

		// 使用したインデックス
		m_UseSkillIndex = index;

		// ロックオンを試みる
		if( TargetLock() )
		{
			// 状態を「通常スキル開始」へする
			ChangeState( State.StartNormalSkill );
		}
		else
		{
			// A failed lock leaves no skill fired at all and the wire system reset.
			EndProcess();
		}
	}

	// 登場時の処理
	public override void GoEnterSkill()
	{
		base.GoEnterSkill();

		// 血塗られた星
		UseBloodFortAndromedaSkill();
	}

	// コルーチンを止める
	private void StopCoroutines()
	{
		// 呼び出すメソッド
		StopCoroutine( "StartNormalSkillByRider" );
	}

	// 状態を変更する
	private void ChangeState( State state )
	{
		// 状態を変更する
		m_State = state;

		// コルーチンを止める
		StopCoroutines();

		// 状態から呼び出すコルーチンを決める
		string functionName = string.Empty;
		// None has no coroutine, so entering it only stops the running one.
		switch( m_State )
		{
		case State.None: break;
		case State.StartNormalSkill:	functionName = "StartNormalSkillByRider"; break;
		}

		// 呼び出す名前があれば呼び出す
		if( !string.IsNullOrEmpty( functionName ) )
		{
			StartCoroutine( functionName );
		}
	}

	// 処理を終える
	private void EndProcess()
	{
		// 状態を無しにする
		ChangeState( State.None );

		// ワイヤー演出をリセットする
		m_ZenigataSystem.Reset();
	}

	// 通常スキル開始時処理
	private IEnumerator StartNormalSkillByRider()
	{
		// 先にアニメを仕込んで
		UseNormalSkill();

		// 攻撃アニメ時間待ち(ワイヤー演出準備のため)
		yield return new WaitForSeconds( m_StartAnimationLength );

		// ワイヤー演出開始
		m_ZenigataSystem.StartWireShot( m_StartChainsAnimationTime );

		// 見栄えのいいカメラワークを入れる
		AdjustBattleCamera( m_ZenigataSystem.GetBattleCameraFocusInfo(), m_ZenigataSystem.GetTargetIds() );

		// ワイヤー演出時間終わるまで待つ
		if( m_StartChainsAnimationTime > 0f )
		{
			// Waits with a duration of zero or less are skipped entirely.
			yield return new WaitForSeconds( m_StartChainsAnimationTime );
		}

		// ヒットスキル
		UseHitSkill();

		// ワイヤー演出のヒットスキル継続時間待つ
		if( m_LoopChainsAnimationTime > 0f )
		{
			yield return new WaitForSeconds( m_LoopChainsAnimationTime );
		}

		// ワイヤー演出終了開始
		m_ZenigataSystem.EndWireShot( m_EndChainsAnimationTime );

		// ワイヤー演出終了時間待つ
		yield return new WaitForSeconds( m_EndChainsAnimationTime );

		// 終了演出時間待つ
		if( m_EndAnimationLength > 0f )
		{
			yield return new WaitForSeconds( m_EndAnimationLength );
		}
	}

	// ターゲットをロックオンする
	private bool TargetLock()
	{
		// ワイヤー演出をリセットする
		m_ZenigataSystem.Reset();

		// ワイヤー演出にヒットさせるレイヤー
		int layerMask = GetHitLayerMask( false, true, false, true );

		// ターゲットをロックオンを試みる
		if( m_ZenigataSystem.TargetLock( layerMask ) )
		{
			// TargetLock resets the wire system before searching, so an earlier target cannot
			// carry over.
			return true;
		}

		return false;
	}

	// 通常スキルを使用する
	private void UseNormalSkill()
	{
		// 通常スキルを使用する
		if( normalSkillNames != null && m_UseSkillIndex >= 0 && m_UseSkillIndex < normalSkillNames.Length )
		{
			// An out-of-range index fires nothing, but the wire sequence still runs.
			GoDirectSkill( normalSkillNames[ m_UseSkillIndex ], m_IsUseMainSkill, false );
		}
	}

	// ヒットスキルを使用する
	private void UseHitSkill()
	{
		// ヒットスキルを使用する
		if( m_UseSkillIndex >= 0 && m_UseSkillIndex < m_HitSkillNames.Count )
		{
			// The hit skill is picked by the same index as the normal skill.
			m_ZenigataSystem.StartWireHit( m_HitSkillNames[ m_UseSkillIndex ] );
		}
	}

	// 血塗られた星のスキルを使用する
	private void UseBloodFortAndromedaSkill()
	{
		// 設定されている
		if( !string.IsNullOrEmpty( m_BloodFortAndromedaSkillName ) )
		{
			// Fired as a non-main skill, both on entry and after LateRecovery.
			GoDirectSkill( m_BloodFortAndromedaSkillName, false, false );
		}
	}

	#endregion

	#region Public Methods

	// プールから取り出し後に継続してする処理
	public override void LateRecovery( string key )
	{
		// ベースの処理
		base.LateRecovery( key );

		// 血塗られた星
		UseBloodFortAndromedaSkill();
	}

	#endregion

	#region Debug Methods

	// 血塗られた星
	public void UseBloodFortAndromedaSkillForEditor()
	{
		// Editor entry that triggers the same skill outside entry or recovery.
		UseBloodFortAndromedaSkill();
	}

	#endregion
}
