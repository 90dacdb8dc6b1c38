/*
 * Once a host's skill has ended, this helper moves the host along z to a computed target with an
 * arcing iTween value tween, playing optional step skills at take-off and landing. The host calls
 * Initialize once, then SetStartPosition and StartCoroutine(GetCoroutine()) for each run. The
 * coroutine ticks a state machine once per frame. WaitForSkill waits for the skill manager to go
 * idle. CheckOverLine picks a target and starts the tween. WaitForITween idles while iTween drives
 * NotifyUpdateForITween and NotifyCompleteForITween through the host. Finish restores the host,
 * sets state None, and ends the coroutine.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// スキル終了後に陣側にいなくなる処理。
/// </summary>
[System.Serializable]
public class GoeBackPositionOverLine
{
	/// <summary>
	/// None ends the coroutine on the next tick, and Finish always sets it.
	/// </summary>
	public enum StateType
	{
		None,
		WaitForSkill,
		CheckOverLine,
		WaitForITween,
	}

	/// <summary>
	/// When false, the coroutine ends at once, and nothing else in the run happens.
	/// </summary>
	[SerializeField]
	private bool m_Enabled = false;
	/// <summary>
	/// 陣側にいなくなるが有効かどうか
	/// </summary>
	public bool ManualSkillEndFlag { get; set; }

	private StateType m_StateType = StateType.None;

	private NorvaLixController2 m_BattleController = null;
	private BriterenSkillManager2 m_SkillManager = null;

	private IEnumerator m_CurrentCoroutine = null;
	private NorvaLix.DirMode m_OriginalDirMode = NorvaLix.DirMode.Front;

	/// <summary>
	/// Used both in the line test and in the target calculation, so the target always lands on or
	/// past the line.
	/// </summary>
	private readonly float m_OffsetDistanceFromPrincessLine = 18.0f;
	[SerializeField]
	private float m_MaxDistance = 10.0f;
	[SerializeField]
	private float m_Speed = 20.0f;

    [SerializeField]
    private bool m_CheckRightSide = false;

	/// <summary>
	/// Set from each computed move and read by both StartStepSkill and EndStepSkill.
	/// </summary>
	private bool m_UseStepSkillFlag = false;
    [SerializeField]
    private string m_StartFrontStepSkillName = string.Empty;
    [SerializeField]
    private string m_EndFrontStepSkillName = string.Empty;
	[SerializeField]
	private string m_StartBackStepSkillName = string.Empty;
	[SerializeField]
	private string m_EndBackStepSkillName = string.Empty;

	private Vector3 m_StartPosition = Vector3.zero;

	private string m_ITweenNameBackPosition = string.Empty;
	private Hashtable m_ArgsForITween = new Hashtable();

	[SerializeField]
	private iTween.EaseType m_EaseTypeForITween = iTween.EaseType.easeOutQuart;

	private Vector3 m_FromPosition = Vector3.zero;
	private Vector3 m_ToPosition = Vector3.zero;

	/// <summary>
	/// False between tween start and landing, so EndStepSkill fires at most once per move.
	/// </summary>
	private bool m_Landed = true;

	[SerializeField]
	private bool m_OnGround = true;
	[SerializeField]
	private float m_MaxHeight = 1.0f;
	/// <summary>
	/// Zero or less skips the search for a free spot among other enemies.
	/// </summary>
	[SerializeField]
	private float m_RadiusOverlapping = 5.0f;

	[SerializeField]
	private float m_UseStepSkillMinDistance = 0.1f;
	[SerializeField]
	private float m_OffsetDistanceFromRightSide = 30.0f;


	public void Initialize(NorvaLixController2 battleController)
	{
		// The hash code is appended to tell this helper's tween apart, so StopByName in Finish
		// stops only it.
		m_ITweenNameBackPosition = "iTweenNameBackPosition" + this.GetHashCode();

		m_BattleController = battleController;
		m_SkillManager = m_BattleController.GetSkillManager();
		// Captured once here, and Finish restores it after every move.
		m_OriginalDirMode = m_BattleController.GetDirMode();

		// Starts true, so WaitForSkill depends only on the skill manager unless someone clears it.
		this.ManualSkillEndFlag = true;
	}

	public void GetAssetBundleNames(ArrayList abnames)
	{
		if (string.IsNullOrEmpty(m_StartFrontStepSkillName) == false)
		{
			abnames.Add(m_StartFrontStepSkillName);
		}
        if (string.IsNullOrEmpty(m_EndFrontStepSkillName) == false)
        {
            abnames.Add(m_EndFrontStepSkillName);
        }
        if (string.IsNullOrEmpty(m_StartBackStepSkillName) == false)
		{
			abnames.Add(m_StartBackStepSkillName);
		}
		if (string.IsNullOrEmpty(m_EndBackStepSkillName) == false)
		{
			abnames.Add(m_EndBackStepSkillName);
		}
	}

	/// <summary>
	/// スタート位置
	/// </summary>
	public void SetStartPosition(Vector3 position)
	{
		m_StartPosition = position;
	}

	public IEnumerator GetCoroutine()
	{
		// Each call creates a fresh enumerator; the state is reset inside it when it first runs.
		m_CurrentCoroutine = this.Start();
		return m_CurrentCoroutine;
	}

	private IEnumerator Start()
	{
		if (m_Enabled == false)
		{
			yield break;
		}

		//初期化
		m_StateType = StateType.WaitForSkill;

		while (true)
		{
			// Update returning false ends the coroutine; otherwise it waits one frame and ticks
			// again.
			if (Update() == true)
			{
				yield return new WaitForEndOfFrame();
			}
			else
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	private bool Update()
	{
		// If battle has ended, Finish sets state None, so the switch below matches nothing and
		// returns false, ending the run.
		if (m_BattleController.IsBattle() == false)
		{
			this.Finish();
		}

		switch (m_StateType)
		{
		case StateType.WaitForSkill:
			{
				// Returns true in both cases so waiting continues until the skill manager reports
				// no running skill.
				if (ManualSkillEndFlag &&
					m_SkillManager.CheckSkillRun() == false)
				{
					m_StateType = StateType.CheckOverLine;
				}
			}
			return true;

		case StateType.CheckOverLine:
			{
                // Branches are tried in order (princess line, then right side, then ground); the
                // first match starts a move and returns.
                if (this.CheckOverPrincessLine() == true)
                {
                    m_FromPosition = m_BattleController.myTransform.position;

                    //姫の前にいかない計算
                    float diff = NorvaLixManager.Instance.princessUnit.basePosition.z - m_BattleController.myTransform.position.z + m_OffsetDistanceFromPrincessLine;
                    diff = Random.Range(diff, diff + m_MaxDistance);
                    // x is fixed at 0 and y goes back to the start height, so the move can also
                    // have x and y parts.
                    m_ToPosition = new Vector3(0, m_StartPosition.y, m_BattleController.myTransform.position.z + diff);

                    if (m_RadiusOverlapping > 0f)
                    {
                        while (true)
                        {
                            // Each overlap pushes the target to the blocking enemy's max z plus
                            // the radius, and the check is repeated. For example, an enemy max z
                            // of 25 with radius 5 gives 30.
                            Collider hitEnemy = NorvaLixManager.Instance.IsHitEnemys(this.m_BattleController.GetInstanceID(), m_ToPosition, m_RadiusOverlapping);
                            if (hitEnemy != null)
                            {
                                m_ToPosition.z = hitEnemy.bounds.max.z + m_RadiusOverlapping;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    float distance = Vector3.Distance(m_FromPosition, m_ToPosition);
                    // Very short moves, 0.1 by default, skip both step skills.
                    m_UseStepSkillFlag = distance > m_UseStepSkillMinDistance ? true : false;
                    // Constant speed sets the duration: for example, a distance of 10 at speed 20
                    // gives 0.5 seconds.
                    float time = distance / m_Speed;

                    // Free direction mode is set before the step skill runs; Finish restores the
                    // original mode.
                    m_BattleController.SetDirMode(NorvaLix.DirMode.Free);
                    this.StartStepSkill();
                    // Collider hits are off during the move, and Finish turns them back on.
                    m_BattleController.SetColliderHit(false);

                    m_ArgsForITween.Clear();
                    m_ArgsForITween.Add("name", m_ITweenNameBackPosition);
                    m_ArgsForITween.Add("easetype", m_EaseTypeForITween);
                    m_ArgsForITween.Add("from", 0f);
                    m_ArgsForITween.Add("to", 1f);
                    m_ArgsForITween.Add("time", time);
                    m_ArgsForITween.Add("onupdate", "OnUpdateForBackPositionOverLine");
                    m_ArgsForITween.Add("oncomplete", "OnCompleteForBackPositionOverLine");

                    // iTween sends "onupdate" and "oncomplete" by method name to the host's game
                    // object, so the host must define both callbacks.
                    iTween.ValueTo(m_BattleController.myGameObject, m_ArgsForITween);

                    // From here on, NotifyCompleteForITween or battle end calls Finish.
                    m_Landed = false;
                    m_StateType = StateType.WaitForITween;
                    return true;
                }
                else if (m_CheckRightSide == true && NorvaLixManager.Instance.nowStageScr != null && 
                         NorvaLixManager.Instance.nowStageScr.cameraScreenObject != null && 
                         NorvaLixManager.Instance.nowStageScr.cameraScreenObject.GetComponent<Collider>() != null)
                {
                    Bounds bounds = NorvaLixManager.Instance.nowStageScr.cameraScreenObject.GetComponent<Collider>().bounds;
                    // This triggers when the host is within m_OffsetDistanceFromRightSide of the
                    // camera collider's max z. With max 100, offset 30 and z 80, 80 > 70 matches.
                    if (m_BattleController.myTransform.position.z > bounds.max.z - m_OffsetDistanceFromRightSide)
                    {
                        m_FromPosition = m_BattleController.myTransform.position;

                        // Here diff is always negative, so it is flipped. In the example, 70 - 80
                        // gives 10, the random distance is 10 to 20, and the target z is 60 to 70.
                        float diff = (bounds.max.z - m_OffsetDistanceFromRightSide) - m_BattleController.myTransform.position.z;
                        if (diff < 0)
                        {
                            diff = diff * -1;
                        }
                        diff = Random.Range(diff, diff + m_MaxDistance);
                        m_ToPosition = new Vector3(0, m_StartPosition.y, m_BattleController.myTransform.position.z - diff);

                        if (m_RadiusOverlapping > 0f)
                        {
                            while (true)
                            {
                                Collider hitEnemy = NorvaLixManager.Instance.IsHitEnemys(this.m_BattleController.GetInstanceID(), m_ToPosition, m_RadiusOverlapping);
                                if (hitEnemy != null)
                                {
                                    // The target is pulled past the blocking enemy's min edge
                                    // minus the radius, then checked again.
                                    m_ToPosition.z = hitEnemy.bounds.min.z - m_RadiusOverlapping;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        float distance = Vector3.Distance(m_FromPosition, m_ToPosition);
                        m_UseStepSkillFlag = distance > m_UseStepSkillMinDistance ? true : false;
                        float time = distance / m_Speed;

                        m_BattleController.SetDirMode(NorvaLix.DirMode.Free);
                        this.StartStepSkill();
                        m_BattleController.SetColliderHit(false);

                        m_ArgsForITween.Clear();
                        m_ArgsForITween.Add("name", m_ITweenNameBackPosition);
                        m_ArgsForITween.Add("easetype", m_EaseTypeForITween);
                        m_ArgsForITween.Add("from", 0f);
                        m_ArgsForITween.Add("to", 1f);
                        m_ArgsForITween.Add("time", time);
                        m_ArgsForITween.Add("onupdate", "OnUpdateForBackPositionOverLine");
                        m_ArgsForITween.Add("oncomplete", "OnCompleteForBackPositionOverLine");

                        iTween.ValueTo(m_BattleController.myGameObject, m_ArgsForITween);

                        m_Landed = false;
                        m_StateType = StateType.WaitForITween;
                        return true;
                    }
                }
                
				// Reached only when no line move started. A host above its start height drops
				// straight down at the same z.
				if (m_OnGround)					
				{
                    if (m_StartPosition.y < m_BattleController.myTransform.position.y)
					{
						m_FromPosition = m_BattleController.myTransform.position;

						m_ToPosition = new Vector3(0, m_StartPosition.y, m_BattleController.myTransform.position.z);
						if (m_RadiusOverlapping > 0f)
						{
							// Facing right pushes the target toward smaller z past each overlap;
							// otherwise it goes toward larger z.
							bool direction = m_BattleController.CheckRightDirection();
							while (true)
							{
								Collider hitEnemy = NorvaLixManager.Instance.IsHitEnemys(this.m_BattleController.GetInstanceID(), m_ToPosition, m_RadiusOverlapping);
								if (hitEnemy != null)
								{
									if (direction)
									{
										m_ToPosition.z = hitEnemy.bounds.min.z - m_RadiusOverlapping;
									}
									else
									{
										m_ToPosition.z = hitEnemy.bounds.max.z + m_RadiusOverlapping;
									}
								}
								else
								{
									break;
								}
							}
						}

						float distance = Vector3.Distance(m_FromPosition, m_ToPosition);
						m_UseStepSkillFlag = distance > m_UseStepSkillMinDistance ? true : false;
						float time = distance / m_Speed;

						m_BattleController.SetDirMode(NorvaLix.DirMode.Free);
						// Unlike the two line branches, this branch leaves collider hits
						// unchanged.
						this.StartStepSkill();

						m_ArgsForITween.Clear();
						m_ArgsForITween.Add("name", m_ITweenNameBackPosition);
						m_ArgsForITween.Add("easetype", m_EaseTypeForITween);
						m_ArgsForITween.Add("from", 0f);
						m_ArgsForITween.Add("to", 1f);
						m_ArgsForITween.Add("time", time);
						m_ArgsForITween.Add("onupdate", "OnUpdateForBackPositionOverLine");
						m_ArgsForITween.Add("oncomplete", "OnCompleteForBackPositionOverLine");

						iTween.ValueTo(m_BattleController.myGameObject, m_ArgsForITween);
					
						m_Landed = false;
						m_StateType = StateType.WaitForITween;
						return true;
					}
				}
				
				// No move is needed, so Finish sets None, break leads to return false, and the
				// coroutine ends.
				this.Finish();
			}
			break;

		case StateType.WaitForITween:
			{
				// Keeps the coroutine alive while the tween runs. After Finish sets None, the next
				// tick returns false.
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// お姫様を超えたか。
	/// </summary>
	private bool CheckOverPrincessLine()
	{
		if (NorvaLixManager.Instance.princessUnit != null)
		{
			// The host counts as over the line when its z is at or below princess z + 18. With
			// princess z 0, z 10 is over and z 20 is not.
			if ((NorvaLixManager.Instance.princessUnit.basePosition.z + m_OffsetDistanceFromPrincessLine) >= m_BattleController.myTransform.position.z)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ステップスキルスタート
	/// </summary>
	private void StartStepSkill()
	{
        if (this.m_UseStepSkillFlag == false)
        {
            return;
        }

		// Facing picks the front or back skill name; an empty name plays nothing.
		if (m_BattleController.CheckRightDirection())
		{
            if (string.IsNullOrEmpty(m_StartFrontStepSkillName) == false)
            {
                m_BattleController.GoDirectSkill(m_StartFrontStepSkillName);
            }
		}
		else
		{
			if (string.IsNullOrEmpty(m_StartBackStepSkillName) == false)
			{
				m_BattleController.GoDirectSkill(m_StartBackStepSkillName);
			}
		}
	}

	/// <summary>
	/// ステップスキルエンド
	/// </summary>
	private void EndStepSkill()
	{
        if (this.m_UseStepSkillFlag == false)
        {
            return;
        }
		//元に戻す
		if (m_BattleController.CheckRightDirection())
		{
            if (string.IsNullOrEmpty(m_EndFrontStepSkillName) == false)
            {
                m_BattleController.GoDirectSkill(m_EndFrontStepSkillName);
            }
		}
		else
		{
			if (string.IsNullOrEmpty(m_EndBackStepSkillName) == false)
			{
				m_BattleController.GoDirectSkill(m_EndBackStepSkillName);
			}
		}
	}

	/// <summary>
	/// 更新通知
	/// </summary>
	public void NotifyUpdateForITween(float value)
	{
		// A straight-line lerp plus a triangular hop. The extra y is 0 at value 0, half of
		// m_MaxHeight at 0.25, all of m_MaxHeight at 0.5, half again at 0.75, and 0 at 1.
		Vector3 nextPosition = Vector3.Lerp(m_FromPosition, m_ToPosition, value);
		if (value < 0.5f)
		{
			nextPosition.y += (m_MaxHeight * (value / 0.5f));
		}
		else
		{
			nextPosition.y += (m_MaxHeight - ((m_MaxHeight * (value - 0.5f) / 0.5f)));
		}
		m_BattleController.myTransform.position = nextPosition;

        // Landing counts within 0.6 units of the target. With easing this can come before value 1,
        // so the end step skill starts slightly early.
        if (m_Landed == false && Vector3.Distance(m_ToPosition, m_BattleController.myTransform.position) <= 0.6f)
        {
            m_Landed = true;
            this.EndStepSkill();
        }
	}

	/// <summary>
	/// 完了通知
	/// </summary>
	public void NotifyCompleteForITween()
	{
		// Snaps to the exact target before Finish restores direction and collider.
		m_BattleController.myTransform.position = m_ToPosition;
		this.Finish();
	}

	private void Finish()
	{
		m_BattleController.SetDirMode(m_OriginalDirMode);
		m_BattleController.SetColliderHit(true);
		m_BattleController.StopSkillAnimation(false);
		// Stopping by name also ends a tween still running when Finish comes from battle end.
		iTween.StopByName(m_BattleController.myGameObject, m_ITweenNameBackPosition);

		m_Landed = true;

		m_StateType = StateType.None;
	}

    public void StartStepSkillForEditor()
    {
        StartStepSkill();
    }
    public void EndStepSkillForEditor()
    {
        EndStepSkill();
    }
}
