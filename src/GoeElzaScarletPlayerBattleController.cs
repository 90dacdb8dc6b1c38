/*
 * Player-side battle controller that adds a BriterenElzaSystem costume system to the base
 * controller, with the same lifecycle forwarding and mode-change handling as the enemy controller.
 * Hit-stop notifications go to the system only and do not reach the base class. Normal and tap
 * skills start system attacks with the caller's index and GetSkillLevel(). Both tap-skill interval
 * and second-attack mode follow the system's attack state. The step skill chooses between a
 * back-step attack and the base dash from the target's effective distance.
 */
using System.Collections;
using UnityEngine;

//
// エルザ(緋色)装備時の味方コントローラ
//
public class GoeElzaScarletPlayerBattleController : BriterenFairyTailPlayerBattleController
{
	#region Costume

	/// <summary>
	/// Dereferenced without null checks from Awake onward, so it must be assigned before the object
	/// wakes.
	/// </summary>
	[Header( "エルザ設定" )]
	public BriterenElzaSystem	elzaSystem		= null;			// エルザシステム


	#endregion
	#region Debug

	/// <summary>
	/// デバッグ描画.
	/// </summary>
	void OnDrawGizmos()
	{
		// コスチューム
		elzaSystem.DrawGizmos();
	}

	#endregion
	#region Basic

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Awake()
	{
		// ベース
		base.Awake();

		// システム初期化
		elzaSystem.Init( this );
	}

	//
	// 更新
	//
	protected override void Update()
	{
		// ベース
		base.Update();
		
		// コスチューム
		elzaSystem.Update();
	}

	//
	// 後更新
	//
	protected override void LateUpdate()
	{
		// ベース
		base.LateUpdate();

		// コスチューム
		elzaSystem.LateUpdate();
	}

	#endregion
	#region AssetBundle

	/// <summary>
	/// アセットバンドル名を取得する.
	/// </summary>
	protected override void getAssetBundleNames( System.Collections.ArrayList abnames )
	{
		// ベース
		base.getAssetBundleNames( abnames );

		// コスチューム
		elzaSystem.GetAssetBundleNames( abnames );
	}
	#endregion
	#region State

	//
	// 状態変更時の処理
	//
	protected override void battleChangeMode( NorvaLix.CharaMode oldmode )
	{
		// 開始
		switch( nowMode )
		{
		// 未使用
		case NorvaLix.CharaMode.None:

			// 攻撃中止
			DiscardMagicaAttack();
			break;

		// ルーレット
		case NorvaLix.CharaMode.RouletteWait:

			// リセットデータ
			ResetData();

			// コスチューム
			elzaSystem.ResetCostume( true );
			// RouletteWait is the only mode that clears the system's data before resetting the
			// costume.
			break;

		// 進撃中/発射中/構え中
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:

			// コスチューム
			elzaSystem.ResetCostume( true );
			break;
		
		// タップスキル/スキル発動中
		case NorvaLix.CharaMode.HitSkill:
		case NorvaLix.CharaMode.TapSkill:
			break;
		
		// 待機中
		case NorvaLix.CharaMode.Standby:
			break;
		
		// 勝利/敗北/進化
		case NorvaLix.CharaMode.Win:
		case NorvaLix.CharaMode.Lose:
		case NorvaLix.CharaMode.Transform:

			// 終了
			NotifyEndHitStop();
			break;

		// 死亡中
		case NorvaLix.CharaMode.Dead:

			// コスチューム
			elzaSystem.ResetCostume( false );

			// 終了
			NotifyEndHitStop();

			// 攻撃中止
			DiscardMagicaAttack();
			// Dead resets the costume with false, unlike the reset with true in the roulette and
			// advance modes.
			break;
		
		// 撤退中/死亡撤退中/画面外待機モード
		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.LoseAWave:

			// 終了
			NotifyEndHitStop();

			// 攻撃中止
			DiscardMagicaAttack();
			break;
		}

		// ベース
		base.battleChangeMode( oldmode );
	}

	//
	// HitStop開始時の通知
	//
	public override void NotifyStartHitStop()
	{
		// 開始の通知
		elzaSystem.NotifyStartHitStop();
	}

	//
	// HitStop終了時の通知
	//
	public override void NotifyEndHitStop()
	{
		// 終了の通知
		elzaSystem.NotifyEndHitStop();
	}

