using UnityEngine;
using System.Collections;

/// <summary>
/// 自動で動くNPC: a stage prop that acts on one target unit by itself (walks to it, plays its
/// skills, takes it away). Run() starts it and lasts until the subclass calls Finish().
/// </summary>
public abstract class BriterenAutoNPCController : BriterenAssetBundleCollection
{
	[Header("BriterenAutoNPCController")]
	[SerializeField] protected float m_MoveTimeSeconds = 1.0f;
	[SerializeField] protected iTween.EaseType m_MoveEaseType = iTween.EaseType.linear;

	protected NorvaLixController2 m_Target = null;
	protected Transform m_MyTransform = null;
	protected GameObject m_MyGameObject = null;

	private bool m_Running = false;

	// 対象のユニット.
	public NorvaLixController2 Target {
		get { return m_Target; }
		set { m_Target = value; }
	}

	protected override void Awake()
	{
		base.Awake();
		m_MyTransform = transform;
		m_MyGameObject = gameObject;
	}

	/// <summary>
	/// 開始し、終わるまで待つ.
	/// </summary>
	public IEnumerator Run()
	{
		m_Running = true;
		Initialize();
		while (m_Running) {
			yield return null;
		}
	}

	// 開始時の準備と最初の動き.
	protected abstract void Initialize();

	// 終了.
	protected void Finish()
	{
		m_Running = false;
	}

	protected void StartModeTo(Vector3 position)
	{
		iTween.MoveTo(m_MyGameObject, iTween.Hash("position", position, "time", m_MoveTimeSeconds, "easetype", m_MoveEaseType));
	}

	protected void StartRotateTo(Vector3 position)
	{
		Vector3 dir = position - m_MyTransform.position;
		if (dir.sqrMagnitude < 0.000001f) return;
		iTween.RotateTo(m_MyGameObject, iTween.Hash("rotation", Quaternion.LookRotation(dir).eulerAngles, "time", m_MoveTimeSeconds, "easetype", m_MoveEaseType));
	}

	protected bool IsRunningITweens()
	{
		return m_MyGameObject.GetComponent<iTween>() != null || (m_Target != null && m_Target.myGameObject.GetComponent<iTween>() != null);
	}

	protected void UseSkill(string skillName)
	{
		if (string.IsNullOrEmpty(skillName)) return;
		BriterenSkillManager2 sm = GetComponent<BriterenSkillManager2>();
		if (sm) sm.ExecMainAssetPoolSkill(skillName);
	}
}
