/*
 * A physics-driven stage gimmick built on the battle controller. Rank tables can override its hp,
 * atk and def, and setup tunes its rigidbody and spring joint. It deals impact damage when it
 * moves fast enough into something. Update samples the rigidbody's linear and angular speed unless
 * hit stop is active, and OnCollisionEnter uses those samples, gated by a per-object cooldown in
 * id2time, to call collisionDamage, which damages both the other unit and the gimmick itself.
 * ResetData chooses Standby or Sleep, SetStandbyMode and SetSleepMode switch between them with
 * transition skills, and Resume, Recovery and LateRecovery save and restore three parts' HP and
 * the x rotation under a caller key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode, AddComponentMenu("ZenviTia/Kerihime2/Battle/GoeGimmickBattleController2")]
/// <summary>
/// Goe gimmick battle controller2.
/// </summary>
public class GoeGimmickBattleController2 : NorvaLixController2
{
    /// <summary>
    /// ギミック用ランクステータス１(0or計算なし相当)
    /// </summary>
    public GoeGimmickRankData statusRank2;
    /// <summary>
    /// ギミック用ランクステータス２(主に１相当)
    /// </summary>
    public GoeGimmickRankData statusRank3;
    /// <summary>
    /// ギミック用ランクステータス３(主に主人公合わせ相当)
    /// </summary>
    public GoeGimmickRankData statusRank4;
    /// <summary>
    /// ギミック用ランクステータス４(主に主人公マスター相当)
    /// </summary>
    public GoeGimmickRankData statusRank5;
    /// <summary>
    /// ギミック用ランクステータス５(主に主人公研ぎ１相当)
    /// </summary>
    public GoeGimmickRankData statusRank6;
    /// <summary>
    /// ギミック用ランクステータス６(主に主人公研ぎ２相当)
    /// </summary>
    public GoeGimmickRankData statusRank7;
    /// <summary>
    /// ギミック用ランクステータス７(敵SS１相当)
    /// </summary>
    public GoeGimmickRankData statusRank8;
    /// <summary>
    /// ギミック用ランクステータス８(敵SS２相当)
    /// </summary>
    public GoeGimmickRankData statusRank9;
    /// <summary>
    /// ギミック用ランクステータス９(敵SS３相当)
    /// </summary>
    public GoeGimmickRankData statusRank10;

    /// <summary>
    /// riginbody->massを再設定するかのフラグ
    /// </summary>
    public bool replaceMass;
    /// <summary>
    /// riginbody->massを再設定する際の値
    /// </summary>
    public float mass;

    /// <summary>
    /// isKinematicを行うかのフラグ
    /// </summary>
    public bool isFix;

    /// <summary>
    /// ギミック用の接触時のダメージフラグ
    /// </summary>
    public bool isCollisionDamage;

    /// <summary>
    /// Impact thresholds: the rigidbody's velocity magnitude must reach 5 or its angularVelocity
    /// magnitude must reach 1 for a contact to deal damage, and 0.5 seconds is the cooldown per
    /// colliding object. CollisionDamageSpeed also serves as the default for collisionAtkPower.
    /// </summary>
    private const float CollisionDamageSpeed = 5.0f;
    private const float CollisionDamageAngSpeed = 1.0f;
    private const float CollisionIntervalTime = 0.5f;

    /// <summary>
    /// Characollision時に実行される攻撃
    /// </summary>
    public string collisionHitSkillName;

    /// <summary>
    /// Characollision時の基礎攻撃力
    /// これをgetterのskillPowerと掛け合わせて
    /// collisionDamage()内の引数attackPowerとなり
    /// skilldata内のmyDamage->atkPowerに設定される
    /// </summary>
    public float collisionAtkPower = CollisionDamageSpeed;

    /// <summary>
    /// Written only in Update and only when isCollisionDamage is set and a rigidbody exists, so
    /// otherwise they stay 0 and the speed check in OnCollisionEnter can never pass.
    /// </summary>
    private float bodySpeed = 0.0f;
    private float bodyAngSpeed = 0.0f;

    /// <summary>
    /// ギミックの行動順を決定するための順序
    /// このプロパティを元にしてattackOrderが実行される
    /// 小さい値であるほど早く行動する
    /// </summary>
    public int gimmickAtkOrder;

    /// <summary>
    /// プレイヤーによる攻撃を受けないフラグ
    /// trueの場合、プレイヤーによる攻撃ではダメージが発生しない
    /// plantのような、プレイヤー以外のキャラクターから攻撃されないオブジェクトに使用
    /// </summary>
    public bool disablePlayerHitAttack = false;

    /// <summary>
    /// HPが０になった際、
    /// 本体オブジェクトをステージに残して、
    /// 動きを無くした状態にするかのフラグ
    /// falseにすれば、HPが０になった際、本体のオブジェクトもアバターごと破壊される
    /// </summary>
    public bool stayOnStageAfterDestroy = false;

    /// <summary>
    /// Within this class this name is only added to the asset bundle list.
    /// </summary>
    public string recoveryDeadSkill;

    /// <summary>
    /// HPが０になった際、
    /// 本体アバターのcolliderを残すかどうかのフラグ
    /// falseの場合、colliderを破棄する
    /// </summary>
    public bool stayColliderAfterDestroy = false;

    /// <summary>
    /// このギミックの接触トリガー制御
    /// </summary>
    public TriggerColliderMode triggerColliderMode;
    /// <summary>
    /// 接触トリガー制御用トリガー
    /// </summary>
    public enum TriggerColliderMode
    {
        /// <summary>
        /// なし
        /// </summary>
        None,

        /// <summary>
        /// スタンバイモードへ遷移
        /// </summary>
        SetStandby,
    }

    /// <summary>
    /// スリープモードから開始する場合
    /// </summary>
    public bool startSleepMode;

    /// <summary>
    /// Transition skills played by SetStandbyMode and SetSleepMode; both are also requested in
    /// getAssetBundleNames.
    /// </summary>
    public string sleepToStandbySkillName;
    public string standbytoSleepSkillName;

    /// <summary>
    /// Keyed by the colliding GameObject's instance ID; the value is the Time.time until which that
    /// object gets no further impact damage. Entries are overwritten on each hit and never removed.
    /// </summary>
    private Dictionary<int, float> id2time = new Dictionary<int, float>();  // ギミックの接触してきたキャラごとのダメージ命中間隔時間

    /// <summary>
    /// Cached in Awake; null when the object has no SpringJoint, so every use checks it first.
    /// </summary>
    private SpringJoint mySpringJoint;

    #region MonoBehaviourメンバ

    /// <summary>
    /// Turns the speed limit on, then scales the spring and damper by the enemy controller's
    /// factors. Because of ExecuteInEditMode, Awake also runs in the editor, and the
    /// Application.isPlaying check stops the scaling from multiplying the joint's stored values
    /// there.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        isSpeedLimit = true;

        mySpringJoint = GetComponent<SpringJoint>();
        if (mySpringJoint && Application.isPlaying)
        {
            mySpringJoint.spring *= GoeEnemyBattleController2.springPowerUnity5;
            mySpringJoint.damper *= GoeEnemyBattleController2.springDamperUnity5;
        }

    }

    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // During hit stop the speed samples keep their last values instead of reading the paused
        // rigidbody.
        if (mySkillManager && mySkillManager.IsHitStop())
        {
            return;
        }

        // Sampling every frame means OnCollisionEnter sees the speed from the latest Update rather
        // than the velocity read inside the collision callback.
        if (myRigidbody && isCollisionDamage)
        {
            bodySpeed = myRigidbody.velocity.magnitude;
            bodyAngSpeed = myRigidbody.angularVelocity.magnitude;
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        // Only a gimmick with HP left and collision damage enabled hurts what it touches. Either
        // threshold is enough: for example, a linear speed of 3 with an angular speed of 1.2 still
        // deals damage through the angular test.
        if (isCollisionDamage && hpPower > 0.0f)
        {
            if (bodySpeed >= CollisionDamageSpeed || bodyAngSpeed >= CollisionDamageAngSpeed)
            {
                bool isDamage = true;
                int collid = collision.gameObject.GetInstanceID();
                // Cooldown example: a hit at Time.time 10.0 stores 10.5, so the same object
                // touching again at 10.3 is ignored and one touching at 10.6 is hit again.
                if (id2time.ContainsKey(collid))
                {
                    float intervaltime = id2time[collid];
                    if (Time.time < intervaltime)
                    {
                        isDamage = false;
                    }
                }
                // collisionDamage checks this manager before using it and skips the other side
                // when it is missing, but still damages the gimmick itself.
                BriterenSkillManager2 gsm = GoeSkillPoolManager.Instance.GetSkillManager(collid);
                if (isDamage)
                {
                    // ダメージ計算
                    ContactPoint ct0 = collision.contacts[0];
                    // Damage scales with the linear speed sample only, even when the angular
                    // threshold was the one that let it through; the first contact point becomes
                    // the hit position.
                    collisionDamage(gsm, ct0.point, bodySpeed);
                    // The cooldown is recorded only when damage was actually dealt.
                    id2time[collid] = Time.time + CollisionIntervalTime;
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Parts objects are destroyed after the base teardown has run.
        DestroyPartsObject();
    }

    #endregion

    /// <summary>
    /// A gimmick without normal skills always starts in Sleep; with skills it starts in Standby
    /// unless startSleepMode is set. The attack order is then taken from gimmickAtkOrder, where a
    /// smaller value acts earlier.
    /// </summary>
    public override void ResetData()
    {
        base.ResetData();

        if (normalSkillNames != null && normalSkillNames.Length > 0)
        {
            if (!startSleepMode)
            {
                nowMode = NorvaLix.CharaMode.Standby;
            }
            else
            {
                nowMode = NorvaLix.CharaMode.Sleep;
            }
        }
        else
        {
            nowMode = NorvaLix.CharaMode.Sleep;
        }

        SetAttackOrder(gimmickAtkOrder);
    }

    /// <summary>
    /// このギミックオブジェクトに接触トリガーが上書きされた際の通知
    /// </summary>
    public void NotifyTriggerEnter(Collider other)
    {
        // Only SetStandby mode reacts. Standby is requested without force, so a gimmick already in
        // Standby does not replay its transition skill.
        if (triggerColliderMode == GoeGimmickBattleController2.TriggerColliderMode.SetStandby)
        {
            SetStandbyMode(false);
        }
    }


    /// <summary>
    /// 使用するアセットバンドル名を取得する
    /// </summary>
    /// <param name='abnames'>
    /// アセットバンドル名をセットするArrayList
    /// </param>
    protected override void getAssetBundleNames(ArrayList abnames)
    {
        // Adds this gimmick's own skill names after the base names so their bundles load together.
        base.getAssetBundleNames(abnames);
        abnames.Add(collisionHitSkillName);
        abnames.Add(sleepToStandbySkillName);
        abnames.Add(standbytoSleepSkillName);
        abnames.Add(recoveryDeadSkill);
    }


    #region // 復帰

    /// <summary>
    /// Part HP is stored as an int, so 37.8 is saved as 37, and the local x rotation is stored as
    /// whole degrees. Recovery and LateRecovery read the same key suffixes, so the key strings must
    /// stay in step across the three methods.
    /// </summary>
    public override void Resume(string key)
    {
        base.Resume(key);

        NorvaLixResume instance = NorvaLixResume.Instance;

        instance.SetInt(key + "parts1_hp", (int)partsStatus1.hpPower);
        instance.SetInt(key + "parts2_hp", (int)partsStatus2.hpPower);
        instance.SetInt(key + "parts3_hp", (int)partsStatus3.hpPower);

        if (myTransform != null)
        {
            instance.SetInt(key + "lea_x", (int)myTransform.localEulerAngles.x);
        }
    }

    /// <summary>
    /// Only part HP is restored here; the rotation is applied later in LateRecovery.
    /// </summary>
    public override void Recovery(string key)
    {
        base.Recovery(key);

        NorvaLixResume instance = NorvaLixResume.Instance;

        partsStatus1.hpPower = instance.GetInt(key + "parts1_hp");
        partsStatus2.hpPower = instance.GetInt(key + "parts2_hp");
        partsStatus3.hpPower = instance.GetInt(key + "parts3_hp");
    }

    public override void LateRecovery(string key)
    {
        base.LateRecovery(key);

        if (myTransform != null)
        {
            Vector3 euler = myTransform.localEulerAngles;
            // Only x is replaced; y and z keep their current values and any fraction of a degree
            // is lost.
            euler.x = NorvaLixResume.Instance.GetInt(key + "lea_x");
            myTransform.localEulerAngles = euler;
        }
    }

    #endregion // 復帰


#region//ギミック固有メソッド

    /// <summary>
	/// ギミック初期化の一連の処理を1つにした
	/// </summary>
    public void InitGimmick(string avatarName,GoeStage2 stage)
    {
        // Applies the avatar name, the optional mass and kinematic settings, and battle
        // registration, then hands part renderers to the stage.
        if (myAvatar != null)
        {
            myAvatar.SetAvatarName(avatarName);
        }

	    // The prefab mass stays in place unless replaceMass is set and mass is positive; 0 or a
	    // negative value is ignored.
	    if (myRigidbody && replaceMass && mass > 0.0f)
	    {
		    myRigidbody.mass = mass;
	    }

	    // isFix makes the body kinematic, so physics forces no longer move it.
	    if (myRigidbody && isFix)
	    {
		    myRigidbody.isKinematic = true;
	    }

        if (NorvaLixManager.Instance)
        {
            // Registration as a Gimmick unit is skipped when no manager instance exists.
            NorvaLixManager.Instance.AddBattleObject(myGameObject, NorvaLix.UnitType.Gimmick);
        }

        // リソース内に持つ背景レイヤーを使用中のステージ設定で差し替え
        InitPartsRendererToStageBG(stage, partsStatus1);
        InitPartsRendererToStageBG(stage, partsStatus2);
        InitPartsRendererToStageBG(stage, partsStatus3);
    }

    /// <summary>
    /// パーツレンダラーを使用中のステージ設定に応じた背景レイヤーにセット
    /// </summary>
    private void InitPartsRendererToStageBG(GoeStage2 stage, GoePartsStatusData2 pstatus)
    {
        // A null status or null parts array is skipped. Each part whose avatar returns a renderer
        // list has that list added to the stage's background renderers, and null parts or avatars
        // are passed over.
        if (pstatus != null && pstatus.partsObjects != null)
        {
            for ( int i=0, icnt=pstatus.partsObjects.Length; i<icnt; ++i )
            {
                var partsObj = pstatus.partsObjects[i];

                if (partsObj != null)
                {
                    BriterenAvatar avatar = partsObj.GetAvatar();

                    if (avatar)
                    {
                        var rs = avatar.GetRendererList();

                        if (rs != null)
                        {
                            stage.AddBgRenderer(rs);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The rank tables cascade from the current stats: tables 2 up to rank are applied in order,
    /// and each table with hp above 0.1 overwrites all three values, so the highest filled table at
    /// or below the rank wins. For example, at rank 5 with statusRank4 hp 200 and statusRank5 hp 0,
    /// the stats come from statusRank4. A rank above 10 acts as 10, and a rank below 2 keeps the
    /// current values.
    /// </summary>
    public virtual void SetRankStatus(int rank)
    {
        float hp = this.hpPower;
        float atk = this.atkPower;
        float def = this.defPower;

        if (rank >= 2)
        {
            setRankData(ref hp, ref atk, ref def, statusRank2);
        }
        if (rank >= 3)
        {
            setRankData(ref hp, ref atk, ref def, statusRank3);
        }
        if (rank >= 4)
        {
            setRankData(ref hp, ref atk, ref def, statusRank4);
        }
        if (rank >= 5)
        {
            setRankData(ref hp, ref atk, ref def, statusRank5);
        }
        if (rank >= 6)
        {
            setRankData(ref hp, ref atk, ref def, statusRank6);
        }
        if (rank >= 7)
        {
            setRankData(ref hp, ref atk, ref def, statusRank7);
        }
        if (rank >= 8)
        {
            setRankData(ref hp, ref atk, ref def, statusRank8);
        }
        if (rank >= 9)
        {
            setRankData(ref hp, ref atk, ref def, statusRank9);
        }
        if (rank >= 10)
        {
            setRankData(ref hp, ref atk, ref def, statusRank10);
        }

        // Max and current HP are set to the same value, so the gimmick starts each rank at full
        // HP; this happens even when no table applied.
        this.hpMaxPower = hp;
        this.hpPower = hp;
        this.atkPower = atk;
        this.defPower = def;
    }

    /// <summary>
    /// An hp of 0.1 or less marks a table as unused. atk and def are copied only together with hp,
    /// so a table cannot change attack alone.
    /// </summary>
    private void setRankData(ref float hp, ref float atk, ref float def, GoeGimmickRankData rankData)
    {
        if (rankData.hpPower > 0.1f)
        {
            hp = rankData.hpPower;
            atk = rankData.atkPower;
            def = rankData.defPower;
        }
    }

    /// <summary>
    /// 自身に接触してきたキャラクターの活動速度に応じたダメージを発生させる
    /// </summary>
    /// <param name='tsm'>
    /// Tsm.
    /// </param>
    /// <param name='hitpos'>
    /// Hitpos.
    /// </param>
    /// <param name='speed'>
    /// Speed.
    /// </param>
    private void collisionDamage(BriterenSkillManager2 tsm, Vector3 hitpos, float speed)
    {
        // With skillPower fixed at 1, a speed of 8 and the default collisionAtkPower of 5 give 8 ×
        // 1 × 5 × 0.1 = 4 attack power.
        float skillPower = 1.0f;
        float attackPower = speed * skillPower * collisionAtkPower * 0.1f;

        int inflictorID = GetID();

        if (tsm && tsm.GetBattleController())
        {
            // The same power, with this gimmick as the assailant, goes to the other unit and then
            // to the gimmick itself.
            tsm.GetBattleController().AddDamage(this, attackPower,
                GetAtkAttribute(), NorvaLix.PartsType.Body, hitpos);
        }

        AddDamage(this, attackPower,
            GetAtkAttribute(), NorvaLix.PartsType.Body, hitpos);

        if (mySkillManager && !string.IsNullOrEmpty(collisionHitSkillName))
        {
            // The hit effect is started under the top owner's ID and this gimmick's ID, then
            // placed at the hit point with its x set to 0.
            GameObject pstmObj = mySkillManager.ExecParallelAssetPoolSkill(GetTopOwnerID(), inflictorID, collisionHitSkillName);
            if (pstmObj)
            {
                hitpos.x = 0.0f;
                pstmObj.transform.position = hitpos;
            }
        }
    }

    #endregion

    /// <summary>
    /// Any buff that GoeBuff2 classes as bad is refused even when the base allows it; other buffs
    /// follow the base result.
    /// </summary>
    public override bool CheckAddBuff(NorvaLix.BuffType buffType)
    {
        bool addBuffFlg = base.CheckAddBuff(buffType);

        if (addBuffFlg && GoeBuff2.IsBadBuff(buffType))
        {
            addBuffFlg = false;
        }

        return addBuffFlg;
    }


    /// <summary>
    /// On a killing hit the spring is zeroed and detached, and gravity is switched on so the body
    /// drops. Gravity is changed only when a spring joint exists.
    /// </summary>
    protected override void notifyDamage(float alldamage, float turedamage, bool dead, bool weak)
    {
        base.notifyDamage(alldamage, turedamage, dead, weak);

        if ( mySpringJoint && dead )
        {
            mySpringJoint.spring = 0.0f;
            mySpringJoint.damper = 0.0f;
            mySpringJoint.connectedBody = null;

            if ( myRigidbody )
            {
				myRigidbody.useGravity = true;
            }
        }
    }

    /// <summary>
    /// Entering Dead or DeadOut releases the spring joint the same way, but leaves gravity
    /// untouched.
    /// </summary>
    protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
    {
        if ( nowMode == NorvaLix.CharaMode.Dead || nowMode == NorvaLix.CharaMode.DeadOut )
        {
            if ( mySpringJoint )
            {
                mySpringJoint.spring = 0.0f;
                mySpringJoint.damper = 0.0f;
                mySpringJoint.connectedBody = null;
            }
            
        }
    }

    /// <summary>
    /// 死亡モードに設定する
    /// </summary>
    public override void SetDeadMode()
    {
        // Each part dies using its own callDeadModeIfParentDead flag before the gimmick enters
        // Dead mode. The avatar's collider then goes to layer 25, or to layer 0 when
        // stayColliderAfterDestroy is set.
        partsStatus1.Dead(partsStatus1.callDeadModeIfParentDead);
        partsStatus2.Dead(partsStatus2.callDeadModeIfParentDead);
        partsStatus3.Dead(partsStatus3.callDeadModeIfParentDead);

        SetNowMode(NorvaLix.CharaMode.Dead);

        if (myAvatar)
        {
            if (!stayColliderAfterDestroy)
            {
                myAvatar.SetColliderLayer(25);
            }
            else
            {
                myAvatar.SetColliderLayer(0);
            }
        }
    }

    /// <summary>
    /// Dead gimmicks ignore the request. force replays the transition skill even when the gimmick
    /// is already in Standby.
    /// </summary>
    public virtual void SetStandbyMode(bool force)
    {
        if (IsDead())
        {
            return;
        }

        if (nowMode != NorvaLix.CharaMode.Standby || force)
        {
            SetNowMode(NorvaLix.CharaMode.Standby);

            GoDirectSkill(sleepToStandbySkillName, false, false);
        }
    }

    /// <summary>
    /// Mirrors SetStandbyMode for Sleep: dead gimmicks are skipped, and force replays the skill.
    /// </summary>
    public virtual void SetSleepMode(bool force)
    {
        if (IsDead())
        {
            return;
        }

        if (nowMode != NorvaLix.CharaMode.Sleep || force)
        {
            SetNowMode(NorvaLix.CharaMode.Sleep);
            GoDirectSkill(standbytoSleepSkillName, false, false);
        }
    }

    /// <summary>
    /// Finishes immediately; overrides can yield to hold the gimmick's turn.
    /// </summary>
    public virtual IEnumerator WaitForUpdatingByGimmickTurn()
    {
        yield break;
    }

    /// <summary>
    /// Dead mode is set before the dead skill is started.
    /// </summary>
    public virtual void SetGimmickDead()
    {
        SetDeadMode();
        GoDeadSkill();
    }

    #region//ダメージ

    protected override GoeDamageData execDamage(NorvaLixController2 topAssailantBc, float alldamage, float attributeDamage, NorvaLix.PartsType damageTarget,
        Vector3 hitpos, bool weak, GoeCriticalData criticalData, bool damageBuffBreak, NorvaLix.BuffType blockBuffType, bool allowReflect, NorvaLixDamageGUI.AnimeType animeTypeDamageGUI, bool nonStopRevival, int modifiedHpPower)
    {
        // When reflection is allowed, ReflectDamage receives the incoming alldamage before the
        // base class applies it to this gimmick.
        if (allowReflect)
        {
            ReflectDamage(topAssailantBc, alldamage, false);
        }

        return base.execDamage(topAssailantBc, alldamage, attributeDamage, damageTarget, hitpos, weak, criticalData, damageBuffBreak, blockBuffType, allowReflect, animeTypeDamageGUI, nonStopRevival, modifiedHpPower);
    }

    #endregion
}


/// <summary>
/// One rank's stat triple; an hpPower of 0.1 or less makes setRankData ignore the whole entry.
/// </summary>
[System.Serializable]
public class GoeGimmickRankData
{
	public float hpPower;
	public float atkPower;
	public float defPower;
}
