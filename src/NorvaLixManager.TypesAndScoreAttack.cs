/*
 * Adds NorvaLixManager's battle and tutorial enums, a tutorial phase table and a set of battle
 * helpers. The helpers search for a free spot near colliders, create a skill avatar for high-rank
 * princesses, hand the current shooter (nowShotPlayer) over to another unit, pick up coins and
 * items by overlap and sweep, and check for challenge stages. The score attack methods all pass
 * ScoreAttackCheckCondition first and then read or write flags and counters on
 * GoeDynamicStatusManager.Instance.BattleData.ultimateInfo. Their outcome therefore depends on
 * call order: initialize the tap skill kill count, increment it per kill, then judge, which stops
 * further counting.
 */
using UnityEngine;
using System.Collections;

public partial class NorvaLixManager : MonoBehaviour
{
    public enum BattlePhase
    {
        Shot,
        Camera,
        PlayerAttack,
        EnemyAttack,
        Check,
        None
    }
    public enum BattleMode
    {
        Game,
        Preview
    }
    public enum BattleState
    {
        None,
        Init,
        Enter,
        Battle,
        WinWait,
        Win,
        WinGUI,
        Lose,
        Restart,
        Continue,
        Result,
        MvpBounus,
        PreView,
        LoseToWorld,
        NextWave,
        SelectExWave,
        ResumeRecovery,
        SelectPayWave,
        ScoreGUI,
        Error,
    }
    public enum SearchUnitAreaMode
	{
		Sphere,
		Box,
	}
	
	public enum SearchUnitSortMode
	{
		None,
		Random,
		MinLength,
		MaxLength,
	}

    public enum TutorialPhaseType
    {
        None,

        /// <summary>
        /// The explicit 1 keeps None at 0; each later member counts up from there, so TurnWait is
        /// 11.
        /// </summary>
        WaveWait = 1,       //	Wave開始待ち
        Info,               //	説明コメント
        PullInfo,           //	説明コメント
        ShotWait,           //	ショット待ち
        WinWait,            //	バトル終了待ち
        Wait,               //	ウエイト

        //	定数で設定
        CameraPos,          //	カメラ視線移動
        CameraPlayer,       //	プレイヤー視線移動

        TapInfo,            //	タップ説明
        TapWait,            //	タップ

        TurnWait,           //	敵が出てくるまで待つ
    }

    //---------------------------------------------
    //  説明を進めるごとのデータ
    //---------------------------------------------
    public class TutorialData
    {
        public enum StartType
        {
            WaveStart,          //  ウェイブ開始から
            Lose,               //  敗北時
        }

        /// <summary>
        /// One tutorial step: when it starts, the stage and rank range it applies to, and up to ten
        /// phases, each with a type and five integer parameters.
        /// </summary>
        public int tutorialId;
        public int saveFlag = 0;
        public int saveId = 0;
        public bool isComplete;
        public StartType startType;
        public int areaId = 0;
        public int stageId = 0;
        public int waveNo = 0;

        //  バトル時プリンセスのレアリティで条件
        public int rankMin;
        public int rankMax;

        /// <summary>
        /// The arrays hold ten phases of five parameters each, but the accessors below bound
        /// phaseNo by MAX_PHASE_DATA rather than by the array lengths.
        /// </summary>
        public TutorialPhaseType[] phaseTypes = new TutorialPhaseType[10];
        public int[,] phaseDatas = new int[10, 5];

        /// <summary>
        /// SetData never changes this count; the code that fills the phases has to keep it in step.
        /// </summary>
        public int phaseCount = 0;

        public TutorialPhaseType GetNowPhaseType(int phaseNo)
        {
            // A phaseNo outside 0 to MAX_PHASE_DATA-1 reads as None instead of throwing.
            if ((phaseNo < 0) || (phaseNo >= MAX_PHASE_DATA))
            {
                return TutorialPhaseType.None;
            }
            return phaseTypes[phaseNo];
        }

