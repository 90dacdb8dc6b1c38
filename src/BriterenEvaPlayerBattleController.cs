/*
 * Plays a player unit's tap and normal skills through a coroutine that first shows a cut-in skill,
 * waits until the skill manager stops running and any hit stop ends, and only then runs the base
 * skill. ViewingCutIn is true during that wait. The AT field system is set up in Start, adds its
 * assets to the bundle list, absorbs incoming damage in execDamage before the base damage path,
 * and follows Resume and LateRecovery. Each new wave clears the cut-in flag, stops the landing
 * wait and resets the body's X offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// エヴァンゲリオンのキャラクター: a player unit that shows a cut-in skill before its tap skill
/// (and, where a subclass names one, before its normal skill), carries AT field layers that
/// absorb hits like the Eva enemies' (BriterenEvaEnemyBattleController), and changes its attacks
/// when it holds one of its special weapons.
/// </summary>
public class BriterenEvaPlayerBattleController : BriterenPlayerBattleController2
{
	[Header("BriterenEvaPlayerBattleController")]
	// タップスキルの前のカットイン.
	public string attackCutInSkillName;
	// 特殊武器のアイテムID.
	public int[] specialWeaponItemIds;
	// 敵のATフィールドを中和しない.
	public bool DisabledATFieldNeutralize = false;
	// 胴体のX(奥行き)のずれを直す時の値.
	public float adjustBodyOffsetX = 0f;

	[SerializeField]
	BriterenEvaATFieldSystem ATFieldSys = new BriterenEvaATFieldSystem();

	public BriterenEvaATFieldSystem ATFieldSystem {
		get { return ATFieldSys; }
	}

	// カットイン表示中.
	public bool ViewingCutIn { get; protected set; }

	private bool normalSkillIsMain = true;
	private BriterenMagicaPlayerBodyData magicaPlayerBodyData;

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(attackCutInSkillName);
		ATFieldSys.getAssetBundleNames(abnames);
	}

	protected override void Start()
	{
		base.Start();
		Init();
	}

	// 最初の初期化.
	protected virtual void Init()
	{
		ViewingCutIn = false;
		// The field system gets this unit and its skill level.
		ATFieldSys.Init(this, skillLevel);
	}

	// Waveごとの初期化.
	protected virtual void InitEveryWave()
	{
		ViewingCutIn = false;
		// StopCoroutine with a string stops only a WaitForLanding that was started by name.
		StopCoroutine("WaitForLanding");
		ResetBodyPositionX();
	}

	public override void NortifySetupNextWaveState()
	{
		base.NortifySetupNextWaveState();
		InitEveryWave();
	}

	//------------------------------------------------------------------
	// スキル.
	//------------------------------------------------------------------
	// カットイン技の名前. 通常攻撃の前には出さない.
	protected virtual string GetCutInSkillName(bool isTap)
	{
		// Subclasses override this to add a cut-in before normal skills.
		return isTap ? attackCutInSkillName : null;
	}

	public override void GoTapSkill(int index)
	{
		StartCoroutine(CutInAndGoTapSkill(index));
	}

	public override void GoNormalSkill(int index, bool isMain)
	{
		// isMain is kept in a field because the skill runs after the cut-in; a second call before
		// then overwrites it.
		normalSkillIsMain = isMain;
		StartCoroutine(CutInAndGoNormalSkill(index));
	}

	protected virtual IEnumerator CutInAndGoTapSkill(int index)
	{
		// The base tap skill starts only after the cut-in coroutine has ended.
		yield return StartCoroutine(viewCutIn(GetCutInSkillName(true)));
		base.GoTapSkill(index);
	}

	protected virtual IEnumerator CutInAndGoNormalSkill(int index)
	{
		yield return StartCoroutine(viewCutIn(GetCutInSkillName(false)));
		base.GoNormalSkill(index, normalSkillIsMain);
	}

	private IEnumerator viewCutIn(string cutIn)
	{
		if (string.IsNullOrEmpty(cutIn)) {
			yield break;
		}
		ViewingCutIn = true;
		goSkill(cutIn);
		// One frame passes before polling, so the first check comes after the frame in which the
		// cut-in was started.
		yield return null;
		while (mySkillManager.CheckSkillRun() || mySkillManager.IsHitStop()) {
			yield return null;
		}
		ViewingCutIn = false;
	}

	// 特殊武器を装備しているか.
	protected bool IsEquippingSpecialWeapon()
	{
		if (specialWeaponItemIds == null) return false;
		int id = GetEquipWeaponItemId();
		foreach (int w in specialWeaponItemIds) {
			// A null list or no matching id gives false.
			if (w == id) return true;
		}
		return false;
	}

	protected BriterenMagicaPlayerBodyData GetMagicaPlayerBodyData()
	{
		if (magicaPlayerBodyData == null && myAvatar != null && myAvatar.GetAvatarBody() != null) {
			// Cached once found; until the avatar body exists the lookup is tried again on each
			// call.
			magicaPlayerBodyData = myAvatar.GetAvatarBody().GetComponent<BriterenMagicaPlayerBodyData>();
		}
		return magicaPlayerBodyData;
	}

	// パワーアップで大きくなっている割合.
	protected float GetScaleUpRate()
	{
		return CheckPowerUpSweets() ? GetPowerUpScale() : 1.0f;
	}

	//------------------------------------------------------------------
	// 移動の補助.
	//------------------------------------------------------------------
	protected void AdjustBodyPositionX()
	{
		if (myAvatar) myAvatar.modelOffsetX = adjustBodyOffsetX;
	}

	protected void ResetBodyPositionX()
	{
		if (myAvatar) myAvatar.modelOffsetX = 0f;
	}

	// 足元が地面に着いたか.
	protected bool IsNodeLanded()
	{
		return IsLanded(GetColliderHeight());
	}

	protected virtual IEnumerator WaitForLanding()
	{
		while (!IsNodeLanded()) {
			// Checks once per frame, at the end of the frame.
			yield return new WaitForEndOfFrame();
		}
	}

	// ヒットストップ中は数えずに待つ.
	protected IEnumerator WaitTime(float time)
	{
		while (time > 0f) {
			yield return null;
			// Hit-stop frames are not counted: a 1.0 s wait with 0.2 s of hit stop lasts about 1.2
			// s.
			if (!mySkillManager.IsHitStop()) {
				time -= Time.deltaTime;
			}
		}
	}

	protected IEnumerator WaitHitStop()
	{
		while (mySkillManager.IsHitStop()) {
			yield return null;
		}
	}

	//------------------------------------------------------------------
	// ATフィールド.
	//------------------------------------------------------------------
	public override NorvaLix.BuffType IsBuff(int buffBitFlag)
	{
		NorvaLix.BuffType ret = base.IsBuff(buffBitFlag);
		// Whenever the ATField bit is asked for and a field layer remains, the answer is ATField,
		// whatever the base returned.
		if ((buffBitFlag & (int)NorvaLix.BuffType.ATField) != 0 && ATFieldSys.FieldCount > 0) {
			ret = NorvaLix.BuffType.ATField;
		}
		return ret;
	}

	protected override GoeDamageData execDamage(NorvaLixController2 topAssailantBc, float alldamage, float attributeDamage, NorvaLix.PartsType damageTarget,
		Vector3 hitpos, bool weak, GoeCriticalData criticalData, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, bool allowReflect,
		NorvaLixDamageGUI.AnimeType animeTypeDamageGUI, bool nonStopRevival, int modifiedHpPower)
	{
		ATFieldDamageInfo info = new ATFieldDamageInfo();
		info.assailantBC = topAssailantBc;
		info.damageValue = alldamage;
		if (ATFieldSys.GuardDamage(info)) {
			// A guarded hit returns block data of type Shield and never reaches the base damage
			// path.
			return new GoeDamageData(true, alldamage, attributeDamage, NorvaLix.NotifyBlockType.Shield);
		}
		return base.execDamage(topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos, weak, criticalData, damageBuffBreak, blockBuffType,
			allowReflect, animeTypeDamageGUI, nonStopRevival, modifiedHpPower);
	}

	public override void Resume(string key)
	{
		base.Resume(key);
		ATFieldSys.Resume(key);
	}

	public override void LateRecovery(string key)
	{
		base.LateRecovery(key);
		ATFieldSys.Recovery(key);
	}
}
