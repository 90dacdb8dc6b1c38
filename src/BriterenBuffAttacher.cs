/*
 * Attaches one configured buff, once, to the NorvaLixController2 on the same GameObject. Start
 * calls Init, which looks up the controller; if there is none, finished is set and Update does
 * nothing from then on. Each frame, Update waits until the battle state is Battle (the SkillTest
 * scene skips this check) and the controller's nowMode equals StartAattachMode. It then sets
 * finished and adds the buff, unless a buff of that type is already present.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/Buff/BriterenBuffAttacher")]
[ExecuteInEditMode]
public class BriterenBuffAttacher : BriterenAssetBundleCollection
{
	public NorvaLix.BuffType attachBuff;
	public NorvaLix.CharaMode StartAattachMode = NorvaLix.CharaMode.Standby;
	public string buffIdleSkillName = string.Empty;
	public string buffInvalidSkillName = string.Empty;
	public string buffBreakSkillName = string.Empty;
	public string buffDamageSkillName = string.Empty;
	public string buffAttackSkillName = string.Empty;
	public string buffTurnEndSkillName = string.Empty;
	private NorvaLixController2 targetBC;
	public int buffCount;
	public float buffPower;
	public int buffLevel;
	private bool finished;

	protected NorvaLixController2 TargetBC
	{
		get{return targetBC;}
	}

	/// <summary>
	/// All six names are added, empty ones included, so the base collection can load the skills
	/// this buff refers to.
	/// </summary>
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		abnames.Add(buffIdleSkillName);
		abnames.Add(buffInvalidSkillName);
		abnames.Add(buffBreakSkillName);
		abnames.Add(buffDamageSkillName);
		abnames.Add(buffAttackSkillName);
		abnames.Add(buffTurnEndSkillName);
	}

    void Start()
    {
		Init();
    }

	protected virtual void Init()
	{
		// バトルコントローラ取得
		targetBC = GetComponent<NorvaLixController2>();
		// No controller means there is nothing to buff, so Update stops for good.
		if (targetBC == null)
		{
			finished = true;
		}
	}

    void Update()
    {
		if (finished)
			return;

		// バトルモードでない時はバフを付与しない
		if (NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Battle)
		{
			// SkillTestシーンの場合はバフを付与する
			string levelName = Application.loadedLevelName;
			if (levelName.CompareTo("SkillTest") != 0)
				return;
		}

		if (targetBC.nowMode != StartAattachMode)
			return;

		// 処理終了したのでfinishedフラグを立てておく
		finished = true;

		// 既存のバフに同じものがないかチェックする
		var findBuff = targetBC.GetBuff(attachBuff);
		// finished is already set at this point, so finding an existing buff of this type also
		// ends the attempt for good.
		if (findBuff != null)
			return;

		// バフを付与する
		targetBC.SetSkillBuff(attachBuff, buffCount, buffPower, buffLevel,
			buffIdleSkillName, buffInvalidSkillName, buffBreakSkillName, buffDamageSkillName, buffAttackSkillName, buffTurnEndSkillName);
	}
}
