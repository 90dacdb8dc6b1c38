/*
 * An enemy controller whose normal skill summons one of two star spirits. GoNormalSkill switches
 * to the Attack state, which starts a coroutine by name. The coroutine picks a spirit with a 50/50
 * roll, shows that spirit's skinned mesh and plays a summon-start skill. It then spawns the spirit
 * from the object pool, waits while the spirit is in a skill interval, plays a summon-end skill
 * and returns to None. All waits count down only while the skill manager is not in hit-stop.
 * SetStatus caches the two spirit meshes from the avatar's equipment and hides them, and any
 * change to a non-running battle mode forces the state back to None.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BriterenLucyHeartfiliaEnemyBattleController : BriterenFairyTailEnemyBattleController
{
    #region Enum
    //===============================================================================
    /// <summary>
    /// SkinnedMeshRendererIndex列挙型
    /// </summary>
    //===============================================================================
    enum SkinnedMeshRendererIndex
    {
        /// <summary>
        /// Values are positions in the avatar's equipSkinRenderers list read in SetStatus.
        /// </summary>
        Main = 0,                               // メイン
        Sagittarius = 1,                        // いて座
        Taurus = 2,                             // おうし座
    };

    //===============================================================================
    /// <summary>
    /// StarSpiritIndex列挙型
    /// </summary>
    //===============================================================================
    enum StarSpiritIndex
    {
        /// <summary>
        /// Subtracting one from a spirit value gives its position in m_SummonStarSpiritAssetNames,
        /// so Sagittarius maps to 0 and Taurus to 1.
        /// </summary>
        None = 0,                               // None
        Sagittarius = 1,                        // いて座
        Taurus = 2,                             // おうし座
    };

	//===============================================================================
	/// <summary>
	/// State列挙型
	/// </summary>
	//===============================================================================
	enum State
	{
		/// <summary>
		/// While the state is not None, IsSkillInterval reports true.
		/// </summary>
		None = 0,								// None
		Attack,									// 攻
	};
	#endregion

    #region 変数
    //===============================================================================
    // 基本設定
    //===============================================================================
    [SerializeField]
    [Header("BriterenLucyHeartfiliaEnemyBattleController")]
    private string m_SummonStartSkillName = string.Empty;       // 召喚スキル開始
    [SerializeField]
    private string m_SummonEndSkillName = string.Empty;         // 召喚スキル終了
    /// <summary>
    /// Ordered by StarSpiritIndex minus one; empty entries are skipped when asset bundle names are
    /// gathered.
    /// </summary>
    [SerializeField]
    private List<string> m_SummonStarSpiritAssetNames = new List<string>();     // 召喚する星霊アセット名
    /// <summary>
    /// Scaled by the skill manager's model scale, with z mirrored when the controller is not facing
    /// right.
    /// </summary>
    [SerializeField]
    private Vector3 m_SummonStarSpiritOffsetPosition = Vector3.zero;            // 召喚する星霊オフセット位置

    //===============================================================================
    // その他
    //===============================================================================
	private SkinnedMeshRenderer m_SkinnedMeshRendererKeySagittarius = null; // いて座
    private SkinnedMeshRenderer m_SkinnedMeshRendererKeyTaurus = null;      // おうし座
	/// <summary>
	/// Set only through ChangeState; it returns to None when the attack coroutine ends or the
	/// battle mode leaves the running state.
	/// </summary>
	private State m_State = State.None;				                        // 状態
    #endregion

    #region MonoBehaviour
    //===============================================================================
    /// <summary>
    /// AssetBundle名取得処理
    /// </summary>
    /// <param name="abnames">AssetBundle名</param>
    //===============================================================================
    protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
    {
        // The base names come first, then only the non-empty summon skill and spirit asset names
        // are appended.
        base.getAssetBundleNames(abnames);

        // 召喚スキル開始が設定されていたら
        if (string.IsNullOrEmpty(m_SummonStartSkillName) == false)
        {
            abnames.Add(m_SummonStartSkillName);
        }

        // 召喚スキル終了が設定されていたら
        if (string.IsNullOrEmpty(m_SummonEndSkillName) == false)
        {
            abnames.Add(m_SummonEndSkillName);
        }

        // 召喚する星霊アセット名が設定されていたら
        if ((m_SummonStarSpiritAssetNames != null) && (m_SummonStarSpiritAssetNames.Count > 0))
        {
            for (int i = 0; i < m_SummonStarSpiritAssetNames.Count; ++i)
            {
                if (string.IsNullOrEmpty(m_SummonStarSpiritAssetNames[i]) == false)
                {
                    abnames.Add(m_SummonStarSpiritAssetNames[i]);
                }
            }
        }
    }
    #endregion


	#region GoeEnemyBattleController2
	/// <summary>
	/// 戦闘モードが変更された際に呼ばれる関数です。(override)
	/// </summary>
	/// <param name="oldmode">変更前の戦闘モード</param>
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		// Going to None stops any running attack coroutine, because ChangeState always stops
		// before switching.
		base.battleChangeMode(oldmode);

		// 生存中以外だったら
		if (IsRunning() == false)
		{
			// None
			ChangeState(State.None);
		}
	}

    //===============================================================================
	/// <summary>
	/// スキル硬直中かを判定する
	/// </summary>
	/// <returns>スキル硬直中ならtrue、それ以外ならfalse</returns>
	//===============================================================================
	public override bool IsSkillInterval()
	{
		// An active summon sequence counts as a skill interval, whatever the base class reports.
		if(m_State != State.None)
		{
			return true;
		}
		return base.IsSkillInterval();
	}

	//===============================================================================
	/// <summary>
	/// ステータスを設定
	/// </summary>
	/// <param name="setLevel">設定するレベル</param>
	/// <param name="setHp">設定するHP</param>
	/// <param name="setAtk">設定する攻撃力</param>
	/// <param name="setDef">設定する防御力</param>
    /// <param name="partsHp1">部位HP1</param>
    /// <param name="partsHp2">部位HP2</param>
    /// <param name="partsHp3">部位HP3</param>
    /// <param name="reflectValue">反射数値（100分率）</param>
	//===============================================================================
	public override void SetStatus(int setLevel, float setHp, float setAtk, float setDef, int partsHp1, int partsHp2, int partsHp3, int reflectValue)
	{
		// Base status is applied first. Then renderer 1 becomes the Sagittarius mesh and renderer
		// 2 the Taurus mesh, each only if the list is long enough; otherwise that field keeps its
		// earlier value. Both meshes are hidden at the end.
		base.SetStatus(setLevel, setHp, setAtk, setDef, partsHp1, partsHp2, partsHp3, reflectValue);

		// アバターが存在したら
		if (myAvatar != null)
		{
			// アバターリクエスト取得
			BriterenAvatarRequest avatarRequest = myAvatar.GetNowEquip();

			// アバターリクエストが存在する、かつ、スキンレンダラーが存在したら
			if ((avatarRequest != null) && (avatarRequest.equipSkinRenderers != null) && (avatarRequest.equipSkinRenderers.Count > 0))
			{
                // 2番目の要素の位置がいて座のスキンドメッシュレンダラー
                if (1 < avatarRequest.equipSkinRenderers.Count)
                {
                    m_SkinnedMeshRendererKeySagittarius = avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.Sagittarius];
                }

                // 3番目の要素の位置がおうし座のスキンドメッシュレンダラー
                if (2 < avatarRequest.equipSkinRenderers.Count)
                {
                    m_SkinnedMeshRendererKeyTaurus = avatarRequest.equipSkinRenderers[(int)SkinnedMeshRendererIndex.Taurus];
                }
			}
		}

        // スキンドメッシュを初期化する
        InitializeSkinnedMeshRenderer();
	}

    //===============================================================================
	/// <summary>
	/// 通常斬撃
	/// </summary>
	/// <param name="index">index</param>
	/// <param name="isMain">メインアセットかどうか</param>
	//===============================================================================
	public override void GoNormalSkill(int index, bool isMain)
	{
        // index and isMain are ignored. Re-entering Attack while a summon is running stops it and
        // restarts it from the beginning.
        ChangeState(State.Attack);
	}
	#endregion



	#region 変更処理
	//===============================================================================
	/// <summary>
	/// コルーチンを停止する
	/// </summary>
	//===============================================================================
	void StopCoroutines()
	{
		// Stopping by string matches the string-based StartCoroutine in ChangeState; coroutines
		// started that way can only be stopped by name.
		StopCoroutine("AttackByLucyHeartfiliaEnemy");
	}

	//===============================================================================
	/// <summary>
	/// ステートを変更する
	/// </summary>
	/// <param name="state">ステート</param>
	//===============================================================================
	void ChangeState(State state)
	{
		// 停止する
		StopCoroutines();

		// 状態を保存する
		m_State = state;

		// コルーチン名
		string coroutineName = string.Empty;

		// Only Attack has a coroutine, so changing to None just stops the current one and records
		// the state.
		switch (state)
		{
			case State.Attack:	// 攻
				coroutineName = "AttackByLucyHeartfiliaEnemy";
				break;
		}

		// コルーチン名が存在したら
		if (string.IsNullOrEmpty(coroutineName) == false)
		{
			StartCoroutine(coroutineName);
		}
	}
	#endregion

    #region 通常攻撃のコルーチン
    //===============================================================================
    /// <summary>
    /// 通常攻撃のコルーチン
    /// </summary>
    //===============================================================================
    IEnumerator AttackByLucyHeartfiliaEnemy()
    {
    	// 一定の時間待つ
    	yield return StartCoroutine(WaitForSeconds(0.01f));

        // 星霊インデックスがNone以外だったら
        StarSpiritIndex starSpiritIndex = GetStarSpiritIndex();

        // GetStarSpiritIndex returns only Sagittarius or Taurus, so this branch always runs; its
        // 50/50 roll also switches on the matching skinned mesh.
        if (starSpiritIndex != StarSpiritIndex.None)
        {
            // メインスキニングアセットプールスキル実行
            GoeSkill2 skill = ExecMainAssetPoolSkill(GetSummonStartSkillName());
            // A null skill (no skill manager, failed spawn or no GoeSkill2 on it) skips the
            // interval wait.
            if (skill != null)
            {
                // スキルのインターバル時間待機
                yield return StartCoroutine(WaitForSeconds(skill.intervalTime));
            }

            // 星霊を召喚する呪文
            NorvaLixController2 starSpirit = SummonStarSpirit(starSpiritIndex, myTransform.position, m_SummonStarSpiritOffsetPosition, true);
            // The do-while yields at least one frame before polling, giving the new spirit a frame
            // before its IsSkillInterval is read.
            if(starSpirit != null)
            {
                do
                {
                    yield return null;
                }
                while(starSpirit.IsSkillInterval());
            }

            // メインスキニングアセットプールスキル実行
            skill = ExecMainAssetPoolSkill(GetSummonEndSkillName());
            // The end skill reuses the same variable and gets the same null handling as the start
            // skill.
            if(skill != null)
            {
                // スキルのインターバル時間待機
                yield return StartCoroutine(WaitForSeconds(skill.intervalTime));
            }
        }

        // Noneへ
        ChangeState(State.None);
    }

    //===============================================================================
    /// <summary>
    /// 星霊召喚処理
    /// </summary>
    /// <param name="starSpiritIndex">星霊インデックス</param>
    /// <param name="position">位置</param>
    /// <param name="offsetPosition">オフセット位置</param>
    /// <param name="enabledParentScale">親スケールが使えるかどうか</param>
    /// <returns>星霊コントローラ</returns>
    //===============================================================================
    private NorvaLixController2 SummonStarSpirit(StarSpiritIndex starSpiritIndex, Vector3 position, Vector3 offsetPosition, bool enabledParentScale = false)
    {
        // 自分のゲームオブジェクトが存在したら
        if (myGameObject != null) {
            // 星霊のアセット処理
            GameObject asset = BriterenPatchManager.Instance.GetAssetBundleObject(myGameObject, GetStarSpiritAssetName(starSpiritIndex)) as GameObject;
            // A missing asset, object, pooled copy or controller component all lead to the null
            // return at the end.
            if (asset != null) {
                // 回転
                Quaternion rotation = Quaternion.identity;
                // Facing left mirrors the offset's z and turns the spirit to look back, so it
                // appears on the facing side.
                if(CheckRightDirection() == false) {
                    offsetPosition.z = -offsetPosition.z;
                    rotation = Quaternion.LookRotation (Vector3.back);
                }

                // スキールマネージャーが存在したら
                float scale = 1f;
                float modelScale = 1f;
                // With parent scale disabled or no skill manager, both scales stay at 1, leaving
                // the offset and spirit unscaled.
                if (enabledParentScale && mySkillManager != null)
                {
                    scale = mySkillManager.GetSkillScale();
                    modelScale = mySkillManager.GetModelScale();
                }

                // オブジェクトを作成（プール処理）
                asset = BriterenObjectPoolManager.Instance.CreatePooled(myGameObject, asset, position + (offsetPosition * modelScale), rotation);

                // オブジェクトが存在
                if (asset != null)
                {
                    // BriterenExBulletBattleController取得処理
                    GoeExBulletBattleController component = asset.GetComponent<GoeExBulletBattleController>();

                    // BriterenExBulletBattleControllerが存在したら
                    if (component != null)
                    {
                        // スキルマネージャーが存在したら
                        BriterenSkillManager2 enemySkillManager = component.GetSkillManager();
                        // The top owner ID links the spirit's skills back to this enemy.
                        if (enemySkillManager != null)
                        {
                            // 親キャラの設定
                            enemySkillManager.SetTopOwnerID(GetID());
                        }

                        //===============================================================================
    					// スケール
    					//===============================================================================
                        // myTransformが存在したら
                        if (component.myTransform != null)
                        {
                            // モデルのスケールを反映
                            component.myTransform.localScale = new Vector3(modelScale, modelScale, modelScale);
                        }

                        // スキルマネージャーが存在したら
                        if (enemySkillManager != null)
                        {
                            // スキルのスケールを反映
                            enemySkillManager.SetSkillScale(scale);
                        }

                        //===============================================================================
                        // 設定
                        //===============================================================================
                        // 攻撃力
                        component.atkPower = GetAtkPower();
    					// 命中率
    					component.hitRituPower = GetAtkHitPower();
                        // 親となるBattleControllerの設定(攻撃力などを親から参照するため)
                        component.SetParentBattleController(this);
                        // 属性攻撃力設定
                        component.attributeType = GetAtkAttribute();
                        // 敵ID(敵タイプ)設定
                        component.SetEnemyTargetData(GetEnemyTargetID());

                        // あみ補正切
                        component.myAvatar.AdjustEdgeSizeNow(true);

                        // 親に配置
                        component.myTransform.parent = NorvaLixManager.Instance.battleObjectsNode;

                        // Returned to the attack coroutine, which polls its IsSkillInterval until
                        // the spirit is done.
                        return component;
                    }
                }
            }
        }

        // Reached whenever any lookup or spawn step failed.
        return null;
    }

    //===============================================================================
    /// <summary>
    /// 星霊アセット名を取得処理
    /// </summary>
    /// <param name="starSpiritIndex">星霊インデックス</param>
    /// <returns>星霊アセット名</returns>
    //===============================================================================
    private string GetStarSpiritAssetName(StarSpiritIndex starSpiritIndex)
    {
        // リスト位置に変換
        int index = (int)starSpiritIndex - 1;

        // 星霊アセット名リストが存在し、かつ、範囲内だったらそのままアセット名を返す
        if ((m_SummonStarSpiritAssetNames != null) && (index < m_SummonStarSpiritAssetNames.Count))
        {
            // Example: Taurus (2) gives position 1, so a list holding only one name returns the
            // empty string instead.
            return m_SummonStarSpiritAssetNames[index];
        }

        return string.Empty;
    }

    //===============================================================================
    /// <summary>
    /// 召喚スキル開始取得処理
    /// </summary>
    /// <returns>召喚スキル開始</returns>
    //===============================================================================
    private string GetSummonStartSkillName()
    {
        return m_SummonStartSkillName;
    }

    //===============================================================================
    /// <summary>
    /// 召喚スキル終了取得処理
    /// </summary>
    /// <returns>召喚スキル終了</returns>
    //===============================================================================
    private string GetSummonEndSkillName()
    {
        return m_SummonEndSkillName;
    }

    //===============================================================================
    /// <summary>
    /// 一定時間待つ（ヒットストップを考慮する）
    /// </summary>
    /// <param name="seconds">時間</param>
    //===============================================================================
    IEnumerator WaitForSeconds(float seconds)
    {
        // スキルマネージャーが存在したら
        if(mySkillManager != null)
        {
            // The countdown advances only on frames without hit-stop. For example, 0.5 s at 60 fps
            // needs about 30 unpaused frames. With no skill manager, it finishes at once without
            // yielding.
            while(seconds > 0f)
            {
                // ヒットストップしていなかったら経過
                if(mySkillManager.IsHitStop() == false)
                {
                    seconds -= Time.deltaTime;
                }

                yield return null;
            }
        }
    }

    //===============================================================================
    /// <summary>
    /// メインスキニングアセットプールスキル実行処理
    /// </summary>
    /// <param name="skillName">スキル名</param>
    /// <returns>アセットプールスキル</returns>
    //===============================================================================
    private GoeSkill2 ExecMainAssetPoolSkill(string skillName)
    {
        // スキル変数
        GoeSkill2 skill2 = null;

        // スキルマネージャーが存在したら
        if (mySkillManager != null)
        {
            // ExecMainAssetPoolSkill戻り値取得処理
            GameObject execMainAssetPoolSkill = mySkillManager.ExecMainAssetPoolSkill(
                GetTopOwnerID(),
                GetID(),
                skillName,
                GetAtkPower(),
                GetAtkAttribute(),
                GetAtkCriticalPower(),
                GetAtkHitRitu(),
                0
            );

            // ExecMainAssetPoolSkill戻り値が存在したら
            if (execMainAssetPoolSkill != null)
            {
                // スキル取得処理
                skill2 = execMainAssetPoolSkill.GetComponent<GoeSkill2>();
            }
        }

        // The last argument passed to the skill manager is fixed at 0, and the GoeSkill2 component
        // is returned only if the spawned object has one.
        return skill2;
    }
    #endregion

    //===============================================================================
    /// <summary>
    /// 星霊インデックス取得処理
    /// </summary>
    /// <returns>星霊インデックス</returns>
    //===============================================================================
    private StarSpiritIndex GetStarSpiritIndex()
    {
        // 50%の確立でいて座
        if(Random.Range(0, 100) < 50)
        {
            // スキンドメッシュを初期化する
            SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex.Sagittarius);

            // いて座
            return StarSpiritIndex.Sagittarius;
        }

        // スキンドメッシュを初期化する
        SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex.Taurus);

        // おうし座
        return StarSpiritIndex.Taurus;
    }

    //===============================================================================
    /// <summary>
    /// スキンドメッシュを初期化する
    /// </summary>
    //===============================================================================
    void InitializeSkinnedMeshRenderer()
    {
        // Hides both spirit meshes; null fields are skipped so a short renderer list is tolerated.
        if (m_SkinnedMeshRendererKeySagittarius != null)
        {
            m_SkinnedMeshRendererKeySagittarius.enabled = false;
        }
        if (m_SkinnedMeshRendererKeyTaurus != null)
        {
            m_SkinnedMeshRendererKeyTaurus.enabled = false;
        }
    }

    //===============================================================================
    /// <summary>
    /// スキンドメッシュレンダラーの切り替えを行う鍵を設定する
    /// </summary>
    /// <param name="skinnedMeshRendererIndex">インデックス</param>
    //===============================================================================
    void SetSkinnedMeshRendererKey(SkinnedMeshRendererIndex skinnedMeshRendererIndex)
    {
        // スキンドメッシュを初期化する
        InitializeSkinnedMeshRenderer();

        // Hiding both first means at most one spirit mesh is visible; passing Main leaves both
        // hidden.
        if (skinnedMeshRendererIndex == SkinnedMeshRendererIndex.Sagittarius)
        {
            if (m_SkinnedMeshRendererKeySagittarius != null)
            {
                m_SkinnedMeshRendererKeySagittarius.enabled = true;
            }
        }
        else if (skinnedMeshRendererIndex == SkinnedMeshRendererIndex.Taurus)
        {
            if (m_SkinnedMeshRendererKeyTaurus != null)
            {
                m_SkinnedMeshRendererKeyTaurus.enabled = true;
            }
        }
    }
}
