/*
 * Runs a second character's special attack as three coroutine steps, Pyotr, Attack and End, each
 * started and stopped by name through ChangeMagicaAttackMode. The Pyotr step fires a main skill
 * plus one sub skill picked at random from pyotrSkills at the attack level. The Attack step fires
 * the level's tap or normal skill, and End restores gravity and waits before returning to None.
 * Any mode other than None makes the tap-interval and second-attack checks report busy. The body
 * and weapon are shown or hidden by fixed renderer indices.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using P31RestKit;

/// <summary>
/// なぎさのバトルコントローラです。
/// </summary>
[ExecuteInEditMode]
public class GoeNagisaPlayerBattleController : GoeMagicaPlayerBattleController {

	public enum MagicaAttackMode
	{
		None = 0,
		Pyotr = 1,
		Attack = 2,
		End = 3,
	}

	
	private MagicaAttackMode magicaAttackMode;

	//なぎさ限定予定
	public string pyotrTapMainSkillName;
	public string pyotrAttackMainSkillName;
	[System.Serializable]
	public class PyotrSkill
	{
		/// <summary>
		/// Indexed by attack level minus one; each entry of pyotrSkills is one variant that can be
		/// drawn.
		/// </summary>
		public string[] skills;
	}
	public PyotrSkill[] pyotrSkills;

	[Header("使い魔スキル")]
	public float tapVelocityPower = 0.05f;

	[Header("攻撃")]
	public float attackEndWaitTime = 0.5f;

	/// <summary>
	/// アセットバンドル名の取得
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);
		abnames.Add(pyotrTapMainSkillName);
		abnames.Add(pyotrAttackMainSkillName);
		// Null entries, null arrays and empty names are skipped, so only real names are requested.
		if(pyotrSkills != null){
			for(int i = 0 ; i < pyotrSkills.Length ; i++){
				PyotrSkill keepPyotr = pyotrSkills[i];
				if(keepPyotr == null){
					continue;
				}
				if(keepPyotr.skills == null){
					continue;
				}
				for(int j = 0 ; j < keepPyotr.skills.Length ; j++){
					string keepSkillName = keepPyotr.skills[j];
					if(string.IsNullOrEmpty(keepSkillName)){
						continue;
					}
					abnames.Add(keepSkillName);
				}
			}
		}
	}

	/// <summary>
	/// ジェムの体か通常の体か（パーツごとに変更可）
	/// </summary>
	protected override void ChangeBodyToGem(bool isGem, bool bodyOnly)
	{
		BriterenAvatarRequest nowEquip = myAvatar.GetNowEquip();
		if(nowEquip != null){
			//basic,wing,		firebase,firewrote(二極)
			//魔砲：なぎさは魔砲の上にアーマーパーツを森変える仕様
			if(!bodyOnly)			nowEquip.equipSkinRenderers[1].enabled = isGem;
			// Renderer 1 is shown in the gem state unless bodyOnly is set, and renderers 0 and 2
			// to 5 show the reverse, so at least six renderers are needed.
			nowEquip.equipSkinRenderers[0].enabled = !isGem;
			nowEquip.equipSkinRenderers[2].enabled = !isGem;
			nowEquip.equipSkinRenderers[3].enabled = !isGem;
			nowEquip.equipSkinRenderers[4].enabled = !isGem;
			nowEquip.equipSkinRenderers[5].enabled = !isGem;
		}
	}
	/// <summary>
	/// 武器パーツのオンオフ
	/// </summary>
	protected override void SetWeapon(bool enable)
	{
		BriterenAvatarRequest nowEquip = myAvatar.GetNowEquip();
		if(nowEquip != null){
			// Index 2 is also switched by ChangeBodyToGem, so whichever method runs later decides
			// whether it is shown.
			nowEquip.equipSkinRenderers[2].enabled = enable;
		}
	}

	/// <summary>
	/// 通常スキル
	/// </summary>
	public override void GoNormalSkill(int index, bool isMain)
	{
		magicaAttackType = MagicaAttackType.NormalSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.NormalSkill, index);
	}

	/// <summary>
	/// タップスキル
	/// </summary>
	public override void GoTapSkill(int index)
	{
		magicaAttackType = MagicaAttackType.TapSkill;
		magicaAttackSkillIndex = index;
		StartMagicaAttack(MagicaAttackType.TapSkill, index);
	}
	
	/// <summary>
	/// 魔砲の数値リセット
	/// </summary>
	protected override void resetMagicaData()
	{
		base.resetMagicaData();
		stopAttackCoroutine();
		// Reset and discard pass 0 to setMagicaGravity, while the None step passes 1.
		setMagicaGravity(true, 0f);
		magicaAttackMode = MagicaAttackMode.None;
	}
	/// <summary>
	/// 魔砲攻撃中止
	/// </summary>
	protected override void CancelMagicaAttack()
	{
		base.CancelMagicaAttack();
	}

	/// <summary>
	/// 魔砲攻撃放棄
	/// </summary>
	protected override void DiscardMagicaAttack()
	{
		base.DiscardMagicaAttack();
		magicaAttackMode = MagicaAttackMode.None;
		stopAttackCoroutine();
		setMagicaGravity(true, 0f);
	}


	/// <summary>
	/// 魔砲攻撃開始
	/// </summary>
	protected override void StartMagicaAttack(MagicaAttackType atkType, int index)
	{
		base.StartMagicaAttack(atkType, index);
		stopAttackCoroutine();
		SetWeapon(true);
		ChangeMagicaAttackMode(MagicaAttackMode.Pyotr);
	}

	private void ChangeMagicaAttackMode(MagicaAttackMode newmode)
	{
		// A pending cancel turns any requested step into None.
		if(attackCancel){
			newmode = MagicaAttackMode.None;
		}
		magicaAttackMode = newmode;

		// Steps are started by name so that these name-based StopCoroutine calls can stop them.
		stopAttackCoroutine();
		string func = null;
		switch (newmode) {
		case MagicaAttackMode.None:
			setMagicaGravity(true, 1f);
			break;
		case MagicaAttackMode.Pyotr:
			func = "startMagicaAttackPyotr";
			break;
		case MagicaAttackMode.Attack:
			func = "startMagicaAttack";
			break;
		case MagicaAttackMode.End:
			func = "startMagicaAttackEnd";
			break;
		}
		if(func != null){
			StartCoroutine(func);
		}
	}

	private void stopAttackCoroutine()
	{
		StopCoroutine("startMagicaAttackPyotr");
		StopCoroutine("startMagicaAttack");
		StopCoroutine("startMagicaAttackEnd");
	}


	/// <summary>
	/// タップスキルインターバル中か
	/// </summary>
	protected override bool IsTapSkillInterval()
	{
		if(magicaAttackMode != MagicaAttackMode.None){
			return true;
		}
		return false;
	}

	/// <summary>
	/// スキル2アタック中か
	/// </summary>
	public override bool Is2ndAttackMode()
	{
		if(magicaAttackMode != MagicaAttackMode.None){
			return true;
		}
		return false;
	}

	private IEnumerator startMagicaAttackPyotr()
	{
		iTween.Stop(myGameObject);

		if(IsMagicaTapSkill()){
			// A tap attack turns gravity off and applies tapVelocityPower; a normal attack keeps
			// gravity on with 0.
			setMagicaGravity(false, tapVelocityPower);
		}else{
			setMagicaGravity(true, 0f);
		}

		FixedLeftRightTransform();

		// Skills are spawned only after any hit stop has ended.
		yield return StartCoroutine(waitHitStop());

		string mainSkillName = IsMagicaTapSkill() ? pyotrTapMainSkillName : pyotrAttackMainSkillName;
		GameObject mainObject = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), mainSkillName, 
					GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);

		// The int form of Random.Range never returns the upper bound, so any index is valid, but
		// pyotrSkills needs at least one entry.
		int type = Random.Range(0, pyotrSkills.Length);
		PyotrSkill pskill = pyotrSkills[type];
		int skilllv = magicaAttackSkillLv;
		// Level 1 reads skills[0].
		string subSkillName = pskill.skills[skilllv-1];

		GoDirectSkill(subSkillName, false, false);

		// With no main object there is no wait, and the chain goes straight to Attack.
		if(mainObject != null){
			GoeSkill2 keepSkill = mainObject.GetComponent<GoeSkill2>();
			yield return StartCoroutine(waitTime(keepSkill.intervalTime));
		}

		ChangeMagicaAttackMode(MagicaAttackMode.Attack);
	}

	private IEnumerator startMagicaAttack()
	{
		// Velocity is zeroed so drift from the Pyotr step does not carry into the attack.
		myRigidbody.velocity = Vector3.zero;

		int skilllv = magicaAttackSkillLv;
		// Unlike the hover check in the other controller, the attack type picks the list here.
		string skillname = IsMagicaTapSkill() ? tapSkillNames[skilllv - 1] : normalSkillNames[skilllv - 1];
		GameObject keepObject = mySkillManager.ExecMainAssetPoolSkill(GetTopOwnerID(), GetID(), skillname, 
					GetAtkPower(), GetAtkAttribute(), GetAtkCriticalPower(), GetAtkHitRitu(), 0);
		GoeSkill2 keepSkill = keepObject.GetComponent<GoeSkill2>();

		yield return StartCoroutine(waitTime(keepSkill.intervalTime));
		ChangeMagicaAttackMode(MagicaAttackMode.End);
	}

	private IEnumerator startMagicaAttackEnd()
	{
		setMagicaGravity(true, 0f);
		// The attack ends once attackEndWaitTime has passed, with gravity already restored.
		yield return StartCoroutine(waitTime(attackEndWaitTime));

		ChangeMagicaAttackMode(MagicaAttackMode.None);
	}
}
