/*
 * Keeps one swamp water level object per wave and a shared current level, which every frame is
 * pushed to the water object of each wave whose stage is not AllOff. Wave lifecycle calls store
 * the active wave index and ask that wave's water object for its level; when the level differs
 * from nowNumaLevel, an iTween writes the new value into nowNumaLevel through a named callback. On
 * gimmick turns after the first, a level change plays a move skill and a wait. Then each id in the
 * active water object's id2hit that resolves to a controller in battle gets the damage skill, one
 * at a time. Resume and Recovery save and restore the level as integer hundredths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("ZenviTia/Kerihime2/Stage/GoeNumaWaveStage")]
public class GoeNumaWaveStage : BriterenWaveStage
{
    //********************************************************************************
    // メンバー変数.
    //********************************************************************************
    private int nowActiveWaveIndex; //! 現在アクティブなウェーブのインデックス.

    /// <summary>
    /// Indexed by wave index: getActiveNumaWaterLevel reads slot nowActiveWaveIndex, and
    /// updateNumaLevel pairs slot i with waveStages[i], so waveStages needs at least as many
    /// entries as this array.
    /// </summary>
    public BriterenNumaWaterLevel[] numaWaterLevels; //! ウェーブ毎のそれぞれの水位.

    /// <summary>
    /// Written by the tween callback, by SetNumaWaterLevel without animation, and by Recovery and
    /// RecoveryFix; read every frame by Update.
    /// </summary>
    public float nowNumaLevel; //! 現在の水位.

    private BriterenSkillManager2 mySkillManager;// スキルマネージャ.

    /// <summary>
    /// Passed to iTween as the tween's "time", so it is a duration in seconds: a larger value gives
    /// a slower change.
    /// </summary>
    public float numaLevelAnimationSpeed = 1.0f; //! 水位補正アニメのスピード.
    public iTween.EaseType numaLevelAnimationEaseType = iTween.EaseType.easeOutQuad; //! 水位補正アニメのイージングタイプ.

    public string numaDamageSkillAssetName = string.Empty;//! 水位ダメージスキル.
    public string numaWaterLevelMoveSkillAssetName = string.Empty;//! 水位の変動スキル.

    public float numaAnimationWaitTime = 1.0f;//! 水位ダメージスキルのWAIT.
    public float numaDamageIntervalTime = 0.1f;//! 水位ダメージ間隔.
    public float numaCameraZoomWaitTime = 0.5f;//! カメラのズームまでのWAIT.
    public float numaDamageEndWaitTime = 0.5f;//! ダメージ終了時のWAIT.


    //********************************************************************************
    // MonoBehaviour.
    //********************************************************************************
    //--------------------------------------------------------------------------------
    /*! 
     * @brief   実行中と非実行の両方で呼ばれる.
     * クラスインスタンスが読み込まれると呼ばれる.
     * プレハブからインスタンスを生成された場合にも呼ばれる.
     * @return  なし
    */
    //--------------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // May be null when no skill manager sits on this GameObject; goWaterLevelMoveSkill checks
        // it before use.
        mySkillManager = GetComponent<BriterenSkillManager2>();
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   Update の前に呼ばれるコールバック.
     * @return  なし
    */
    //--------------------------------------------------------------------------------
    protected override void Start()
    {
        base.Start();
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   フレームあたり毎に一度呼ばれる.
     * @return  なし
    */
    //--------------------------------------------------------------------------------
    protected override void Update()
    {
        base.Update();

        // Pushes the level every frame, so each value the tween writes into nowNumaLevel reaches
        // the water objects on the next Update.
        updateNumaLevel(nowNumaLevel);
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   AssetBundleからアセット取得の際に参照するバンドル名一覧取得 (継承して使用) .
     * @param   abnames 読み込み開始関数に渡すバンドル名を登録する配列.
     * @return  なし.
    */
    //--------------------------------------------------------------------------------
    protected override void getAssetBundleNames(System.Collections.ArrayList abnames)
    {
        base.getAssetBundleNames(abnames);

        // Both skill names are registered so their bundles load with the stage before the gimmick
        // turn runs them.
        abnames.Add(numaDamageSkillAssetName);
        abnames.Add(numaWaterLevelMoveSkillAssetName);
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   ステージアクティブ化時の処理.
     * @param   waveIndex アクティブにしたいステージウェーブのインデックス.
     * @return  なし.
    */
    //--------------------------------------------------------------------------------
    public override void ActiveWave(int waveIndex, NorvaLix.BattleRankType rankType)
    {
        // Must be stored before ChangeStageNumaWaterLevel, which finds the wave's water object
        // through this index.
        nowActiveWaveIndex = waveIndex;

        base.ActiveWave(waveIndex, rankType);

		// With init true, the water object gives its starting level, and the move is animated only
		// if it differs from the current one.
		ChangeStageNumaWaterLevel(true);

    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   バトルマネージャ入場時の最初のみのステージ開始処理.
     */
    //--------------------------------------------------------------------------------
    public override IEnumerator StartInitStage(int waveIndex)
    {
        nowActiveWaveIndex = waveIndex;
		ChangeStageNumaWaterLevel(true);

        yield break;
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   ステージをネクストWAVのものにする処理.
     */
    //--------------------------------------------------------------------------------
    public override void StartNextWave(int waveIndex)
    {
        nowActiveWaveIndex = waveIndex;
		ChangeStageNumaWaterLevel(true);
    }


    //--------------------------------------------------------------------------------
    /*! 
     * @brief   ステージ演出：ステージ開始 (initializeがすべて終わった後）.
     */
    //--------------------------------------------------------------------------------
    public override IEnumerator StartBattle(int waveIndex)
    {
        nowActiveWaveIndex = waveIndex;

        BriterenNumaWaterLevel numa = getActiveNumaWaterLevel();
        // numa is null when the wave index is past the array or the slot is empty, and then no
        // Init is done.
        if( numa ){ numa.Init( waveIndex ); }

        yield break;
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   ステージ演出：ギミックターン時に通知.
     */
    //--------------------------------------------------------------------------------
    public override IEnumerator StartGimmickTurn(int battleTurn, int nowWaveIndex)
    {
        // Turn 0 and turn 1 do nothing: no level change, no move skill, no damage.
        if (battleTurn <= 1) { yield break; }

        BriterenNumaWaterLevel numa = getActiveNumaWaterLevel();
		// Returns true only when the new level differs from nowNumaLevel and a tween was started.
		bool change = ChangeStageNumaWaterLevel(false);

        if (change) {

            goWaterLevelMoveSkill();
            // Gives the move skill and level tween time to play before any damage starts.
            yield return new WaitForSeconds(numaAnimationWaitTime);
        }
        

        bool damage = false;
        // Damage runs only if a damage skill name is set, a water object is active and its id2hit
        // has at least one entry.
        if (!string.IsNullOrEmpty(numaDamageSkillAssetName) && numa && 0 < numa.id2hit.Count)
        {
            // Copies the keys into an array first, so the yields inside the loop below do not
            // happen while id2hit itself is being enumerated.
            int[] ids = new int[numa.id2hit.Count];
            int index = 0;
            foreach( var pair in numa.id2hit ){ 

                ids[index] = pair.Key;
                index++;
            }
            foreach (var id in ids)
            {
                // An id that does not resolve, or whose controller is not in battle, is skipped
                // with no wait.
                NorvaLixController2 bc = GoeSkillPoolManager.Instance.GetBattleController(id);
                if (bc && bc.IsBattle()){

                    BriterenSkillManager2 sm = bc.GetSkillManager();
                    // Runs the damage skill at that controller's own position and rotation,
                    // through its own skill manager.
                    sm.ExecParallelAssetPoolSkill(sm.myTransform.position,
                                                    sm.myTransform.rotation,
                                                    0,
                                                    0,
                                                    numaDamageSkillAssetName,
                                                    0.0f,
                                                    NorvaLix.AttributeType.None,
                                                    NorvaLix.PartsType.Body,
                                                    false,
                                                    1.0f,
                                                    0,
                                                    10000,
                                                    0,
                                                    false
                                                    );
                    // Marks that at least one hit was issued, so the closing waits below run.
                    damage = true;
                    // Spaces the hits; with the default 0.1 s, three targets take about 0.3 s.
                    yield return new WaitForSeconds(numaDamageIntervalTime);
                }
            }
        }

        if (damage) {
            // The two waits add up: with the default 0.5 s, the turn holds 1.0 s after the last
            // hit.
            yield return new WaitForSeconds(numaDamageEndWaitTime);
            yield return new WaitForSeconds(0.5f);
        }
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   リジューム時の情報登録.
     */
    //--------------------------------------------------------------------------------
    public override void Resume( Hashtable ht )
    {
        // Each water object stores its own state, keyed by its index i.
        for (int i = 0; i < numaWaterLevels.Length; i++)
        {
            var numa = numaWaterLevels[i];
            if (numa){

                numa.Resume( ht, i );
            }
        }

        // Stored as truncated hundredths: a level of 1.237 becomes 123, so anything past two
        // decimals is lost.
        ht["nowNumaLevel"] = (int)(nowNumaLevel * 100.0f);
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   リカバリ時の情報登録.
     */
    //--------------------------------------------------------------------------------
    public override void Recovery( Hashtable ht )
    {
        for (int i = 0; i < numaWaterLevels.Length; i++)
        {
            var numa = numaWaterLevels[i];
            if (numa)
            {
                numa.Recovery(ht, i);
            }
        }

        // The reverse of Resume: 123 comes back as 1.23. The unboxing cast needs the int that
        // Resume wrote under this key.
        nowNumaLevel = (int)ht["nowNumaLevel"] * 0.01f;
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   リカバリ終了後、パーティーを戦闘状態の変更完了した際に通知される.
     */
    //--------------------------------------------------------------------------------
    public override void RecoveryFix()
    {
        // Skipped when the active wave has no water object, so nowNumaLevel keeps the value read
        // from the Hashtable.
        BriterenNumaWaterLevel numa = getActiveNumaWaterLevel();
        if ( numa ){

            // Snaps to the active wave's current level, which its Recovery restored, without
            // animation and stops any running tween.
            nowNumaLevel = numa.GetNumaWaterLevel( true );
            SetNumaWaterLevel( nowNumaLevel, false );

        }
    }

    //--------------------------------------------------------------------------------
    /*! 
     * @brief   ステージの沼水位変更処理.
     */
    //--------------------------------------------------------------------------------
    public bool ChangeStageNumaWaterLevel( bool init )
    {
        BriterenNumaWaterLevel numa = getActiveNumaWaterLevel();
        if (numa)
        {
            // The water object updates its own level first; the level read just after is the one
            // that was chosen.
            numa.ChangeNumaWaterLevel( init );
            float lev = numa.GetNumaWaterLevel( init );

            // Approximately guards against float noise, so a level that did not change starts no
            // tween and returns false.
            if (!Mathf.Approximately( lev,  nowNumaLevel ) ){

                // Animates from the current nowNumaLevel to the new level.
                SetNumaWaterLevel( lev, true );

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With anime true, starts an iTween ValueTo from nowNumaLevel to level over
    /// numaLevelAnimationSpeed seconds, reporting each step to updateLevelAnimation. With anime
    /// false, it stops any tween and sets the level at once.
    /// </summary>
    public void SetNumaWaterLevel(float level, bool anime)
    {
        if (anime)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", nowNumaLevel, "to", level, "time", numaLevelAnimationSpeed, "onupdate", "updateLevelAnimation", "easetype", numaLevelAnimationEaseType));
        }
        else
        {
            // Stops every iTween on this GameObject, so a running level tween cannot overwrite the
            // level set next.
            iTween.Stop(gameObject);
            nowNumaLevel = level;
        }

    }

    /// <summary>
    /// Called by iTween by name through "onupdate", so its name and single float parameter must
    /// match the string given in SetNumaWaterLevel.
    /// </summary>
    private void updateLevelAnimation(float value)
    {
        nowNumaLevel = value;
    }

	/// <summary>
	/// Every wave's water object gets the same level, not only the active one's. Waves whose stage
	/// is AllOff, and empty slots, are skipped; the flag passed is true only for AllOn stages.
	/// </summary>
	private void updateNumaLevel(float level)
	{
		if (numaWaterLevels != null)
		{
			for (int i = 0; i < numaWaterLevels.Length; ++i)
			{
				if (waveStages[i].stageMode != GoeStage2.StageMode.AllOff && numaWaterLevels[i] != null){

					numaWaterLevels[i].UpdateNumaLevel(level, waveStages[i].stageMode == GoeStage2.StageMode.AllOn);
				}

			}
		}
	}

    /// <summary>
    /// Returns null when the index is at or past the array's end, or when that slot is empty.
    /// </summary>
    private BriterenNumaWaterLevel getActiveNumaWaterLevel()
    {
        if (nowActiveWaveIndex < numaWaterLevels.Length)
        {
            return numaWaterLevels[nowActiveWaveIndex];
        }

        return null;
    }

    private void goWaterLevelMoveSkill()
    {
        // Does nothing without a skill manager or a move skill name.
        if (mySkillManager && !string.IsNullOrEmpty(numaWaterLevelMoveSkillAssetName))
        {

            mySkillManager.ExecParallelAssetPoolSkill( numaWaterLevelMoveSkillAssetName );
        }
    }


    //********************************************************************************
    // 各種スキルから呼ばれるコールバック関数.
    //********************************************************************************
    //--------------------------------------------------------------------------------
    /*! 
     * @brief   スキル演出等で中断されたゲーム開始関数の再開要請通知.
     * @param   なし.
     * @return  なし.
    */
    //--------------------------------------------------------------------------------
    public override void NotifyBattleContinue()
    {
        // Passes the resume request on to each non-null water object.
        if (numaWaterLevels != null)
        {
            for (int i = 0; i < numaWaterLevels.Length; ++i)
            {
                if (numaWaterLevels[i] != null) numaWaterLevels[i].NotifyBattleContinue();
            }
        }
    }
}