        public int GetData(int phaseNo, int paramNo)
        {
            if ((phaseNo < 0) || (phaseNo >= MAX_PHASE_DATA))
            {
                return 0;
            }
            // Out-of-range indexes return 0, so a caller cannot tell them apart from a stored 0.
            if ((paramNo < 0) || (paramNo >= 5))
            {
                return 0;
            }
            return phaseDatas[phaseNo, paramNo];
        }

        /// <summary>
        /// An out-of-range phaseNo is ignored without error; any parameter left out is written as
        /// 0, which overwrites older data in that slot.
        /// </summary>
        public void SetData(int phaseNo, TutorialPhaseType phaseType, int param0 = 0, int param1 = 0, int param2 = 0, int param3 = 0, int param4 = 0)
        {
            if ((phaseNo < 0) || (phaseNo >= MAX_PHASE_DATA))
            {
                return;
            }

            phaseTypes[phaseNo] = phaseType;
            phaseDatas[phaseNo, 0] = param0;
            phaseDatas[phaseNo, 1] = param1;
            phaseDatas[phaseNo, 2] = param2;
            phaseDatas[phaseNo, 3] = param3;
            phaseDatas[phaseNo, 4] = param4;
        }
    }


    public delegate void UpdateSkillPreviewLabelEventHandler(int jobId, int equipItemId, int previewLoopIndex, int skillLv);

    /// <summary>
    /// Searches outward from pos in rings of growing radius for a point where a sphere of the given
    /// radius touches nothing on hitLayer (triggers ignored). The first free point is then pulled
    /// back toward pos by a sphere cast, so it sits just clear of the blocking collider. The method
    /// returns false and leaves escapePos at pos if no ring has a free point. stepAngleCount must
    /// be non-zero, or the integer division by numCount throws once the second ring is reached.
    /// </summary>
    public bool SearchEscapeColisionPoint(Vector3 pos, float radius, int stepCount, float stepLength, int stepAngleCount, int hitLayer, Vector3 baseDirection, out Vector3 escapePos)
    {
        escapePos = pos;
        bool flag = false;

        int numCount = 1;
        Quaternion q;
        Vector3 castDir;
        Vector3 castPos;
        float nowLength = 0.0f;

        // The loop runs stepCount+1 times: ring 0 has length 0 and one sample, so pos itself is
        // tested first.
        for (int i = 0; i <= stepCount; i++)
        {
            int numUnit = 360 / numCount;
            for (int u = 0; u < numCount; u++)
            {
                // Angles alternate around baseDirection: with numCount 4, numUnit is 90 and u =
                // 0,1,2,3 gives 0, -90, 90, -180 degrees, rotated about the X axis.
                int jj = ((u + 1) / 2) * numUnit;
                if ((u % 2) > 0)
                {
                    jj = -jj;
                }
                q = Quaternion.Euler(jj, 0.0f, 0.0f);
                castDir = q * baseDirection * nowLength;
                castPos = pos + castDir;

                if (!Physics.CheckSphere(castPos, radius, hitLayer, QueryTriggerInteraction.Ignore))
                {
                    flag = true;
                    escapePos = castPos;
                    RaycastHit hit;
                    // The cast runs from the free point back toward pos. Stopping one radius short
                    // of the contact leaves the sphere touching the obstacle rather than inside
                    // it.
                    Vector3 d = (pos - castPos);
                    float md = d.magnitude;
                    d.Normalize();
                    if (Physics.SphereCast(castPos, radius, d, out hit, md, hitLayer, QueryTriggerInteraction.Ignore))
                    {
                        escapePos = hit.point - d*radius;
                    }
                    break;
                }
            }

            if (flag)
            {
                break;
            }

            // Ring 1 uses stepAngleCount samples, and each later ring grows them by half with
            // integer rounding down: 4, 6, 9, 13. A count of 1 stays 1.
            if (numCount == 1)
            {
                numCount = stepAngleCount;
            }
            else
            {
                numCount = (numCount * 150) / 100;
            }
            nowLength += stepLength;
        }

        return flag;
    }

