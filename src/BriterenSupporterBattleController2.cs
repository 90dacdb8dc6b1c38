/*
 * Drives a supporter unit in battle on top of NorvaLixController2. It adds a running skill to the
 * assets to load and runs target search only in Standby, with a jittered throttle. Inspector flags
 * can override the attack attribute and the normal-skill choice, and the ultimate power comes from
 * battle data rather than from base. A victory run goes from MoveAndWinSkill to the
 * ExecMoveAndWinSkill coroutine, which plays the running skill while tweening to a point, faces
 * Front on arrival and ends with the win skill. Whether the enter skill has run is kept in
 * IsDoneEnterSkill: ResetData clears it, and Resume and Recovery save and restore it through
 * NorvaLixResume under a key the caller gives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorvaLix;
using BriterenDefine;
using MoveData;

[AddComponentMenu("ZenviTia/Kerihime2/Battle/BriterenSupporterBattleController2")]
[ ExecuteInEditMode ]
public class BriterenSupporterBattleController2 : NorvaLixController2
{
    public int		popEnemyID;		// ポップする敵のID
    public string	runningSkillName;

    [SerializeField]
    private bool	m_StealDropItem = false;
    [SerializeField]
    private bool	disableAtkAttribute;
    [SerializeField]
    private bool	m_EnableRankUpSkill = false;	// 敵ランクにあわせNormalSkillを呼び出すか
    [HideInInspector]
    public bool		useSearch;
    [NonSerialized]
    private float	nextUpdateEnemySearchTime;
    private bool	m_IsDoneEnterSkill;

    public bool StealDropItem
    {
        get{ return m_StealDropItem; }
    }
	protected override void Awake()
	{
		base.Awake();

		// Set after base.Awake so this value wins over anything the base sets there.
		isSpeedLimit = true;
	}
    protected override void Start()
    {
        base.Start();
    }
    protected override void Update()
    {
        base.Update();
    }
    protected override void getAssetBundleNames( ArrayList abnames )
    {
        base.getAssetBundleNames( abnames );
        
        // Adds the running skill's name so its bundle is listed with the base ones before
        // GoRunningSkill needs it.
        abnames.Add( runningSkillName );
    }
    public override void ResetData()
    {
        base.ResetData();
    
        IsDoneEnterSkill = false;
        nowMode = CharaMode.Standby;
        disableOutCheck = true;
        // Velocity is only cleared on a non-kinematic body, since a kinematic one is moved by
        // script rather than by its velocity.
        if( myRigidbody != null && !myRigidbody.isKinematic )
        {
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
        }
    }
    public void SetPopEnemyID( int id )
    {
        popEnemyID = id;
    }
    public int GetPopEnemyID()
    {
        return popEnemyID;
    }
    protected override void updateEnemySearch()
    {
        if( !useSearch )
        {
            return;
        }

        if (Time.time < nextUpdateEnemySearchTime)
        {
            return;
        }

        // The next search comes 0.1 to 0.12 s later, so units started together drift apart in when
        // they search.
        nextUpdateEnemySearchTime = Time.time + UnityEngine.Random.Range(0.1f, 0.12f);

		// Modes in the first group drop the target, the second group keeps whatever target is set,
		// and only Standby runs a fresh search; modes not listed leave isTargetPos unchanged.
		switch( nowMode )
        {
            case CharaMode.None:
            case CharaMode.Set:
            case CharaMode.Pull:
            case CharaMode.ShotWait:
            case CharaMode.HitSkill:
                isTargetPos = false;
                break;

            case CharaMode.Shot:
            case CharaMode.TapSkill:
            case CharaMode.SecondSkill:
            case CharaMode.FrontBackStep:
                break;

            case CharaMode.Standby:
                if( searchTargetPoint( false, UnitType.Enemy, out targetPos, out targetR, out targetDist, out targetId ) )
                {
                    isTargetPos = true;
                }
                else
                {
                    isTargetPos = false;
                }
                break;
        }
    }
    protected override bool searchTargetPoint( bool far, UnitType ttype, out Vector3 outpos, out float outr, out float outdist, out int outtargetid )
    {
        return base.searchTargetPoint( far, ttype, out outpos, out outr, out outdist, out outtargetid );
    }
    public override AttributeType GetAtkAttribute()
    { 
        if( disableAtkAttribute )
        {
            return AttributeType.None;
        }

        return base.GetAtkAttribute(); 
    }
     
    protected override float GetUltimateAttackPower( AttributeType attr, NorvaLixController2 targetBc, AttributeType targetAttr )
    {
        // Attribute break counts only while the target holds an AttributeBreak buff.
        var attributeBreak = targetBc.GetBuff( BuffType.AttributeBreak ) != null;

        // Power is read from the battle data's ultimate table instead of base, with the first
        // argument passed as true.
        float   power = GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.GetAttributeAttackPower( true, attr, targetAttr, attributeBreak );  

        return power;
    }

    public virtual void GoRunningSkill()
    {
        goSkill( runningSkillName, true, false );
    }
    
    // 勝利スキルを呼び出します
    public override void GoWinSkill()
    {
        base.GoWinSkill();
    }

    public void MoveAndWinSkill(Vector3 destination, float winTime)
    {
        StartCoroutine(ExecMoveAndWinSkill(destination, winTime));
    }

    public IEnumerator ExecMoveAndWinSkill(Vector3 destination, float winTime)
    {
        // Facing is chosen on the z axis: a destination with larger z faces Right, otherwise Left.
        if (myTransform.position.z < destination.z)
        {
            SetDirMode(DirMode.Right, false);
        }
        else
        {
            SetDirMode(DirMode.Left, false);
        }

        GoRunningSkill();
        // The move eases out exponentially, so most of the distance is covered early and the unit
        // nears the goal well before winTime ends.
        iTween.MoveTo(this.gameObject, iTween.Hash("position", destination, "time", winTime, "easetype", iTween.EaseType.easeOutExpo));

        float endTime = Time.time + winTime;
        // Runs for winTime seconds whether or not arrival was detected; winTime 2 gives the win
        // skill about 2 s after the call.
        while (Time.time < endTime)
        {
            // Once the unit faces Front the check is skipped, so StopSkill is not repeated every
            // frame after arrival.
            if (GetDirMode() != DirMode.Front)
            {
                // Distance ignores x and compares only y and z; within 0.1 units the running skill
                // stops and the unit turns Front.
                Vector3 posA = myTransform.position;
                posA.x = 0.0f;

                Vector3 posB = destination;
                posB.x = 0.0f;

                float   dist = Vector3.Distance(posA, posB);

                if (dist < 0.1f)
                {
                    StopSkill();
                    SetDirMode(NorvaLix.DirMode.Front, false);
                }
            }

            yield return new WaitForEndOfFrame();
        }

        GoWinSkill();
    }

    // 復帰用情報の登録
    public override void Resume( string key )
    {
        if( NorvaLixResume.Instance != null && enterSkillName != null )
        {
            // Stored as 1 or 0 under key plus "doneEnterSkill"; nothing is written when
            // enterSkillName is null.
            NorvaLixResume.Instance.SetInt( key + "doneEnterSkill", IsDoneEnterSkill == true ? 1 : 0 );
        }
    }
    
    // 復帰
    public override void Recovery( string key )
    {
        if( NorvaLixResume.Instance != null && enterSkillName != null )
        {
            // Uses the same guard as Resume, so a value is only read when one could have been
            // saved; any stored value other than 1 gives false.
            IsDoneEnterSkill = NorvaLixResume.Instance.GetInt( key + "doneEnterSkill" ) == 1 ? true : false;
        }
    }

    public override void GoNormalSkill( int index, bool isMain )
    {
        if( m_EnableRankUpSkill )
        {
            // The caller's index is replaced by stage level minus 1, clamped to 0..4: level 1
            // gives 0, level 3 gives 2, level 9 gives 4, and level 0 or below gives 0.
            index = Mathf.Clamp( NorvaLixManager.Instance.nowStageLv - 1, 0, 4 );
        }

        base.GoNormalSkill( index, isMain );
    }

    public bool IsDoneEnterSkill
    { 
        get{ return m_IsDoneEnterSkill; }
        set{ m_IsDoneEnterSkill = value; }
    }
}
