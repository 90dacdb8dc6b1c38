/*
 * Enemy-side battle controller that adds a BriterenElzaSystem costume system to the base
 * controller. Awake, Update, LateUpdate and asset bundle collection call the base first and then
 * forward to elzaSystem. Mode changes act on the system before the base handles the new mode.
 * Normal skills skip the base and start the system's attack at index 0 and level 1, whatever
 * arguments are passed. Second-attack mode is read from the system's attack state.
 */
using System.Collections;
using UnityEngine;

//
// エルザ(緋色)装備時の敵コントローラ
//
public class GoeElzaScarletEnemyBattleController : BriterenFairyTailEnemyBattleController
{
	#region Costume

	/// <summary>
	/// Defaults to null but is dereferenced without checks from Awake onward, so it has to be
	/// assigned before the object wakes.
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
			// None discards the running attack without touching the costume or the stored data.
			break;

		// ルーレット
		case NorvaLix.CharaMode.RouletteWait:

			// リセットデータ
			ResetData();

			// コスチューム
			elzaSystem.ResetCostume( true );
			// Only RouletteWait also clears the system's data, and it resets the costume with true
			// like the advance and shot modes.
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
		// Skill modes leave the system alone, so an attack started by GoNormalSkill keeps running.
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
			// Win, Lose and Transform end any hit stop but keep the current attack.
			break;

		// 死亡中
		case NorvaLix.CharaMode.Dead:

			// コスチューム
			elzaSystem.ResetCostume( false );

			// 終了
			NotifyEndHitStop();

			// 攻撃中止
			DiscardMagicaAttack();
			// Dead is the one case that resets the costume with false; it also ends hit stop and
			// discards the attack, and the retreat cases below do only those last two.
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

	/// <summary>
	/// HitStop開始時の通知。.
	/// </summary>
	public override void NotifyStartHitStop()
	{
		// 開始の通知
		elzaSystem.NotifyStartHitStop();

		// ベース
		base.NotifyStartHitStop();
	}

	//
	// HitStop終了時の通知。
	//
	public override void NotifyEndHitStop()
	{
		// 終了の通知
		elzaSystem.NotifyEndHitStop();

		// ベース
		base.NotifyEndHitStop();
	}

	#endregion
	#region Skill

	//
	// ノーマルスキル(SpaceTowAngle)強制打ち
	//
	public override void GoNormalSkill( int index, bool isMain )
	{
		// エルザ攻撃
		elzaSystem.StartAttack( NorvaLixCommon.AttackType.NormalSkill, 0, 1 );
	}

	/// <summary>
	/// True exactly while elzaSystem.IsAttack() is true; the base answer is not consulted.
	/// </summary>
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
	/// Each of these receivers passes its argument unchanged to elzaSystem.MagicaMove and does
	/// nothing else.
	/// </summary>
	void MagicaMoveUpdatePosWithHeight( float value )	{ elzaSystem.MagicaMove.DefaultUpdatePosWithHeight( value ); }
	void MagicaMoveUpdateHeight( float value )			{ elzaSystem.MagicaMove.DefaultUpdateHeight( value ); }
	void MagicaMoveCompleteHeight()						{ elzaSystem.MagicaMove.DefaultCompleteHeight(); }
	void MagicaMoveUpdateRotation( float value )		{ elzaSystem.MagicaMove.DefaultUpdateRotation( value ); }

	#endregion
	#endregion
}
