/*
 * An enemy controller with a large special skill that comes in a normal and a miss variant. It
 * also exposes its background settings through read-only properties. Each skill name is added to
 * the asset list only when it is non-empty. GoLargeScaleMagicSkill runs the chosen variant as a
 * parallel pool skill and returns the pause extension it reports.
 */
using UnityEngine;
using System.Collections;

/**
 * レディリーの敵
 * 
 * @version Ver.1.0.0
 */
public class GoeLadyleeEnemyBattleController : GoeEnemyBattleController2
{
	[SerializeField]
	GameObject m_BgPrefab;//背景prefab
	[SerializeField]
	int m_BgId = 6;//背景ID
	[SerializeField]
	float m_BgWaitForSeconds = 3.0f;//背景が表示されてから大型必殺技を再生するまでの時間
	
	/**
	 * 怒濤の脚撃（大型必殺技）スキル名
	 * 
	 * @version Ver.1.0.0
	 */
	[HideInInspector]
	public string m_LargeScaleMagicSkillName = string.Empty;

	/**
	 * 怒濤の脚撃（ミス版）（大型必殺技）スキル名
	 * 
	 * @version Ver.1.0.0
	 */
	[HideInInspector]
	public string m_MissLargeScaleMagicSkillName = string.Empty;

	/**
	 * 硬直時間
	 * 
	 * @version Ver.1.0.0
	 */
	[HideInInspector]
	public float extendTime = 0.0f;

	public GameObject BgPrefab
	{
		get{ return m_BgPrefab; }
	}
	
	public int BgId
	{
		get{ return m_BgId; }
	}
	
	public float BgWaitForSeconds
	{
		get{ return m_BgWaitForSeconds; }
	}

	protected override void getAssetBundleNames( ArrayList abnames )
	{
		base.getAssetBundleNames( abnames );

		if( !string.IsNullOrEmpty( m_LargeScaleMagicSkillName ) )
		{
			abnames.Add( m_LargeScaleMagicSkillName );
		}

		if( !string.IsNullOrEmpty( m_MissLargeScaleMagicSkillName ) )
		{
			abnames.Add( m_MissLargeScaleMagicSkillName );
		}
	}

	/**
	 * 怒濤の脚撃（大型必殺技）実行。
	 * 
	 * @version Ver.1.0.0
	 * @param bool miss
	 * @return 硬直演算時間
	 */
	public float GoLargeScaleMagicSkill( bool miss )
	{
		float mainEndTime = 0.0f;
		float ExtendPauseTime = 0.0f;
		
		// miss selects the miss variant.
		string skillName = miss ? m_MissLargeScaleMagicSkillName : m_LargeScaleMagicSkillName;
		if( mySkillManager != null )
		{
			//fireMainEndTimeを取得できなかったので、取れる（変数にいれている）のがボディスキルのみなので
			//これを呼んでいる
			mySkillManager.ExecParallelAssetPoolSkill( skillName, out mainEndTime, out ExtendPauseTime );
		}

		// The result is 0 when there is no skill manager, because the skill is then never run.
		return ExtendPauseTime;
	}
}