    /// <summary>
    /// スキル用プリンセス生成.
    /// </summary>
    /// <param name="_isPlayer">プレイヤーサイドならtrue</param>
    /// <param name="_id">プリンセスID</param>
    /// <param name="_avaname">アバターファイル名</param>
    /// <returns></returns>
    public GoePrincessBattleController2 CreateSkillPrincessAvatar(bool _isPlayer, int _id, string _avaname)
    {
        // Returns null unless the id passes the rank check and an avatar is created.
        GoePrincessBattleController2 ret = null;

        //  超レアのみ
        if (GoeGenericFunction.Instance.CheckItemRankIsOver8(_id))
        {
            //  アバター生成
            BriterenAvatar ava = GoeAvatarManager.Instance.CreatePrincessSkillAvatar(_avaname, _id, true, _isPlayer);
            if (ava != null)
            {
                // The avatar is parented under the manager, and the side decides its local x
                // offset: -200 for the player, -600 for the enemy.
                ava.gameObject.transform.parent = this.transform;

                //位置を設定.
                if (_isPlayer)
                {
                    ava.gameObject.transform.localPosition = new Vector3(-200, 0, 0);
                }
                else
                {
                    ava.gameObject.transform.localPosition = new Vector3(-600, 0, 0);
                }

				NorvaLixController2 con = ava.gameObject.GetComponent<NorvaLixController2>();
				if(con != null){
					// The 'as' cast yields null when the controller is a different
					// NorvaLixController2 subclass.
					ret = con as GoePrincessBattleController2;
				}
			}

		}

		return ret;
	}

    /// <summary>
    /// Makes princessOrderUnit the current shooter. Roulette and princess skill flags are cleared
    /// first, and the previous shooter drops back to RouletteWait before the new one is set to Set
    /// and notified. A null unit changes nothing.
    /// </summary>
    public void SetPrincessOrderUnit(BriterenPlayerBattleController2 princessOrderUnit)
    {
        if (princessOrderUnit == null)
        {
		    return;
	    }

        rouletteFlag = false;
        rouletteUpdate = false;

	    princessSkillFlag = false;
	    princessSkillUpdate = false;

        ShiftMarchPlayer(true);

        if (nowShotPlayer != null)
        {
            nowShotPlayer.SetNowMode(NorvaLix.CharaMode.RouletteWait);
        }

        nowShotPlayer = princessOrderUnit;
        nowShotPlayer.SetNowMode(NorvaLix.CharaMode.Set);

        nowShotPlayer.NotifySummonedByPrincessOrder();
    }

    /// <summary>
    /// Swaps the shooter only when before is still the current one; otherwise it returns false and
    /// leaves nowShotPlayer untouched.
    /// </summary>
    public bool ChangeNowShotPlayera(BriterenPlayerBattleController2 beforePlayerBattleController, BriterenPlayerBattleController2 afterPlayerBattleController)
    {
        if (nowShotPlayer != beforePlayerBattleController)
        {
            return false;
        }

        nowShotPlayer = afterPlayerBattleController;
        return true;
    }

    /// <summary>
    /// コインとアイテムを吸い込む.
    /// </summary>
    /// <param name="pos">吸い込み座標</param>
    /// <param name="oldpos">吸い込み判定前座標</param>
    /// <param name="radius">吸い込む半径</param>
    /// <param name="owner">吸い込んだ本人</param>
    public void GeneralItemHit(Vector3 pos, Vector3 oldpos, float radius, NorvaLixController2 owner)
	{
        // Two passes: an overlap at the current position, then, for larger moves, a sweep from
        // oldpos along the movement. A fast owner can otherwise skip over items between frames.
        Vector3 diff = pos - oldpos;
		float dlength = diff.magnitude;

		// Only layer 23 is tested, and trigger colliders count as hits.
		int hitLayer = 1 << 23;
        int hitCount = Physics.OverlapSphereNonAlloc(pos, radius, generalHitColliders, hitLayer, QueryTriggerInteraction.Collide);

		for (int i = 0; i < hitCount; i++)
        {
            GeneralItemHitProcess(generalHitColliders[i], owner);
            // Each buffer slot is cleared after use so the shared buffers keep no references to
            // colliders from this call.
            generalHitColliders[i] = null;
		}

		// The sweep runs only when the distance moved is above DROP_INTERVAL_TIME; smaller moves
		// rely on the overlap alone.
		if (dlength > DROP_INTERVAL_TIME)
        {
			diff.Normalize();
            hitCount = Physics.SphereCastNonAlloc(oldpos, radius, diff, generalHitRaycast, dlength, hitLayer, QueryTriggerInteraction.Collide);

			for (int i = 0; i < hitCount; i++)
            {
                GeneralItemHitProcess(generalHitRaycast[i].collider, owner);
                generalHitRaycast[i] = generalHitDummy;
			}
		}
	}

