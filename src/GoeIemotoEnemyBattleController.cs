/*
 * An enemy carrying an onmyouji talisman system, which receives the enemy's bundle names, disable,
 * Update and LateUpdate calls. Talismans are restored with the attack count before each normal
 * skill. They are also restored once, at skill level, on the first entry into Enter mode. They are
 * hidden whenever the unit is hidden or invisible.
 */
using UnityEngine;
using System.Collections;

public class GoeIemotoEnemyBattleController : GoeRankUpEnemyBattleController
{
	[Header("御札設定")]
	public GoeOnmyoujiSystem onmyoujiSystem;

	[System.NonSerialized]
	private bool initOfuda = false;

	protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		onmyoujiSystem.getAssetBundleNames(abnames);
	}

	protected void OnDisable()
	{
		onmyoujiSystem.OnDisable();
	}

	protected override void Update()
	{
		base.Update();
		onmyoujiSystem.Update(this);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		onmyoujiSystem.LateUpdate(this);
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		// 攻撃すると御札は消えずに移動速度が戻る。
		onmyoujiSystem.RestoreOfuda(this, onmyoujiSystem.attackRestoreCount, skillLevel);
		base.GoNormalSkill(index, isMain);
	}

	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		base.battleChangeMode(oldmode);

		// 初期御札補充完了後の突入でも復帰できるように……
		var nowmode = GetNowMode();
		if (nowmode == NorvaLix.CharaMode.Enter)
		{
			if (!initOfuda)
			{
				onmyoujiSystem.RestoreOfuda(this, skillLevel);
				initOfuda = true;
			}
		}
	}

	public override void SetDisplay(bool sw, bool linkcollider)
	{
		base.SetDisplay(sw, linkcollider);
		// Invisibility forces the talismans hidden even when display is switched on.
		if (isInvisible) sw = false;

		onmyoujiSystem.DispOfuda(sw);
	}
}
