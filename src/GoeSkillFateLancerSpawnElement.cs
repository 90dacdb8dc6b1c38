/*
 * After the base spawn runs, moves named nodes on the spawned object's avatar. The enemy target
 * node snaps to the parent's current enemy. The player target node goes either to the parent
 * itself or to a named trace node on the parent's avatar. In the trace case both transforms are
 * cached, and Update keeps the target node on the trace node every frame.
 */
using UnityEngine;

/// <summary>
/// フェイトランサー用スポーン処理
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/Spawn/GoeSkillFateLancerSpawnElement")]
public class GoeSkillFateLancerSpawnElement : BriterenSkillSpawnElement2
{
	#region Serialize Field (Skill FateLancer Spawn Element)
	// Header: - Skill FateLancer Spawn Element
	[SerializeField][Header("GoeSkillFateLancerSpawnElement")]
	private string			m_EnemyTargetNodeName	= string.Empty;
	[SerializeField]
	private string			m_PlayerTargetNodeName	= string.Empty;
	[SerializeField]
	private string			m_PlayerTraceNodeName	= string.Empty;
	#endregion Serialize Field (Skill FateLancer Spawn Element)

	#region Private
	private Transform		m_PlayerTargetNode		= null;
	private Transform		m_PlayerTraceNode		= null;
	#endregion Private

	#region Public Method
	/// <summary>
	/// スキルのメインルーチン
	/// </summary>
	public override void	RunElement()
	{
		base.RunElement();

		// Checked after base.RunElement, so the base spawn still happens before these early exits.
		if (recoveryFlag == true || onceFlag == true)
		{
			return ;
		}

		// Positioning works only when the spawned object carries a battle controller with an
		// avatar.
		if (spawnedObject == null)
		{
			return ;
		}

		NorvaLixController2	battleController	= spawnedObject.GetComponent<NorvaLixController2>();
		if (battleController == null)
		{
			return ;
		}
		BriterenAvatar				avatar				= battleController.GetAvatar();
		if (avatar == null)
		{
			return ;
		}

		Transform				enemyTargetNode		= avatar.GetNode(m_EnemyTargetNodeName);
		if (enemyTargetNode != null && parentBattleController != null)
		{
			// The enemy is looked up by the parent's enemy target ID through the pool manager.
			// This is a one-time placement that is not tracked afterwards.
			NorvaLixController2	enemyController	= GoeSkillPoolManager.Instance.GetBattleController(parentBattleController.GetEnemyTargetID());
			if (enemyController != null)
			{
				enemyTargetNode.position		= enemyController.myTransform.position;
			}
		}

		Transform				playerTargetNode	= avatar.GetNode(m_PlayerTargetNodeName);
		if (playerTargetNode != null && parentBattleController != null)
		{
			if (string.IsNullOrEmpty(m_PlayerTraceNodeName) == false)
			{
				BriterenAvatar			parentAvatar	= parentBattleController.GetAvatar();
				if (parentAvatar != null)
				{
					Transform			playerTraceNode	= parentAvatar.GetNode(m_PlayerTraceNodeName);
					if (playerTraceNode != null)
					{
						playerTargetNode.position		= playerTraceNode.position;

						// Caching only here means per-frame tracking happens only when a trace
						// node name is set and that node is found.
						m_PlayerTargetNode				= playerTargetNode;
						m_PlayerTraceNode				= playerTraceNode;
					}
				}
			}
			else
			{
				// With no trace node name, the node snaps once to the parent's position.
				playerTargetNode.position		= parentBattleController.myTransform.position;
			}
		}
	}
	#endregion Public Method

	#region Commonize Method
	protected override void	Update()
	{
		base.Update();

		// Both must be present; a destroyed Unity object compares equal to null, so tracking stops
		// once either is destroyed.
		if (m_PlayerTargetNode != null && m_PlayerTraceNode != null)
		{
			m_PlayerTargetNode.position		= m_PlayerTraceNode.position;
		}
	}
	#endregion Commonize Method
}