    /// <summary>
    /// アイテム、コインをあたり判定を更新する処理.
    /// </summary>
    /// <param name="col">対象のあたり判定</param>
    /// <param name="owner">吸い込み本人</param>
    private void GeneralItemHitProcess(Collider col, NorvaLixController2 owner)
    {
        // Colliders are matched to units through the game object of their attached rigidbody, so a
        // collider without one is skipped.
        if ((col == null) || (col.attachedRigidbody == null))
        {
            return;
        }

        int instanceId = col.attachedRigidbody.gameObject.GetInstanceID();

        BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(instanceId);
        if (skillManager == null)
        {
            return;
        }

        NorvaLixController2 battleController = skillManager.GetBattleController();
        if (!battleController.IsSkillHit())
        {
            return;
        }

        // Coins are taken whenever not already hit. Items also need the item to be collidable and
        // the owner, when given, to be running; a null owner passes that check.
        if (battleController.myUnitType == NorvaLix.UnitType.Coin)
        {
            BriterenCoinBattleController2 coinCon = battleController as BriterenCoinBattleController2;
            if (coinCon)
            {
                if (!coinCon.IsHit())
                {
                    battleController.HitManual(owner);
                }
            }
        }
        else if (battleController.myUnitType == NorvaLix.UnitType.Item)
        {
            if (owner && (!owner.IsRunning()))
            {
                return;
            }
            
            GoeItemBattleController2 itemCon = battleController as GoeItemBattleController2;
            if (itemCon)
            {
                if (!itemCon.IsHit() && itemCon.IsCollision())
                {
                    battleController.HitManual(owner);
                }
            }
        }
    }

    /// <summary>
    /// チャレンジステージかどうか.
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    bool CheckItsChallengeStage(int sid)
    {
		// A stage counts as a challenge stage only when its event data has group_type of at least
		// 10000: 9999 gives false and 10000 gives true. A missing key or missing data gives false.
		// The cast requires the stored value to be a boxed int.
		System.Collections.Hashtable stageData = GoeGenericFunction.Instance.GetEventStageData(sid);
		if(stageData == null){
			return false;
		}
		int group_type = 0;
		if(stageData.ContainsKey("group_type"))
		{
			group_type = (int)stageData["group_type"];
		}

		if(group_type <= 0)
		{
			return false;
		}

		if (group_type < 10000)
		{
			return false;
		}

        return true;
    }

