/*
 * Replaces the normal and tap skills with a staged wire attack run by a small state machine.
 * GoNormalSkill or GoTapSkill records the attack type and index, then ChangeZenigataAttackMode
 * stops any stage coroutine and starts the next one: TargetLock, AttackStart, AttackLoop,
 * AttackEnd, then None, or straight to None when no target is found. A pool of TejoInfo records,
 * built once in Awake, each holds one instantiated wire with its target ID and hit count, and
 * LateUpdate advances them while the mode is not None. Retry, continue, destroy and character mode
 * changes clear this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeZenigataBattleController:GoeLT3BattleController
{
	[Header("銭形攻撃設定")]
	public	BriterenSkillTargetSelector		targetSelector;
	/// <summary>
	/// Indexed by the skill index, each entry is how many target picks are made for that level, and
	/// repeats are allowed. For example {2,3,5} with index 1 gives three picks. An index outside
	/// the array gives one pick.
	/// </summary>
	public	int[]						skillLevelHitCounts;

	[Header("銭形攻撃開始")]
	public	string		attackStartNormalSkillName;
	public	string		attackStartTapSkillName;

	[Header("銭形攻撃中")]
	public	string		attackLoopNormalSkillName;
	public	string		attackLoopTapSkillName;

	[Header("銭形手錠投げ")]
	public	GameObject	tejoPrefab;
	public	string		tejoStartNodeName;
	public	NorvaLixCameraFocusInfo		shootCamera;

	/// <summary>
	/// Sets how many TejoInfo records and wire objects createWireObject builds, so it is also the
	/// number of distinct targets one attack can hold.
	/// </summary>
	public	int		maxWireNum=5;				// 最大手錠数

	/// <summary>
	/// The gap between successive hits of one wire in startHit.
	/// </summary>
	public	float	hitIntervalTime=0.3f;		// hit間隔時間

	public	float	attackStartWaitTime=1.0f;	// 攻撃開始SkillWait
	public	float	attackStartEndTime=0.5f;	// 攻撃開始SkillのScript上での終了時間
	[Header("銭形攻撃スカ")]
	public	float	attackSukaWaitTime=1.0f;	// 攻撃スカの時の待ち時間
	public	float	attackLoopWaitTime=2.0f;	// 攻撃HitSkillをHit数分実行した時の待ち時間

	/// <summary>
	/// The wire's distance to its target is divided by this to get its flight time, which
	/// StartWireShot then clamps to 0.1–0.4 seconds.
	/// </summary>
	public	float	tejoSpeed=10.0f;			// 手錠の飛ぶ速さ


	[Header("銭形攻撃終了")]
	public	string		attackEndNormalSkillName;
	public	string		attackEndTapSkillName;

	public	float	attackEndWaitTime=1.0f;		// 攻撃終了SkillWait
	

				
//-----------------------------------------------------------------------------
// 内部用


	class TejoInfo
	{
		/// <summary>
		/// Back reference that updateItemHit uses to report each frame's hook movement to
		/// CheckItemHit.
		/// </summary>
		public	GoeZenigataBattleController		parent;

		/// <summary>
		/// Stays null when the prefab has no BriterenSingekiWire, and every method checks it before
		/// use.
		/// </summary>
		public	BriterenSingekiWire	myWireScr=null;

		/// <summary>
		/// 0 marks a free slot. setWireTarget claims the first slot that is 0 or already holds the
		/// same ID.
		/// </summary>
		public	int		targetId=0;				// ターゲットID
		public	float	arrivalTime=0.0f;		// 到着時間
		/// <summary>
		/// How many times this target was picked. startHit fires that many hits.
		/// </summary>
		public	int		hitCount=0;				// HIT回数
		/// <summary>
		/// Set by StartWireShot and cleared by EndWireShot, unlinking or a reset; while it is set,
		/// the hook is swept for item hits each frame.
		/// </summary>
		public	bool	isItemHit=false;
		public	Vector3		hookOldPos = Vector3.zero;
		public	Vector3		hookNowPos = Vector3.zero;

		/// <summary>
		/// Instantiates one wire and parents it to t at zero offset and identity rotation, so every
		/// wire starts at the owner's origin.
		/// </summary>
		public void	Create(GoeZenigataBattleController owner, GameObject tejoPrefab, Transform t)
		{
			// 親を保存
			parent = owner;

			// 手錠オブジェクトを作成する
			GameObject tmp = GameObject.Instantiate(tejoPrefab);
			if(tmp)
			{
				// Scriptを取得
				myWireScr = tmp.GetComponent<BriterenSingekiWire>();
				if(myWireScr)
				{
					// 親を銭形に設定
					myWireScr.myTransform.parent = t;
					myWireScr.myTransform.localPosition = Vector3.zero;
					myWireScr.myTransform.localRotation = Quaternion.identity;
				}
				isItemHit = false;
			}
		}

		/// <summary>
		/// Called with 0 to freeze and 1 to resume the wire during hit stop.
		/// </summary>
		public void	SetAnimationSpeed(float sp)
		{
			// Animation速度を設定
			if(myWireScr)
			{
				myWireScr.SetAnimationSpeed( sp );
			}
		}


		public void	SetWireTarget(Transform t, int id)
		{
			// ターゲットを設定
			if(myWireScr!=null)
			{
				myWireScr.wireTarget = t;
			}
			targetId = id;
		}
		public void	SetWirePivot(Transform t)
		{
			// 親を設定
			if(myWireScr!=null)
			{
				myWireScr.myTransform.parent = t;
				myWireScr.myTransform.localPosition = Vector3.zero;
				myWireScr.myTransform.localRotation = Quaternion.identity;
			}
		}


		/// <summary>
		/// Returning targetId to 0 frees the slot so that setWireTarget can reuse it in the next
		/// attack.
		/// </summary>
		public void	ResetWireTarget()
		{
			// 手錠を消す
			if(myWireScr!=null)
			{
				myWireScr.ClearTarget();
			}
			// データを初期化
			targetId = 0;
			arrivalTime = 0.0f;
			hitCount = 0;
			isItemHit = false;
		}

		public void SetWireLink(bool sw)
		{
			if(myWireScr!=null)
			{
				myWireScr.wireLinking = sw;
			}
			if(!sw)
			{
				isItemHit = false;
			}
		}

		/// <summary>
		/// Only the Y and Z distance counts because X is zeroed. A distance of 3 at speed 10 gives
		/// 0.3 s, while a distance of 10 gives 1.0 s, clamped to 0.4 s. The start animation speed
		/// is its nominal length divided by that time, so a 0.2 s animation over 0.4 s plays at
		/// 0.5. Without a wire script the method returns 0.1.
		/// </summary>
		public float	StartWireShot(Vector3 tpos, Transform t, float speed)
		{
			// アニメ時間をデフォルトに
			float stime = 0.1f;
			isItemHit = false;
			
			// Scriptが存在したら
			if(myWireScr!=null)
			{
				// ターゲットに飛ぶ時間を計算する
				Vector3		vec = t.position-tpos;
				vec.x = 0.0f;

				float dist = vec.magnitude;

				float wtime = 1.0f;

				// 到着時間=距離÷速度
				float atime = dist/speed;
				atime = Mathf.Clamp(atime, 0.1f, 0.4f);
				stime = atime;
	
				// 射出Animationの再生
				wtime = myWireScr.wireStartAnimationTime / atime;
				myWireScr.wireStartAnimationSpeed = wtime;
				myWireScr.StartWireAnimation();

				isItemHit = true;
				// Both positions are seeded with the current hook position, so the first checked
				// segment has zero length instead of starting from Vector3.zero.
				hookOldPos = myWireScr.hookNode.position;
				hookNowPos = hookOldPos;
				
			}
	
			arrivalTime = stime;
			return stime;
		}

		public void EndWireShot()
		{
			// 戻りAnimationの再生
			if(myWireScr!=null)
			{
				myWireScr.EndWireAnimation();
			}
			isItemHit = false;
		}

		/// <summary>
		/// localz is the owner's local Z scale, passed in from LateUpdate every frame.
		/// </summary>
		public void UpdateWire(float localz)
		{
			if(myWireScr!=null)
			{
				myWireScr.UpdateWire(localz);

				// アイテムヒット判定
				if(isItemHit)
				{
					updateItemHit();
				}
				
			}
		}

		void updateItemHit()
		{
			// Checks the segment from last frame's hook position to this one, then moves the
			// current position into old so that consecutive segments join end to end.
			hookNowPos = myWireScr.hookNode.position;
			if( parent != null )
			{
				parent.CheckItemHit(hookOldPos, hookNowPos);
			}
			hookOldPos = hookNowPos;
		}





	}


//-----------------------------------------------------------------------------
// 手錠投げStart
// 手錠投げ中
// 手錠投げEnd

	public enum ZenigataAttackMode
	{
		None = 0,				// アタッカーに戻る
		TargetLock,				// ターゲッティング
		AttackStart,			// 射出開始
		AttackLoop,				// 射出中
		AttackEnd				// 射出終了
	}

	public enum ZenigataAttackType
	{
		None = 0,
		TapSkill,			// TAP
		NormalSkill,		// NORMAL
	}



//-----------------------------------------------------------------------------

	List<TejoInfo>		myWires = new List<TejoInfo>();
	
	/// <summary>
	/// Chooses which name of each normal/tap pair execZenigataSkill and startHit use. With None,
	/// execZenigataSkill runs nothing and startHit spawns no skill.
	/// </summary>
	protected ZenigataAttackType	zenigataAttackType = ZenigataAttackType.None;
	protected int	zenigataAttackSkillIndex = 0;
	protected int	zenigataAttackSkillLv = 1;
	private ZenigataAttackMode	zenigataAttackMode;

	/// <summary>
	/// The number of target picks, set in the TargetLock stage from skillLevelHitCounts.
	/// </summary>
	private int		attackCount = 3;
	/// <summary>
	/// The number of startHit coroutines still running. AttackLoop waits for it to fall to 0.
	/// </summary>
	private int		attackRunningCount = 0;

	/// <summary>
	/// The picked target IDs in pick order, duplicates included, which are passed to
	/// AdjustBattleCamera.
	/// </summary>
	private List<int>		attackList=new List<int>();


//=============================================================================
	protected override void getAssetBundleNames(ArrayList abnames)
	{
		base.getAssetBundleNames(abnames);

		abnames.Add(attackStartNormalSkillName);
		abnames.Add(attackStartTapSkillName);
		
		abnames.Add(attackLoopNormalSkillName);
		abnames.Add(attackLoopTapSkillName);

		abnames.Add(attackEndNormalSkillName);
		abnames.Add(attackEndTapSkillName);
	}

//-----------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		// The wire pool is built once here. createWireObject returns early if the pool already has
		// entries or the prefab is unset.
		createWireObject();

	}

//-----------------------------------------------------------------------------
	protected override void LateUpdate()
	{
		base.LateUpdate();

		// Wires are advanced only during an attack. In None mode they are left as they are.
		if(zenigataAttackMode != ZenigataAttackMode.None)
		{
			float localz = myTransform.localScale.z;

			for(int i=0; i < myWires.Count ; i++)
			{
				TejoInfo setw = myWires[i];
				setw.UpdateWire(localz);
			}
		}
	}


//-----------------------------------------------------------------------------
	void OnDrawGizmos()
	{
		// Draws the target search area in green at the current skill scale, once a skill manager
		// exists.
		if(mySkillManager!=null)
		{
			float skillscale = mySkillManager.GetSkillScale();
			targetSelector.DrawGizmos(myTransform, Color.green, skillscale);
		}
	}

//-----------------------------------------------------------------------------
	public override void GoNormalSkill(int index, bool isMain)
	{
		// Both entry points take the same path and differ only in the attack type, which later
		// decides which skill names run.
		zenigataAttackType = ZenigataAttackType.NormalSkill;
		zenigataAttackSkillIndex = index;
		StartZenigataAttack(ZenigataAttackType.NormalSkill, index);
	}

//-----------------------------------------------------------------------------
	public override void GoTapSkill(int index)
	{
		zenigataAttackType = ZenigataAttackType.TapSkill;
		zenigataAttackSkillIndex = index;
		StartZenigataAttack(ZenigataAttackType.TapSkill, index);
	}


//-----------------------------------------------------------------------------
	public override void NotifyStartHitStop()
	{
			// Freezes every wire, including idle ones. resetZenigataData calls NotifyEndHitStop so
			// that a reset never leaves the wires frozen.
			for(int i=0; i < myWires.Count ; i++)
			{
				TejoInfo setw=myWires[i];
				setw.SetAnimationSpeed( 0.0f );
			}
		
	}

//-----------------------------------------------------------------------------
	public override void NotifyEndHitStop()
	{
			for(int i=0; i < myWires.Count ; i++)
			{
				TejoInfo setw=myWires[i];
				setw.SetAnimationSpeed( 1.0f );
			}

	}

//-----------------------------------------------------------------------------
	public override void NotifyBattleRetry()
	{
		base.NotifyBattleRetry();
		resetZenigataData();
	}

//-----------------------------------------------------------------------------
	public override void NotifyBattleContinue(bool powerUpFlag)
	{
		base.NotifyBattleContinue( powerUpFlag );
		resetZenigataData();
	}

//-----------------------------------------------------------------------------
	public override void NotifyBattleDestroy()
	{
		base.NotifyBattleDestroy();
		resetZenigataData();
	}

//-----------------------------------------------------------------------------
	void resetZenigataData()
	{
		// After wire speed is restored, targets and shots are cleared. Setting the mode field
		// directly skips the facing and animation handling that ChangeZenigataAttackMode does for
		// None.
		NotifyEndHitStop();
		StopZenigataAttack();
		zenigataAttackType = ZenigataAttackType.None;
		zenigataAttackSkillIndex = 0;
		zenigataAttackSkillLv = 1;
		zenigataAttackMode = ZenigataAttackMode.None;
	}

//=============================================================================
	protected void StartZenigataAttack(ZenigataAttackType atkType, int index)
	{
		// Index 0 gives level 1. TargetLock then starts the chain of stages.
		zenigataAttackSkillLv = index+1;
		ChangeZenigataAttackMode(ZenigataAttackMode.TargetLock);
	}

	public void StopZenigataAttack()
	{
		// Clears targets first, then plays the return animation, then unlinks, which also stops
		// the item-hit sweep.
		resetWireTarget();
		endWireShot();
		setWireLink(false);
	}



//-----------------------------------------------------------------------------
	// Modeを変更
	protected override void battleChangeMode(NorvaLix.CharaMode oldmode)
	{
		// Each listed mode aborts an attack in progress before the base class handles the change.
		// Other modes leave a running attack alone. resetZenigataData itself calls
		// StopZenigataAttack, so RouletteWait and None also clear the wires.
		switch(nowMode)
		{
		case NorvaLix.CharaMode.RouletteWait:
		case NorvaLix.CharaMode.None:
			stopAttackCoroutine();
			resetZenigataData();
			break;
		case NorvaLix.CharaMode.Dead:
		case NorvaLix.CharaMode.Win:
		case NorvaLix.CharaMode.Lose:
		case NorvaLix.CharaMode.Transform:
			stopAttackCoroutine();
			StopZenigataAttack();
			resetZenigataData();
			break;

		// ★ステージ引き継ぎ用
		case NorvaLix.CharaMode.Out:
		case NorvaLix.CharaMode.DeadOut:
		case NorvaLix.CharaMode.LoseAWave:
			stopAttackCoroutine();
			StopZenigataAttack();
			resetZenigataData();
			break;
		}

		base.battleChangeMode(oldmode);
	}


//-----------------------------------------------------------------------------
	private void ChangeZenigataAttackMode(ZenigataAttackMode newmode)
	{
		// Stopping every stage coroutine and every startHit by name means only one stage runs at a
		// time.
		zenigataAttackMode = newmode;

		// コルーチンを止める
		stopAttackCoroutine();

		string coroutineName = null;

		switch(newmode)
		{
		case ZenigataAttackMode.None:
			// Keeps the current facing, hands direction back to enemy targeting and stops the
			// skill animation.
			ResetDirLockTime();
			// ★この行動のままにする
			SetDir(myTransform.forward);
			SetDirMode(NorvaLix.DirMode.TargetEnemy, false);

			StopSkillAnimation(false);
			break;
		case ZenigataAttackMode.TargetLock:
			coroutineName = "startZenigataAttackTargetLock";
			break;
		case ZenigataAttackMode.AttackStart:
			coroutineName = "startZenigataAttackStart";
			break;
		case ZenigataAttackMode.AttackLoop:
			coroutineName = "startZenigataAttackLoop";
			break;
		case ZenigataAttackMode.AttackEnd:
			coroutineName = "startZenigataAttackEnd";
			break;
		}

		if(coroutineName!=null)
		{
			// Started by name so that stopAttackCoroutine can stop it with the same string.
			StartCoroutine(coroutineName);
		}
	}

//-----------------------------------------------------------------------------
	private void stopAttackCoroutine()
	{
		StopCoroutine("startZenigataAttackTargetLock");
		StopCoroutine("startZenigataAttackStart");
		StopCoroutine("startZenigataAttackLoop");
		StopCoroutine("startZenigataAttackEnd");
		StopCoroutine ("startHit");
	}

//-----------------------------------------------------------------------------
	protected override bool IsTapSkillInterval()
	{
		// Reports true while any attack stage is active. Is2ndAttackMode uses the same test.
		if(zenigataAttackMode != ZenigataAttackMode.None)
		{
			return true;
		}

		return false;
	}

	//-----------------------------------------------------------------------------
	public override bool	Is2ndAttackMode()
	{
		if(zenigataAttackMode != ZenigataAttackMode.None)
		{
			return true;
		}

		return false;
	}




//-----------------------------------------------------------------------------
	void execZenigataSkill(string normalSkillName, string tapSkillName)
	{
		// A None type or an empty name runs no skill.
		string skname = null;

		if(zenigataAttackType == ZenigataAttackType.NormalSkill)
		{
			skname = normalSkillName;
		}
		else if(zenigataAttackType == ZenigataAttackType.TapSkill)
		{
			skname = tapSkillName;
		}

		if(!string.IsNullOrEmpty(skname))
		{
			GoDirectSkill(skname, true);
		}
	}

//-----------------------------------------------------------------------------
	void createWireObject()
	{
		// すでに手錠が作成済みの場合
		if(myWires.Count > 0)
		{
			return;
		}

		// 手錠オブジェクトが設定されていない場合
		if( tejoPrefab == null )
		{
			return;
		}

		// 手錠データを最大個数作成
		for(int i=0; i < maxWireNum; i++)
		{
			// Each record gets its own instance. If maxWireNum is 0 or less, the pool stays empty
			// and every wire operation does nothing.
			TejoInfo crtw=new TejoInfo();
			crtw.Create(this, tejoPrefab, myTransform);
			myWires.Add(crtw);
		}
	}

//-----------------------------------------------------------------------------
	void setWireTarget(int id)
	{
		// Walks the pool in order and stops at the first slot that already holds id, adding a hit,
		// or at the first free slot, which takes the target. Picks 7, 7, 9 give slot 0 target 7
		// with two hits and slot 1 target 9 with one hit. An ID with no battle controller leaves
		// the free slot unclaimed. If every slot holds another ID, the pick is dropped.
		for(int i=0; i < myWires.Count ; i++)
		{
			TejoInfo setw=myWires[i];
			// すでにターゲットに設定されているターゲットならHIT回数を増やす
			if(setw.targetId == id)
			{
				setw.hitCount++;
				break;
			}
			else if(setw.targetId == 0)
			{
				// ターゲット特定
				NorvaLixController2	tempBC = GoeSkillPoolManager.Instance.GetBattleController(id);
				if( tempBC != null)
				{
					Transform targetnode = tempBC.GetTargetTransform();

					//--------------------------
					// 弱点を狙わない敵かどうかを確認
					bool	useWeakPoint = true;
					// Enemies whose popEnemyID is in the player body data's list are aimed at
					// their target transform rather than a weak point.
					if( getPlayerBodyData() )
					{
						GoeEnemyBattleController2 tempEnemy = tempBC as GoeEnemyBattleController2;
						if( tempEnemy != null && getPlayerBodyData().SearchIdList( tempEnemy.popEnemyID ) )
						{
							useWeakPoint = false;
						}
					}

					//--------------------------
					// 弱点位置をターゲットに設定し直す
					if(useWeakPoint && tempBC.GetAvatar()!=null)
					{
						// Picks the weak point nearest to this character.
						BriterenAvatarWeakPoint point = tempBC.GetAvatar().GetNearWeakPoint(myTransform.position);
						if(point!=null)
						{
							targetnode = point.GetTransform();
						}
					}

					setw.SetWireTarget(targetnode, id);
					setw.hitCount++;
				}
				break;
			}
		}
	}

//-----------------------------------------------------------------------------
	void setWirePivot()
	{
		// 親を手錠開始ノードに設定

		Transform pivot = myAvatar.GetNode( tejoStartNodeName );
		// Reparents all wires to the avatar node named by tejoStartNodeName. If the node is
		// missing, the wires stay where they are.
		if(pivot != null)
		{
			for(int i=0; i < myWires.Count ; i++)
			{
				TejoInfo setw=myWires[i];
				setw.SetWirePivot(pivot);
			}
		}
	}

//-----------------------------------------------------------------------------
	void resetWireTarget()
	{
		// 手錠ターゲットをクリア
		for(int i=0; i < myWires.Count ; i++)
		{
			TejoInfo setw=myWires[i];
			setw.ResetWireTarget();
		}
	}

//-----------------------------------------------------------------------------
	void setWireLink(bool sw)
	{
		for(int i=0; i < myWires.Count ; i++)
		{
			TejoInfo setw=myWires[i];
			setw.SetWireLink(sw);
		}
	}

//-----------------------------------------------------------------------------
	float startWireShot()
	{
		// Returns the longest flight time among wires with targets, so waiting that long lets
		// every wire arrive. It returns 0 when no wire has a target.
		float btime = 0.0f;
		for(int i=0; i < myWires.Count ; i++)
		{
			TejoInfo setw=myWires[i];

			if(setw.targetId != 0)
			{
				if(setw.myWireScr != null)
				{
					Vector3 tpos = setw.myWireScr.wireTargetPosition;
					float t = setw.StartWireShot(tpos, myTransform, tejoSpeed);
					btime = Mathf.Max(btime, t);
				}
			}
		}

		return btime;
	}

//-----------------------------------------------------------------------------
	void endWireShot()
	{
		for(int i=0; i < myWires.Count ; i++)
		{
			TejoInfo setw=myWires[i];
			setw.EndWireShot();
		}
	}


//-----------------------------------------------------------------------------

	IEnumerator startZenigataAttackTargetLock()
	{
		FixedLeftRightTransform();

		// ターゲットを全部クリア
		resetWireTarget();

		// 手錠射出を終了する
		endWireShot();
		// Leftovers from a previous attack are cleared before new targets are picked.
		setWireLink(false);

		// ターゲッティングスクリプトに敵をセットさせる
		int layer = GetHitLayerMask(false, true, false, true);	// 敵のレイヤのみ
		targetSelector.SearchTarget(myTransform.position, layer, mySkillManager.GetSkillScale(), true);

		attackList.Clear();
		// ターゲットが１体も対象内に存在しない場合はスカで終了
		if(targetSelector.GetTargetCount() == 0)
		{
			// With nothing in range, the attack waits attackSukaWaitTime and goes straight to None
			// without running any stage skill.
			yield return StartCoroutine( waitTime( attackSukaWaitTime ) );
			ChangeZenigataAttackMode(ZenigataAttackMode.None);
			yield break;
		}
		
		attackCount = 1;
		if(skillLevelHitCounts != null && zenigataAttackSkillIndex >= 0 && zenigataAttackSkillIndex < skillLevelHitCounts.Length)
		{
			attackCount = skillLevelHitCounts[zenigataAttackSkillIndex];
		}

		// SkillのHit数分ターゲットを選択部
		attackRunningCount = 0;
		for(int count=0; count < attackCount ; count++)
		{
			float distance = 0.0f;
			// The same ID may be returned more than once, and setWireTarget turns that into extra
			// hits on one wire.
			int id=targetSelector.ChoiceTarget(out distance);
			setWireTarget(id);
			setWirePivot();
			attackList.Add(id);
		}

		ChangeZenigataAttackMode(ZenigataAttackMode.AttackStart);
	}

//-----------------------------------------------------------------------------
	IEnumerator startZenigataAttackStart()
	{
		// スキル実行
		execZenigataSkill(attackStartNormalSkillName, attackStartTapSkillName);

		// The start skill plays for attackStartWaitTime before the wires are linked and shot.
		yield return StartCoroutine(waitTime(attackStartWaitTime));

		setWireLink(true);
		float wtime = startWireShot();


		// カメラ調整
		AdjustBattleCamera(shootCamera, attackList);

		// 時間待ち
		yield return StartCoroutine( waitTime( wtime ) );

		// The total wait after the shot is the longest flight time plus attackStartEndTime, for
		// example 0.4 + 0.5 = 0.9 s.
		yield return StartCoroutine( waitTime( attackStartEndTime ) );
		


		ChangeZenigataAttackMode(ZenigataAttackMode.AttackLoop);
	}

//-----------------------------------------------------------------------------
	IEnumerator startZenigataAttackLoop()
	{
		// スキル実行
		execZenigataSkill(attackLoopNormalSkillName, attackLoopTapSkillName);

		yield return StartCoroutine(waitTime(0.2f));

		// Hit開始
		attackRunningCount = 0;
		float lasttime = 0.0f;
		float basetime = 0.0f;
		// Starts one startHit per wire that has a target, with a 0.02 s pause after every slot,
		// empty ones included.
		for(int i=0; i < myWires.Count ; i++)
		{
			TejoInfo tinfo=myWires[i];
			if(tinfo.targetId != 0)
			{
				if(tinfo.hitCount>0)
				{
					// Started by name with the record as its argument, so that stopAttackCoroutine
					// can stop all of them at once.
					StartCoroutine("startHit", tinfo);
					float ltime = basetime + tinfo.hitCount * hitIntervalTime;
					lasttime = Mathf.Max(lasttime, ltime);
					// Counted here and decremented by each startHit when it finishes.
					attackRunningCount++;
				}
			}
			
			yield return StartCoroutine( waitTime(0.02f ));
			basetime += 0.02f;
		}

		// 実行中カウントが０になるまで待つ
		float limitTime = Time.time + 10.0f;
		// The 10 second ceiling moves the stage on even if the count never reaches 0.
		while(attackRunningCount > 0 && Time.time < limitTime)
		{
			yield return new WaitForEndOfFrame();	
		}

		yield return StartCoroutine( waitTime(attackLoopWaitTime) );


		// モード変更
		ChangeZenigataAttackMode(ZenigataAttackMode.AttackEnd);
	}

//-----------------------------------------------------------------------------
	IEnumerator startHit(TejoInfo tinfo)
	{
		// HitStart
		for(int i=0; i < tinfo.hitCount ; i++)
		{
			// The target ID is read again on each hit, so a slot cleared to 0 stops further hits.
			int id = tinfo.targetId;
			if(id==0)
			{
				break;
			}

			if(tinfo.myWireScr!=null)
			{
				NorvaLixController2	attackBC = GoeSkillPoolManager.Instance.GetBattleController(id);
				if(attackBC != null)
				{
					// 敵が生存していなかったら処理は抜く
					if(!attackBC.IsBattle())
					{
						// A target that is no longer in battle ends this wire's hits early, and
						// the counter is still decremented below.
						break;
					}
					
					// 攻撃スキルを検索する
					string attackSkillName = null;
					if(zenigataAttackType == ZenigataAttackType.NormalSkill)
					{
						// The per-hit damage skill comes from the base skill name arrays at the
						// chosen index.
						attackSkillName = normalSkillNames[zenigataAttackSkillIndex];
					}
					else if(zenigataAttackType == ZenigataAttackType.TapSkill)
					{
						attackSkillName = tapSkillNames[zenigataAttackSkillIndex];
					}

					// 攻撃スキルを生成する
					if( string.IsNullOrEmpty(attackSkillName) == false)
					{
						Vector3 tpos = tinfo.myWireScr.wireTargetPosition;
						// X is zeroed, as in the flight distance calculation, and the skill spawns
						// at the wire's target with identity rotation.
						tpos.x = 0.0f;
						GoDirectSkill(attackSkillName, false, tpos, Quaternion.identity, 1.0f);
					}

				}
				else
				{
					// エネミーがいない場合処理を強制抜け
					break;
				}
			}

			// 待ち
			yield return StartCoroutine( waitTime(hitIntervalTime) );
		}




		// Every exit from the hit loop reaches this line, so a coroutine that runs to its end
		// lowers the count exactly once.
		attackRunningCount--;



		// HitEnd
	}

//-----------------------------------------------------------------------------
	IEnumerator startZenigataAttackEnd()
	{
		// 手錠を閉める
		endWireShot();
		// The wires are closed first, and there is a short pause before the end skill runs.
		yield return StartCoroutine( waitTime(0.2f) );

		// スキル実行
		execZenigataSkill(attackEndNormalSkillName, attackEndTapSkillName);

		// After the end skill's wait, control returns to None.
		yield return StartCoroutine(waitTime(attackEndWaitTime));

		// モード変更
		ChangeZenigataAttackMode(ZenigataAttackMode.None);
	}

}
