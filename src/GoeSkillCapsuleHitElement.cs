/*
 * Each frame this gathers the colliders inside a capsule placed on this element, scaled by the
 * skill manager's scale, and fires a hit skill on each target's skill manager. Each target is hit
 * at most once until the ended-target record is cleared. CalcHitList fills id2hit and id2weak
 * through addHitCollider and AddHitDict. RunElement then walks them in SortZenletor order, and
 * hit() filters each target, picks the normal or weak-point asset and hands the payload to
 * ExecHitSkill, which runs it at once or after a delay coroutine. id2hit and id2weak are rebuilt
 * every frame, while id2end lasts until SetupElement or RepeatElement clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カプセル判定での当たり判定で攻撃を有効化するスキルエレメント2.
/// </summary>
[RequireComponent(typeof(GoeObjectTracer2))]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillCapsuleHitElement")]
public class GoeSkillCapsuleHitElement : BriterenSkillBaseElement2
{
	/// <summary>
	/// Half-width of the random offset in hit(): Y and Z each get a value from -0.5 to 0.5, and X
	/// is left unchanged.
	/// </summary>
	private const float YZ_RANDOM_LENGTH = 0.5f;	//!< 着弾位置YZ軸ランダム幅

	/// <summary>
	/// 遅延発生モード.
	/// </summary>
	public enum DelayMode
	{
		/// <summary>
		/// The hit skill runs in the same frame, and the delay fields are ignored.
		/// </summary>
		None,				//!< 遅延なし
		/// <summary>
		/// The delay is only the random hitDelayTimeMin..hitDelayTimeMax value, with no distance
		/// term.
		/// </summary>
		TimeRandom,			//!< 一定時間ランダム
		/// <summary>
		/// Adds a distance term measured from the start end of the capsule (see GetDistanceCenter).
		/// </summary>
		HitDistance,		//!< 判定との距離
		/// <summary>
		/// Adds a distance term measured from the owning battle controller's position.
		/// </summary>
		CharacterDistance,	//!< キャラクターとの距離
		/// <summary>
		/// Adds a distance term measured from hitCenter in world space.
		/// </summary>
		HitCenterDistance,	//!< 判定中心との距離
	}

	/// <summary>
	/// 判定の中心軸モード.
	/// </summary>
	public enum HitAxis
	{
		X,	//!< X軸
		Y,	//!< Y軸
		Z,	//!< Z軸
	}


	/// <summary>
	/// リンクモード.
	/// </summary>
	public NorvaLix.LinkMode		linkMode;

	/// <summary>
	/// リンクする名前.
	/// </summary>
	public string					linkNodeName;

	/// <summary>
	/// 通常ヒットスキル名.
	/// </summary>
	public string					normalHitSkillAssetName;

	/// <summary>
	/// 弱点ヒットスキル名.
	/// </summary>
	public string					weakHitSkillAssetName;

	/// <summary>
	/// 判定中心ローカル座標.
	/// </summary>
	public Vector3					hitCenter = Vector3.zero;

	/// <summary>
	/// 判定半径.
	/// </summary>
	public float					hitRadius = 3.0f;

	/// <summary>
	/// 判定高さ.
	/// </summary>
	public float					hitHeight = 5.0f;

	/// <summary>
	/// 判定の中心軸モード.
	/// </summary>
	public HitAxis					hitAxis = HitAxis.Z;

	/// <summary>
	/// 攻撃力倍率.
	/// </summary>
	public float					atkPowerRate = 1.0f;

	/// <summary>
	/// ヒットスキル生成モード.
	/// </summary>
	public NorvaLix.HitSkillPos	hitSkillPosition;

	/// <summary>
	/// 判定対象のカスタムレイヤー.
	/// </summary>
	public BriterenSkillLayerTarget		hitCustomTarget;

	/// <summary>
	/// 可視判定を視野に入れるか.
	/// </summary>
	public bool						checkNoneDrawLayer = true;

	/// <summary>
	/// 弱点判定を生成しない.
	/// </summary>
	public bool						ignoreWeekPoint;

	/// <summary>
	/// 遅延発生モード.
	/// </summary>
	[HeaderAttribute("ヒットディレイ設定")]
	public DelayMode				delayMode;

	/// <summary>
	/// 距離ディレイ係数.
	/// </summary>
	public float					distanceDelayTime;

	/// <summary>
	/// 距離最大ディレイ.
	/// </summary>
	public float					distanceDelayTimeMax = 1.0f;

	/// <summary>
	/// ヒットディレイ時間最小.
	/// </summary>
	public float					hitDelayTimeMin;

	/// <summary>
	/// ヒットディレイ時間最大.
	/// </summary>
	public float					hitDelayTimeMax;

	/// <summary>
	/// ヒット対象特性.
	/// </summary>
	[HideInInspector]
	public NorvaLix.UnitFeature	hitTargetFeature;

	/// <summary>
	/// ヒット非対象特性.
	/// </summary>
	[HideInInspector]
	public NorvaLix.UnitFeature	ignoreHitTargetFeature;

	/// <summary>
	/// 自トレーサーのスクリプト.
	/// </summary>
	[HideInInspector]
	public GoeObjectTracer2			myTracerScr;

	/// <summary>
	/// 自分にはヒットさせない.
	/// </summary>
	[SerializeField]
	private bool dontHitOwner = false;

	/// <summary>
	/// 当たり判定データ.
	/// </summary>
	protected Dictionary<int, Vector4> id2hit = new Dictionary<int, Vector4>();

	/// <summary>
	/// 弱点判定データ.
	/// </summary>
	protected Dictionary<int, Collider> id2weak = new Dictionary<int, Collider>();

	/// <summary>
	/// 終了スキル判定データ.
	/// </summary>
	protected Dictionary<int, bool> id2end = new Dictionary<int, bool>();


	/// <summary>
	/// エディタ用初期設定.
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();

		// Caches the required tracer so SetupElement can hand it the trace target.
		myTracerScr = GetComponent<GoeObjectTracer2>();

		gameObject.layer = 27;
	}


	/// <summary>
	/// ファイル名リストアップ.
	/// </summary>
	public override void GetAssetBundles(ArrayList abnames)
	{
		// Both names are listed because hit() chooses between them per target at run time.
		abnames.Add(normalHitSkillAssetName);
		abnames.Add(weakHitSkillAssetName);
	}


	/// <summary>
	/// 描画の場合のみ.
	/// </summary>
	void OnDrawGizmos()
	{
		// Blue marks an ended or idle element, yellow an active one.
		if( endFlag || IsRunning() == false ) {
			Gizmos.color = Color.blue;
		} else {
			Gizmos.color = Color.yellow;
		}

		// Uses the same scale and capsule math as CalcHitList, so the drawing matches the real
		// query.
		float skillScale = 1.0f;
		if( parentSkillManagerScr ) {
			skillScale = parentSkillManagerScr.GetSkillScale();
		}

		Vector3 movedir = transform.forward;
		Vector3 updir = transform.up;
		Vector3 rightdir = transform.right;
		// The two side axes only place the four connecting lines: for X they are up and forward,
		// for Y they are forward and right.
		if (hitAxis == HitAxis.X) {
			movedir = transform.right;
			updir = transform.up;
			rightdir = transform.forward;
		} else if (hitAxis == HitAxis.Y) {
			movedir = transform.up;
			updir = transform.forward;
			rightdir = transform.right;
		}

		float radius = hitRadius * skillScale;
		float length = Mathf.Max(hitHeight * 0.5f - hitRadius, 0.0f) * skillScale;

		Vector3 basepos = transform.TransformPoint(hitCenter);
		Vector3 startpos = basepos - movedir * length;
		Vector3 endpos = basepos + movedir * length;

		// Identity, because the points are already in world space from TransformPoint.
		Gizmos.matrix = Matrix4x4.identity;
		Gizmos.DrawWireSphere(startpos, radius);
		Gizmos.DrawWireSphere(endpos, radius);
		Gizmos.DrawLine(startpos + updir * radius, endpos + updir * radius);
		Gizmos.DrawLine(startpos - updir * radius, endpos - updir * radius);
		Gizmos.DrawLine(startpos + rightdir * radius, endpos + rightdir * radius);
		Gizmos.DrawLine(startpos - rightdir * radius, endpos - rightdir * radius);
	}


	/// <summary>
	/// Awakeの継承.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
	}


	/// <summary>
	/// 開始時基本設定.
	/// </summary>
	public override void SetupElement()
	{
		// Clearing id2end here lets every target be hit again on a new run.
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();

		// Without a skill manager, neither the tracer link nor hitCustomTarget is initialised.
		if( parentSkillManagerScr != null ) {
			if( myTracerScr && parentSkill && parentSkillManagerScr ) {
				myTracerScr.SetTraceTarget( parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, false, 0f, false );
			}
			hitCustomTarget.Init( parentSkillManagerScr.GetGameObject() );
		}
	}


	/// <summary>
	/// 毎フレーム処理.
	/// </summary>
	public override void RunElement()
	{
		// While either flag is set, the element only drops pending data and hits nothing; id2end
		// is kept, so earlier hits still count.
		if( onceFlag || recoveryFlag ) {
			id2hit.Clear();
			id2weak.Clear();
			return;
		}

		// Refills id2hit and id2weak for this frame, leaving out ids already in id2end.
		CalcHitList();

		if( id2hit.Count > 0 ) {
			// Targets are visited in the order SortZenletor returns. The first one handled for an
			// owner marks that owner's id as done, so later parts of the same owner are skipped.
			foreach( int id in SortZenletor( id2hit ) ) {
				if( !id2end.ContainsKey( id ) ) {
					// A weak collider is passed only when weak points are allowed and one was
					// recorded for this id; otherwise hit() gets null and uses the normal asset.
					if( ignoreWeekPoint == false && id2weak.ContainsKey( id ) ) {
						hit( id, id2weak[id], id2hit[id] );
					} else {
						hit( id, null, id2hit[id] );
					}
				}
				// The id is marked even when hit() returned early, so a rejected target is not
				// tried again until id2end is cleared.
				id2end[id] = true;
			}
		}

		// Per-frame data is dropped here; only id2end carries over to the next frame.
		id2hit.Clear();
		id2weak.Clear();
	}


	/// <summary>
	/// ヒットリストを作る.
	/// </summary>
	protected void CalcHitList()
	{
		Vector3 pos = myTransform.position;
		id2hit.Clear();
		id2weak.Clear();

		float skillScale = 1.0f;
		if( parentSkillManagerScr ) {
			skillScale = parentSkillManagerScr.GetSkillScale();
		}

		// The mask from GetMask decides which layers both physics queries see.
		int mask = GetMask();

		float radius = hitRadius * skillScale;
		// Half the straight part of the capsule: half the height minus the radius, clamped at
		// zero. The defaults 5 and 3 give max(2.5 - 3, 0) = 0, a plain sphere of radius 3 times
		// the scale. Height 10, radius 2 and scale 1.5 give (5 - 2) * 1.5 = 4.5, with radius 3.
		float length = Mathf.Max(hitHeight * 0.5f - hitRadius, 0.0f) * skillScale;

		Vector3 movedir = myTransform.forward;
		if (hitAxis == HitAxis.X) {
			movedir = myTransform.right;
		} else if (hitAxis == HitAxis.Y) {
			movedir = myTransform.up;
		}

		Vector3 basepos = myTransform.TransformPoint(hitCenter);

		// The sweep starts at one end and travels 2 * length along movedir, so it reaches the
		// other end; with length 0 it covers only the start sphere.
		Vector3 startpos = basepos - movedir * length;
		Collider[] cols;

		// スフィアキャスト(ステージと接触しないヒット)
		cols = Physics.OverlapSphere(startpos, radius, mask);
		if( cols != null && cols.Length > 0 ) {
			for( int i = 0; i < cols.Length; ++i ) {
				Collider col = cols[i];
				addHitCollider(col, mask);
			}
		}

		// カプセルキャスト
		RaycastHit[] hitInfos = Physics.SphereCastAll(startpos, radius, movedir, length * 2.0f, mask, QueryTriggerInteraction.Ignore);
		// The sweep ignores triggers, while the overlap query above uses the project default. A
		// collider found by both queries goes through addHitCollider twice with the same id.
		if (hitInfos != null && hitInfos.Length > 0) {
			for (int i = 0; i < hitInfos.Length; ++i) {
				Collider col = hitInfos[i].collider;
				addHitCollider(col, mask);
			}
		}
	}


	/// <summary>
	/// ヒットリストを作る.
	/// </summary>
	private void addHitCollider(Collider col, int mask)
	{
		if( col == null ) {
			return;
		}

		// 衝突集積ギミック上なら無視
		if (CheckGimmickTrigger(col)) {
			return;
		}

		// 「普通は100%ない」けど出る可能性があると言われたので処理追加
		if( col.attachedRigidbody == null ) {
			// The id below comes from the attached rigidbody's object, so a collider without one
			// cannot be keyed and is dropped.
			return;
		}

		// Every collider of one body shares this id, and the once-per-target rule works on it.
		int id = col.attachedRigidbody.gameObject.GetInstanceID();

		// マルチ用ヒット対象プレイヤー指定
		if( parentSkill.hitTargetID != 0 ) {
			// A non-zero hitTargetID restricts hits to that one id; zero means no restriction.
			if( id != parentSkill.hitTargetID ) {
				return;
			}
		}

		if( !id2end.ContainsKey( id ) ) {	// 終了判定していないか
			int layer = col.gameObject.layer;
			AddHitDict(id, col, layer, mask);
		}
	}


	/// <summary>
	/// 再実行時.
	/// </summary>
	public override void RepeatElement()
	{
		// id2end is cleared so a repeat can hit the same targets again; id2weak is rebuilt by the
		// next CalcHitList.
		id2hit.Clear();
		id2end.Clear();
	}


	/// <summary>
	/// マスクの取得
	/// </summary>
	protected virtual int GetMask()
	{
		int mask = parentSkill.GetHitLayer();
		// A custom target with useData replaces the parent skill's mask rather than adding to it.
		if (hitCustomTarget.useData) {
			mask = hitCustomTarget.GetHitLayer();
		}

		// checkNoneDrawLayer adds one fixed extra bit on top of whichever mask was chosen.
		if (checkNoneDrawLayer) {
			mask |= 524288;
		}
		return mask;
	}


	/// <summary>
	/// 派生型でヒットリストを生成.
	/// </summary>
	protected virtual void AddHitDict(int id, Collider col, int collayer, int mask)
	{
		// スキルマネージャであった場合は派生して判定
		if (collayer == 19) {
			BriterenSkillManager2 sm = GoeSkillPoolManager.Instance.GetSkillManager(id);
			// A collider on this layer counts only if its id belongs to a skill manager; otherwise
			// it is ignored.
			if (sm != null) {
				int smlayer = sm.myGameObject.layer;
				int AvatarLayer = int.MinValue;
				int EnemyLayer = 1073741824;
				// If the mask has neither the AvatarLayer nor the EnemyLayer bit, any skill
				// manager passes. Otherwise the manager's own object layer must match the paired
				// value: 31 for AvatarLayer, 30 for EnemyLayer.
				if ((mask & (AvatarLayer | EnemyLayer)) != 0)	// ダメージ対象スキルである場合
				{
					bool isHitArea = false;

					if ((mask & AvatarLayer) != 0 && smlayer == 31)
					{
						isHitArea = true;
					}

					if ((mask & EnemyLayer) != 0 && smlayer == 30)
					{
						isHitArea = true;
					}

					if( isHitArea == false ) {
						return;
					}
				}
			} else {
				return;
			}
		}
		// Every accepted collider, of any layer, goes to HitFind with this element's position and
		// hitSkillPosition to fill id2hit and id2weak.
		BriterenSkillHitElement2.HitFind(id, col, collayer, myTransform.position, hitSkillPosition, id2hit, id2weak);
	}


	/// <summary>
	/// ターゲットにヒットさせる.
	/// </summary>
	protected void hit(int id, Collider weakcol, Vector4 hitarea)
	{
		// Default hit point from the midpoints of the hit-area pairs: Y from z and w, Z from x and
		// y, X at zero. For x=1, y=3, z=0, w=2 it is (0, 1, 2).
		Vector3 att = new Vector3(0, (hitarea.z + hitarea.w) * 0.5f, (hitarea.x + hitarea.y) * 0.5f);
		float weakritu = 1.0f;

		BriterenSkillManager2 sm = GoeSkillPoolManager.Instance.GetSkillManager(id);
		if (sm == null) {
			return;
		}

		NorvaLixController2 tbc = sm.GetBattleController();
		// Each check below ends the hit without marking anything here; RunElement still marks the
		// original id afterwards.
		if (tbc.IsSkillHit() == false) {
			return;
		}
		if (!hitCustomTarget.CheckHitBattleController(tbc))
		{
			return;
		}
		if( dontHitOwner && parentBattleController != null && tbc.GetID() == parentBattleController.GetID() ) {
			return;
		}

		// Targets in these character modes are never hit.
		switch (tbc.GetNowMode()) {
			// ヒットしないキャラクターモード
			case NorvaLix.CharaMode.None:
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.RouletteWait:
				return;
		}

		// The target must have hitTargetFeature, and it is excluded by ignoreHitTargetFeature
		// unless that is None.
		if (tbc.CheckFeature(hitTargetFeature) == false) {
			return;
		}

		if (ignoreHitTargetFeature != NorvaLix.UnitFeature.None && tbc.CheckFeature(ignoreHitTargetFeature)) {
			return;
		}

		if (tbc) {
			// A target with a parent controller is redirected: the id, skill manager and weak
			// collider all switch to the parent's.
			NorvaLixController2 ownerbc = tbc.GetParentBattleController();
			if ( ownerbc ) {
				sm = ownerbc.GetSkillManager();
				id = sm.GetID();

				if( id2weak.ContainsKey( id ) ) {
					weakcol = id2weak[id];
				} else {
					weakcol = null;
				}

				// If the parent is in this frame's hit list or has already ended, this child hit
				// is dropped, so the parent is hit at most once.
				if( id2hit.ContainsKey( id ) ) {
					return;
				}

				if( id2end.ContainsKey( id ) ) {
					return;
				}
			}
		}

		// Marks the final id, which after a redirect is the parent's, so later children of that
		// parent are skipped.
		id2end[id] = true;

		if (sm) {
			NorvaLix.PartsType pt = NorvaLix.PartsType.Body;
			bool weakpoint = false;
			// The defaults are rate 1.0 and Body. A found weak point overrides both, but only
			// WeakDamagePoint switches to the weak asset.
			if (weakcol != null) {
				BriterenAvatarWeakPoint wpscr = sm.GetWeakPoint(weakcol);

				if (wpscr) {
					weakritu = wpscr.atkPowerRate;
					pt = wpscr.damagePartsTarget;
					if (wpscr.pointType == NorvaLix.PointType.WeakDamagePoint) {
						weakpoint = true;
					}
				}
			}
			string hitpath;
			if (weakpoint) {
				hitpath = weakHitSkillAssetName;
			} else {
				hitpath = normalHitSkillAssetName;
			}

			int mytopID = 0;
			if( parentSkillManagerScr ) {
				mytopID = parentSkillManagerScr.GetID();
			}

			// For example, a skill attack power of 100 with atkPowerRate 1.5 gives 150.
			float atkpower = parentSkill.GetSkillAtkPower() * atkPowerRate;
			int critical = parentSkill.GetSkillCriticalPower();
			int hitritu = parentSkill.GetSkillHitRitu();

			Vector3 hitpos = myTransform.position;
			Quaternion hitrot = myTransform.rotation;
			
			// HitColliderOrigin keeps this element's position. HitPoint uses the point on the weak
			// collider's bounds nearest this element, or att when there is no weak collider.
			switch (hitSkillPosition) {
				case NorvaLix.HitSkillPos.HitColliderOrigin:	// 当たった判定のオリジナル
					break;
				case NorvaLix.HitSkillPos.HitCharacterCenter:// 当たったキャラクターの中心位置
					if (sm.myAvatar) {
						hitpos = sm.myAvatar.GetTargetPoint();
					}
					break;
				case NorvaLix.HitSkillPos.HitPoint:// 当たった場所
					if (weakcol != null) {
						att = weakcol.ClosestPointOnBounds(myTransform.position);
					}
					hitpos = att;
					break;
			}

			// 着弾位置重なり防止
			Vector3 vrand = new Vector3(
				0,
				UnityEngine.Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH),
				UnityEngine.Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH)
			);
			hitpos += vrand;

			// The final id is passed, so NotifyHit receives the same id that was marked in id2end.
			ExecHitSkill(id, sm, hitpos, hitrot, GetTopOwnerID(), mytopID, hitpath, atkpower, parentSkill.GetSkillAtkAttribute(), pt, weakpoint, weakritu, critical, hitritu, 0, recoveryFlag);
		}
	}

	/// <summary>
	/// ヒットスキルを実行.
	/// </summary>
	protected virtual void ExecHitSkill(int id, BriterenSkillManager2 sm, Vector3 pos, Quaternion rot, int topid, int ownerid,
		string skillpath, float atk, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, bool weakDamage, float weakRitu, int critical, int hitRitu, int targetID, bool recovery)
	{
		// With no delay, the skill runs and NotifyHit fires in this frame; any other mode defers
		// both to delayHit.
		if (delayMode == DelayMode.None) {
			sm.ExecParallelAssetPoolSkill(pos, rot, topid, ownerid, skillpath, atk, atkAttribute, damageTarget, weakDamage, weakRitu, critical, hitRitu, targetID, recovery);
			parentSkill.NotifyHit(id);
		} else {
			// The random part applies in every delay mode, TimeRandom included.
			float delayTime = UnityEngine.Random.Range(hitDelayTimeMin, hitDelayTimeMax);

			if (delayMode == DelayMode.CharacterDistance
				|| delayMode == DelayMode.HitDistance
				|| delayMode == DelayMode.HitCenterDistance) {
				Vector3 centerpos = GetDistanceCenter();
				float dis = Vector3.Distance(centerpos, pos);
				// The distance term is dis * distanceDelayTime, capped at distanceDelayTimeMax.
				// For example, random 0.2, distance 4 and factor 0.1 give 0.2 + min(0.4, 1.0) =
				// 0.6 seconds.
				delayTime += Mathf.Min(Mathf.Max(dis, 0.0f) * distanceDelayTime, distanceDelayTimeMax);
			}

			// All values are captured now, so the delayed hit uses this frame's position and power
			// even if the element moves during the wait.
			StartCoroutine(delayHit(delayTime, id, sm, pos, rot, topid, ownerid, skillpath, atk, atkAttribute, damageTarget, weakDamage, weakRitu, critical, hitRitu, targetID, recovery));
		}
	}


	/// <summary>
	/// ディレイ後にヒットスキルを実行.
	/// </summary>
	IEnumerator delayHit(float delayTime, int id, BriterenSkillManager2 sm,
		Vector3 pos, Quaternion rot, int topid, int ownerid,
		string skillpath, float atk, NorvaLix.AttributeType atkAttribute, NorvaLix.PartsType damageTarget, bool weakDamage, float weakRitu, int critical, int hitRitu, int targetID, bool recovery)
	{
		yield return new WaitForSeconds(delayTime);
		// The manager is checked again after the wait; Unity's bool conversion treats a destroyed
		// object as false.
		if (sm) {
			sm.ExecParallelAssetPoolSkill(pos, rot, topid, ownerid, skillpath, atk, atkAttribute, damageTarget, weakDamage, weakRitu, critical, hitRitu, targetID, recovery);
			parentSkill.NotifyHit(id);
		}
	}


	/// <summary>
	/// ディレイ用中心位置を得る.
	/// </summary>
	private Vector3 GetDistanceCenter()
	{
		// Falls back to the world origin when CharacterDistance has no owner controller or the
		// mode has no center.
		Vector3 centerpos = Vector3.zero;
		if (delayMode == DelayMode.CharacterDistance) {
			if (parentBattleController) {
				centerpos = parentBattleController.myTransform.position;
			}
		} else if (delayMode == DelayMode.HitDistance) {
			Vector3 basepos = myTransform.TransformPoint(hitCenter);
			float skillScale = 1.0f;
			if (parentSkillManagerScr) {
				skillScale = parentSkillManagerScr.GetSkillScale();
			}
			float length = Mathf.Max(hitHeight * 0.5f - hitRadius, 0.0f) * skillScale;
			Vector3 movedir = myTransform.forward;
			if (hitAxis == HitAxis.X) {
				movedir = myTransform.right;
			} else if (hitAxis == HitAxis.Y) {
				movedir = myTransform.up;
			}
			// The same start end of the capsule that CalcHitList uses for both queries.
			centerpos = basepos - movedir * length;
		} else if (delayMode == DelayMode.HitCenterDistance) {
			centerpos = myTransform.TransformPoint(hitCenter);
		}
		return centerpos;
	}
}