	#endregion
	#region Skill

	/// <summary>
	/// skip突進攻撃打
	/// </summary>
	public override void GoStepSkill()
	{
		// 攻撃対象がいないなら

		if( !isTargetPos )	return;

		// スキル管理状態を取得する
		float scale = mySkillManager.GetSkillScale();
		
		// 現在の検索モードを取得
		int test = (int)nowEnemySearchMode;
		
		// nowEnemySearchMode is used as an index into enemySeartchBoxs; a null array or an index
		// outside 0 to Length-1 skips straight to the base dash.
		if( enemySeartchBoxs != null && test < enemySeartchBoxs.Length && test >= 0 )
		{
			// 攻撃対象の距離がバックステップを行う距離（０はキャンセル）いない場合
			BriterenEnemySearchBox seartchBox = enemySeartchBoxs[ test ];
			
			// Only the box's presence is checked. The distance is the gap to the target's edge,
			// floored at 0: with targetDist 3, targetR 1, backStepLength 2.5 and scale 1, 2 <= 2.5
			// gives a back step. A backStepLength below 0.01 disables the back step.
			if( seartchBox )
			{
				//'12/3/26 0-1-36 Add	ロジック変更 
				// 敵の距離から半径を引いて実質的な距離に変更
				float fTargetDistance = Mathf.Max( targetDist - targetR, 0.0f );
				
				// バックステップが発生する距離で、０ではないなら
				if( fTargetDistance <= elzaSystem.backStepLength*scale && elzaSystem.backStepLength >= 0.01f )
				{
					// バックステップ攻撃を行う。
					GoBackStepSkill();
					// Returning here keeps the base dash from also running.
					return;
				}
			}
		}

		// 箒突進(ダッシュ）攻撃
		base.GoStepSkill();
	}

	//
	// ノーマルスキル(SpaceTowAngle)強制打ち
	//
	public override void GoNormalSkill( int index, bool isMain )
	{
		// 【変更】回数ではなくIndexで管理
		// エルザ攻撃
		elzaSystem.StartAttack( NorvaLixCommon.AttackType.NormalSkill, index, GetSkillLevel() );
	}

	/// <summary>
	/// タップスキル(BladeTowAngle)強制打ち.
	/// </summary>
	/// <param name='index'>Index.</param>
	public override void GoTapSkill(int index)
	{
		// Starts a tap-skill attack on the system with the caller's index and the current skill
		// level, without calling the base.
		elzaSystem.StartAttack( NorvaLixCommon.AttackType.TapSkill, index, GetSkillLevel() );
	}

	/// <summary>
	/// Reports the tap skill as in its interval while a system attack runs, and false otherwise,
	/// without asking the base.
	/// </summary>
	protected override bool IsTapSkillInterval()
	{
		if( elzaSystem.IsAttack() )		return true;
		return false;
	}

	public override bool Is2ndAttackMode()
	{
		if( elzaSystem.IsAttack() )	return true;
		return false;
	}

	#endregion
	#region Magica

	/// <summary>
	/// 攻撃中止.
	/// </summary>
	protected void DiscardMagicaAttack()
	{
		// 破棄
		elzaSystem.DiscardMagicaAttack();

		// 左右反転
		FixedLeftRightTransform();
	}

	//
	// リセットデータ
	//
	protected void ResetData()
	{
		// リセットデータ
		elzaSystem.ResetData();
	}

	#region MagicaMove

	// イベント受け渡し
	void MagicaMoveUpdatePosition( float value )		{ elzaSystem.MagicaMove.DefaultUpdatePosition( value ); }
	/// <summary>
	/// Like the receiver above, each forwards its argument unchanged to elzaSystem.MagicaMove.
	/// </summary>
	void MagicaMoveUpdatePosWithHeight( float value )	{ elzaSystem.MagicaMove.DefaultUpdatePosWithHeight( value ); }
	void MagicaMoveUpdateHeight( float value )			{ elzaSystem.MagicaMove.DefaultUpdateHeight( value ); }
	void MagicaMoveCompleteHeight()						{ elzaSystem.MagicaMove.DefaultCompleteHeight(); }
	void MagicaMoveUpdateRotation( float value )		{ elzaSystem.MagicaMove.DefaultUpdateRotation( value ); }

	#endregion
	#endregion
}
