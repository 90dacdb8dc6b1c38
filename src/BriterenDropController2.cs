/*
 * Drives a pooled drop object that despawns itself when its lifetime ends, first running an
 * optional dead skill and reporting a coin amount. Once it has an owner, it waits, then pulls
 * itself toward the owner and shrinks as it gets close. Awake records the starting scale and
 * kinematic flag, and OnObjectDespawn restores them so the instance can be reused. Start and
 * OnObjectSpawn set the lifetime again. setOwnerTransform turns on the pull that Update applies
 * each frame.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class BriterenDropController2 : BriterenAssetBundleCollection
{
    //----------------------------------------------------
    // SerializeField.
    public NorvaLix.DropItemType dropType;

    public string deadSkillName;
    /// <summary>
    /// Coin amount reported by destroyObject, which reports it only when it is positive; despawn
    /// resets it to zero.
    /// </summary>
    private int dispCoin;

    public Transform myTransform;
    public BriterenSkillManager2 mySkillManager;
    public Rigidbody myRigidbody;
    public Renderer myRenderer;

    //----------------------------------------------------
    // private.
    private DateTime m_StartTime = DateTime.MinValue;

    private Transform m_OwnerTransform = null;

    /// <summary>
    /// Delay before pulling starts, chosen by setOwnerTransform: 500 ms for coins and 1500 ms for
    /// anything else.
    /// </summary>
    private double m_CurrentWaitPullMilliseconds = 0.0;

    private readonly double m_WaitPullMilliseconds = 1500.0;

    private readonly double m_WaitPullMillisecondsForCoin = 500.0;

    /// <summary>
    /// Distance below which the drop shrinks; inside it, the scale is proportional to the remaining
    /// distance.
    /// </summary>
    private readonly float m_ScalingDistance = 3.0f;

    private Vector3 m_StartScale = new Vector3();

    private bool m_StartScaleFlag = false;

    private bool m_IsProgrammableUpdate = false;

    private Vector3 m_InitScale = new Vector3();
    private bool m_InitKinematic = false;
    public float destroyTime = 3.0f;

    /// <summary>
    /// Absolute Time.time at which Update despawns the object. Despawn sets it to 0, so any Update
    /// before OnObjectSpawn sets it again calls destroyObject.
    /// </summary>
    private float m_DestroyTime = 0.0f;

    //----------------------------------------------------
    // virtual function.
    protected override void Awake()
    {
        base.Awake();
        m_InitScale = myTransform.localScale;
        if (myRigidbody)
        {
            m_InitKinematic = myRigidbody.isKinematic;
        }
    }

    protected override void Start()
    {
        base.Start();
        m_DestroyTime = Time.time + destroyTime;
    }

    /// <summary>
    /// Pool spawn hook. It sets the lifetime again because Start runs only once for a reused
    /// component.
    /// </summary>
    private void OnObjectSpawn(int id)
    {
        m_DestroyTime = Time.time + destroyTime;
    }

    /// <summary>
    /// Returns every pull field to its starting value, so the next spawn begins with no owner and
    /// with the scale and kinematic setting recorded in Awake.
    /// </summary>
    private void OnObjectDespawn(int id)
    {
        m_OwnerTransform = null;
        m_StartTime = DateTime.MinValue;
        m_CurrentWaitPullMilliseconds = 0.0;
        m_StartScale = new Vector3();
        m_StartScaleFlag = false;
        m_IsProgrammableUpdate = false;
        dispCoin = 0;
        myTransform.localScale = m_InitScale;
		if(myRigidbody != null)
		{
        	myRigidbody.velocity = Vector3.zero;
        	myRigidbody.isKinematic = m_InitKinematic;
        	if (!myRigidbody.isKinematic)
        	{
            	myRigidbody.velocity = Vector3.zero;
				myRigidbody.angularVelocity = Vector3.zero;
			}
		}
        m_DestroyTime = 0.0f;
    }

    protected override void editorSetup()
    {
        base.editorSetup();
        myTransform = transform;
        myRigidbody = GetComponent<Rigidbody>();
        mySkillManager = GetComponent<BriterenSkillManager2>();
        myRenderer = GetComponentInChildren<Renderer>();
    }

    public void SetDispCoin(int coin)
    {
        dispCoin = coin;
    }

    /// <summary>
    /// Writes enabled only when the value actually changes.
    /// </summary>
    public void SetDisp(bool sw)
    {
        if (myRenderer && myRenderer.enabled != sw)
        {
            myRenderer.enabled = sw;
        }
    }

    //----------------------------------------------------
    private void destroyObject()
    {
        // The dead skill runs only when the name is not empty and a skill manager exists. The coin
        // report needs a positive amount and the manager instance. The despawn happens in every
        // case.
        if (!String.IsNullOrEmpty(deadSkillName) &&
            mySkillManager)
        {
            mySkillManager.ExecMainAssetPoolSkill(deadSkillName);
        }
        if (dispCoin > 0 &&
            NorvaLixManager.Instance)
        {
            NorvaLixManager.Instance.NotifyDropCoin(dispCoin, myTransform.position);
        }

        BriterenObjectPoolManager.Instance.Despawn(gameObject);
    }

    //----------------------------------------------------
    
    public void setOwnerTransform(NorvaLixController2 battleController, 
                                  NorvaLix.DropItemType dropItemType)
    {
        // Does nothing if the controller or its transform is missing, so pulling stays off.
        if (battleController != null &&
            battleController.myTransform != null)
        {
            m_OwnerTransform = battleController.myTransform;
            if (dropItemType == NorvaLix.DropItemType.Coin)
            {
                m_CurrentWaitPullMilliseconds = m_WaitPullMillisecondsForCoin;
            }
            else
            {
                m_CurrentWaitPullMilliseconds = m_WaitPullMilliseconds;
            }
            m_IsProgrammableUpdate = true;
        }

    }

    protected override void Update()
    {
        base.Update();
        // The lifetime check runs first, so a drop that is still being pulled is despawned as soon
        // as its time runs out.
        if(m_DestroyTime <= Time.time)
        {
            destroyObject();
            return;
        }
        if (m_IsProgrammableUpdate &&
            m_OwnerTransform != null &&
            myTransform != null &&
            myRigidbody!=null)
        {
			if (m_StartTime==DateTime.MinValue) {
				m_StartTime=DateTime.UtcNow;
			}
            // Returns until the delay has passed since the first pulling frame.
            if ((DateTime.UtcNow - m_StartTime).TotalMilliseconds < m_CurrentWaitPullMilliseconds)
            {
                return;
            }

            // Takes the scale once, at the start of the pull, as the base for shrinking.
            if (!m_StartScaleFlag)
            {

                m_StartScaleFlag = true;
                m_StartScale = myTransform.localScale;
            }

            // A kinematic body is not moved by physics, so the manual position updates below take
            // effect unopposed.
            if (!myRigidbody.isKinematic)
            {
                myRigidbody.isKinematic = true;
            }

            Vector3 dist = m_OwnerTransform.position - myTransform.position;
            // Moves 8% of the remaining gap each frame, so the speed depends on frame rate. For
            // example, at 10 units away it moves 0.8 and leaves 9.2.
            Vector3 addVec = dist * 0.08f;
            myTransform.position = myTransform.position + addVec;

            if (m_ScalingDistance > 0.0f)
            {
                float vtomDistance = Vector3.Distance(m_OwnerTransform.position, myTransform.position);
                // Within 0.5 units the drop is hidden by a zero scale and pulling stops. Between
                // 0.5 and 3 units the scale is the start scale times distance/3; at 1.5 units, for
                // example, that is half the start scale.
                if (vtomDistance < 0.5f)
                {
                    myTransform.transform.localScale = Vector3.zero;
                    m_IsProgrammableUpdate = false;
                }
                else if (vtomDistance <= m_ScalingDistance)
                {
                    myTransform.transform.localScale = m_StartScale * vtomDistance / m_ScalingDistance;
                }
            }
        }
    }
}
