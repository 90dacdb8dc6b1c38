/*
 * Enemy controller that, after each normal skill sequence, hands its position to a
 * GoeBackPositionOverLine helper and runs that helper's coroutine. It forwards the helper's iTween
 * callbacks to it. When its attack is blocked, it launches a configured skill.
 */
using System.Collections;
using UnityEngine;

public class GoeAvoidableEnemyBattleController : GoeEnemyBattleController2
{
	[SerializeField]
	[Header("GoeAvoidableEnemyParameters")]
    private int m_DefBlockPower = 0;

	public string blockedSkillName;
	public bool blockedSkillIsMain;

	[SerializeField]
	private GoeBackPositionOverLine m_BackPositionOverLine = new GoeBackPositionOverLine();


	protected override void getAssetBundleNames(ArrayList assetBundleNames)
	{
		base.getAssetBundleNames(assetBundleNames);
		m_BackPositionOverLine.GetAssetBundleNames(assetBundleNames);
		// blockedSkillName is added even when empty, unlike the helper's step skill names, which
		// are added only when set.
		assetBundleNames.Add(blockedSkillName);
	}

	protected override void Start()
    {
        base.Start();
		m_BackPositionOverLine.Initialize(this);
	}

	public override void GoNormalSkillSequence(int sequenceNo)
	{
		base.GoNormalSkillSequence(sequenceNo);
		// The position is read after the base call; the helper uses its y as the landing height.
		m_BackPositionOverLine.SetStartPosition(myTransform.position);
		StartCoroutine(m_BackPositionOverLine.GetCoroutine());
	}

	/// <summary>
	/// iTween calls this by name (the helper's "onupdate" argument) with tween progress from 0 to
	/// 1.
	/// </summary>
	private void OnUpdateForBackPositionOverLine(float value)
	{
		m_BackPositionOverLine.NotifyUpdateForITween(value);
	}

	private void OnCompleteForBackPositionOverLine()
	{
		m_BackPositionOverLine.NotifyCompleteForITween();
	}
    
	public override int GetDefBlockPower()
	{
		//0-10000
		return Mathf.Clamp(m_DefBlockPower, 0, 10000);
	}

    /// <summary>
    /// 攻撃者が防御ブロックされた時に通知
    /// </summary>
    /// <param name="notifyBlockType">防御ブロックタイプ</param>
    /// <param name="missPosition">ミス時の位置</param>
    public override void NotifyBlock(NorvaLix.NotifyBlockType notifyBlockType, Vector3 missPosition)
    {
        base.NotifyBlock(notifyBlockType, missPosition);
		// The base handling runs first, then the blocked skill is launched directly.
		GoDirectSkill(blockedSkillName, blockedSkillIsMain);
		return;
    }
}
