/*
 * Enemy controller that, after each normal skill sequence, runs a GoeBackPositionOverLine move
 * through that helper's coroutine and forwards iTween callbacks to it. It also blocks collider
 * enabling outside battle. Two public methods let the step skills be fired by hand.
 */
using System.Collections;
using UnityEngine;

public class GoeBackPositionEnemyBattleController : GoeEnemyBattleController2
{
	[SerializeField]
	[Header("GoeBackPositionEnemyBattleController")]
    protected GoeBackPositionOverLine m_BackPositionOverLine = new GoeBackPositionOverLine();


	protected override void getAssetBundleNames(ArrayList assetBundleNames)
	{
		base.getAssetBundleNames(assetBundleNames);
		m_BackPositionOverLine.GetAssetBundleNames(assetBundleNames);
	}

	protected override void Start()
    {
        base.Start();
		m_BackPositionOverLine.Initialize(this);
	}
	public override void SetColliderHit(bool sw)
	{
		// Disabling always passes, but enabling passes only while IsBattle() is true, so the
		// helper's Finish re-enable is ignored once battle has ended.
		if (sw == false || (sw && IsBattle())) {
			base.SetColliderHit(sw);
		}
	}
	public override void GoNormalSkillSequence(int sequenceNo)
	{
		base.GoNormalSkillSequence(sequenceNo);
		m_BackPositionOverLine.SetStartPosition(myTransform.position);
		StartCoroutine(m_BackPositionOverLine.GetCoroutine());
	}

	private void OnUpdateForBackPositionOverLine(float value)
	{
		m_BackPositionOverLine.NotifyUpdateForITween(value);
	}

	private void OnCompleteForBackPositionOverLine()
	{
		m_BackPositionOverLine.NotifyCompleteForITween();
	}

    /// <summary>
    /// 陣側にいなくなるステップスキルの発動（インスペクタから実行）
    /// </summary>
    public void GoOverLineStartStepSkillForEditor()
    {
        // The helper skips this unless a computed move was longer than m_UseStepSkillMinDistance,
        // and that flag starts false.
        m_BackPositionOverLine.StartStepSkillForEditor();
    }

    /// <summary>
    /// 陣側にいなくなるステップスキルの発動（インスペクタから実行）
    /// </summary>
    public void GoOverLineEndStepSkillForEditor()
    {
        m_BackPositionOverLine.EndStepSkillForEditor();
    }
}