	/// <summary>
	/// スコアアタック 実行条件 判定.
	/// </summary>
	/// <returns></returns>
	private bool ScoreAttackCheckCondition()
	{
		// Score attack bookkeeping runs only in a score attack battle that is not an EX wave and
		// has ultimateInfo to write into.
		if (IsScoreAttackBattle() == false)
		{
			return false;
		}

        //  EXウエイブを遊んでいたら処理しない
        if (true == IsExWaveBattle())
        {
            return false;
        }
        
        //　スコアアタック中なのにスコアアタック情報が無い場合
		if (GoeDynamicStatusManager.Instance.BattleData == null ||
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo == null)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// スコアアタック情報 タップスキルの同時キル 加算.
	/// </summary>
	public void ScoreAttackIncrementTapSkillParallelKillCount()
	{
		//　スコアアタック実行条件判定
		if (ScoreAttackCheckCondition() == false)
		{
			return;
		}
		
		// Kills are counted only while counting is enabled, that is, between the initialize call
		// and the parallel kill judgement that turns it off.
		if (GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.TapSkillParallelKillCountEnabled == false)
		{
			return;
		}
		
		GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.TapSkillParallelKillCount++;
	}
	
	/// <summary>
	/// スコアアタック情報 タップスキルの同時キル 初期化.
	/// </summary>
	private void ScoreAttackInitializeTapSkillParallelKillCount()
	{
		//　スコアアタック実行条件判定
		if (ScoreAttackCheckCondition() == false)
		{
			return;
		}
		
		// Resets the count and reopens counting for the next tap skill.
		GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.TapSkillParallelKillCount = 0;
		GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.TapSkillParallelKillCountEnabled = true;
	}
	
	/// <summary>
	/// スコアアタック情報 キャラクター全滅.
	/// </summary>
	/// <param name="battleTurn">1で全滅</param>
	private void ScoreAttackJudgeTapSkillAllKill(int battleTurn)
	{
        //　スコアアタック実行条件判定
        if (ScoreAttackCheckCondition() == false)
		{
			return;
		}

        // The all-kill flag is only ever set here, never cleared, so one qualifying turn keeps it
        // true for the battle.
        if (GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsTapSkillAllKill == false &&
                battleTurn == 1)
        {
            GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsTapSkillAllKill = true;
        }

        //　順序扱いの問題で本来ここで呼び出すものではなく、本来は別のタイミングで呼び出すべきだが保険としてかけておく。
        ScoreAttackJudgeTapSkillParallelKill();
	}

	/// <summary>
	/// スコアアタック情報 タップスキル同時キル.
	/// </summary>
	private void ScoreAttackJudgeTapSkillParallelKill()
	{
        //　スコアアタック実行条件判定
        if (ScoreAttackCheckCondition() == false)
		{
			return;
		}

        // Two or more kills from one tap skill set the flag. For example, a count of 2 sets it,
        // while 1 leaves it as it was. Counting is then disabled whatever the result, so kills
        // after this are ignored until the next initialize.
        if (GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsTapSkillParallelKill == false && 
                GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.TapSkillParallelKillCount >= 2)
		{
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsTapSkillParallelKill = true;
		}
		
		GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.TapSkillParallelKillCountEnabled = false;
	}
	
	/// <summary>
	/// スコアアタック情報 撃破時ノーダメージクリア 失敗判定.
	/// </summary>
	private void ScoreAttackJudgeNoDamageStageClear(NorvaLixController2 battleController)
	{
		//　スコアアタック実行条件判定
		if (ScoreAttackCheckCondition() == false)
		{
			return;
		}

        // Once the no-damage flag is false it stays false. It is cleared when the defeated unit
        // passed in is a Player unit, and a null unit changes nothing.
        if (GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsNoDamageStageClear == false)
        {
            return;
        }

        if (battleController != null)
        {
            if (battleController.myUnitType == NorvaLix.UnitType.Player)
            {
			    GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsNoDamageStageClear = false;
            }
        }
	}
	
	/// <summary>
	/// スコアアタック情報 キャラクター回収ボーナス獲得失敗判定.
	/// </summary>
	private void ScoreAttackJudgeNoUsePlayerAndFriendCharacter()
	{
		//　スコアアタック実行条件判定
		if (ScoreAttackCheckCondition() == false)
		{
			return;
		}
		
		// The current shooter decides which bonus is lost: a player unit clears the player flag, a
		// friend unit clears the friend flag, and any other unit clears neither.
		if (nowShotPlayer == null)
		{
			return;
		}

        if (nowShotPlayer.IsPlayer())
		{
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsNoUsePlayerCharacter = false;
		}
		else if (nowShotPlayer.IsFriend())
		{
			GoeDynamicStatusManager.Instance.BattleData.ultimateInfo.IsNoUseFriendCharacter = false;
		}
	} 
}
