/*
 * Extends the evolved player with a SuperRobotReviveSystem, a one-time body rescale and a
 * chance-based choice of tap skills for NPCs. Init binds the revive system and reads the NPC rate
 * from the avatar body data. It runs before the base battle initialisation and again on retry,
 * destroy and continue. Update keeps trying to apply baseScaleRate to the avatar body until the
 * body exists, and ResetData clears the flag so the scale is applied again. Power-up scaling is
 * passed on to the transform-owning player controller when that is a different controller.
 */
using UnityEngine;
using System.Collections;

public class GoeMechanicEVPlayerBattleController: GoeEvolvedPlayerBattleController
{
	[HideInInspector]
	[Header("GoeMechanicEVPlayerBattleController")]
	public	float		baseScaleRate					= 1.0f;
	[HideInInspector]
	public	float		scaleUpRate						= 1.0f;

	[SerializeField]
	private int NPCBreakSkillRate = 25;
	[SerializeField]
	private string[] nonBreakSkillNames = new string[5];

	private bool scaleChanged = false;
	[SerializeField]
	private	SuperRobotReviveSystem	spRobotReviveSys	= new SuperRobotReviveSystem();


	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		abnames.AddRange(spRobotReviveSys.GetAssetBundleNames());
		// The alternative skill names are requested as asset bundles too, so they are loaded
		// before an NPC can pick one.
		abnames.AddRange(nonBreakSkillNames);
	}

	public override IEnumerator NotifyBattleInitialize()
	{
		// Init runs first so the revive parameters and the NPC rate are set before the base
		// initialisation.
		Init();
		
		return	base.NotifyBattleInitialize();
	}

	private void Init()
	{
		spRobotReviveSys.Init(this);

		SetFromBodyData();
	}

	/// <summary>
	/// Bodyに入った値のセット
	/// </summary>
	private void SetFromBodyData()
	{
		GoeAvatarBody	body	= myAvatar.GetAvatarBody();

		if( body == null )
		{
			return;
		}

		BriterenMagicaPlayerBodyData		magicaBodyData	= body.GetComponent<BriterenMagicaPlayerBodyData>();

		if( magicaBodyData == null )
		{
			return;
		}

		// Slot 0 of the body's int data overrides the serialized rate; with no body or no body
		// data, the serialized value stays.
		NPCBreakSkillRate		= magicaBodyData.GetIntData(0);
	}

	protected override string GetTapSKillName(int index)
	{
		if(!IsNpc())
		{
			// 自機は通常表示
			return base.GetTapSKillName(index);
		}

		// Random.Range with ints excludes 100, so with a rate of 25, the values 0 to 24 (25 of
		// 100) keep the base skill.
		int	ran	= Random.Range(0,100);

		if( ran < NPCBreakSkillRate )
		{
			return base.GetTapSKillName(index);
		}

		return nonBreakSkillNames[index];
	}

	protected override void Update()
	{
		base.Update ();

		if(!scaleChanged)
		{
			// Retried every frame until the avatar body exists.
			scaleChanged	= ChangeDefaultScale();
		}

		spRobotReviveSys.Update();
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);	
	}

	public	override void SetColliderHit(bool sw)
	{
		// デッドモードへのチェンジの時だけ通常Colider
		if( sw &&  nowMode == NorvaLix.CharaMode.Dead )
		{
			myAvatar.SetColliderLayer(25);
		}
		else
		{
			base.SetColliderHit(sw);
		}
	}

	#region Revive
	public override void NotifyRevive()
	{
		base.NotifyRevive();

		spRobotReviveSys.NotifyRevive();
	}
	#endregion

	/// <summary>
	/// 超絶被良い時の特殊処理
	/// </summary>
	/// <returns>The power up scale.</returns>
	public override float GetPowerUpScale()
	{
		// Example: scaleUpRate 1.0 gives 2.0.
		return scaleUpRate * 2.0f;
	}

	public override void ResetData()
	{
		base.ResetData();

		scaleChanged = false;
	}

	/// <summary>
	/// 自機と敵機の大きさを定義するメソッド
	/// </summary>
	/// <returns>The scale up rate.</returns>
	protected float GetScaleUpRate()
	{
		return scaleUpRate;
	}

	/// <summary>
	/// 超絶化のアップスケール調整
	/// </summary>
	/// <param name="instant">If set to <c>true</c> instant.</param>
	public override void StartBodyScalingIn( NorvaLix.PowerUpType powtype, bool instant )
	{
		// A non-instant call only proceeds while the character is running; an instant call always
		// proceeds.
		if(!IsRunning() && !instant)
		{
			return;
		}

		SetPowerUp(1.5f, 1.5f, 1.0f);
					

		// When the sweets power-up is already set and the call isn't instant, the body scale is
		// left as it is.
		if(CheckPowerUpSweets() && !instant)
		{

		}
		else 
		{
			SetPowerUpSweetsFlag(true);

			if(instant)
			{
				setBodyScaling(GetScaleUpRate(), 1.5f);
			}
			else
			{
				// 倍率を高くしすぎているのでpowerupと合わせる
				StartBodyScaling("BodyScalingIn", scaleUpRate, scaleUpRate, 1.5f);
			}
		}

		BriterenPlayerBattleController2	playerBC	= GetTransformOwnerPlayerBattleController();
		// The owning player is scaled instantly; the check against this keeps the call from coming
		// back to itself.
		if(playerBC != null && playerBC != this )
		{
			playerBC.StartBodyScalingIn(powtype, true);
		}
	}

	/// <summary>
	/// デフォルトのサイズを変更するのはここの行い
	/// </summary>
	private bool ChangeDefaultScale()
	{
		GoeAvatarBody	body	= myAvatar.GetAvatarBody();

		if( body == null)
		{
			return false;
		}

		body.transform.localScale = new Vector3(baseScaleRate, baseScaleRate, baseScaleRate);

		return true;
	}

	#region implemented abstract members of GoeEvolvedPlayerBattleController
	
	public override void NotifyBattleRetry ()
	{
		base.NotifyBattleRetry ();

		// Re-running Init resets the revive parameters through SetParameters and re-reads the NPC
		// rate.
		Init();
	}

	public override void NotifyBattleDestroy ()
	{
		base.NotifyBattleDestroy ();
		
		Init();
	}

	public override void NotifyBattleContinue (bool powerUpFlag)
	{
		base.NotifyBattleContinue (powerUpFlag);
		
		Init();
	}

	#endregion

	#region implemented abstract members of NorvaLixController2

	public override void Resume(string key)
	{
		base.Resume( key );
		spRobotReviveSys.Resume(key);
	}

	/// <summary>
	/// 再開情報の新しく実装した部分を反映させる
	/// </summary>
	/// <param name="key">Key.</param>
	public override void LateRecovery(string key)
	{
		base.LateRecovery( key );
		spRobotReviveSys.Recovery(key);
	}

	#endregion

	#region implemented abstract members of BriterenPlayerBattleController2

	/// <returns>The revive controller.</returns>
	public override GoeReviveController GetReviveController()
	{
		return spRobotReviveSys.ReviveController;
	}

	#endregion

	public	string	TestChooseExReviveSkill()
	{
		return	spRobotReviveSys.TestChooseExReviveSkill();
	}

}
