/*
 * Deals contact damage along the path of a traced object. SetupElement binds the GoeObjectTracer2
 * to the owner's avatar or transform and records the start position. Each RunElement call sweeps a
 * sphere from the previous position to the current one and also overlaps a sphere at the current
 * position. Candidates gathered by HitFind into id2hit and id2weak are ordered by SortZenletor and
 * passed to hit, which spawns the normal or weak hit skill on the target's skill manager. id2end
 * remembers handled targets until RepeatElement or ResetHitList clears it. Item checks use the
 * same swept span.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキル用体当たりエフェクト.
/// フレーム付きで当たったらスキルを発動する.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillMovingHitElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class BriterenSkillMovingHitElement2 : BriterenSkillBaseElement2 {
	/// <summary>当たり判定半径にスキルのスケールをかけるか.</summary>
	public enum RadiusMode {
		// スケールをかけない.
		None,
		
		// スキルのスケール.
		// スキルマネージャのスケールに追従.
		SkillScale,
		
		// モデルのスケール.
		// スキルマネージャのモデルスケールに追従.
		ModelScale,
	}

	public bool damageHit = true;			//!< ダメージ判定を行うか.
	public bool		itemHit	= true;	//!< アイテムと当たり判定を行うか.
	public float hitRadius = 3.0f;							//!< 当たり判定半径.
	public RadiusMode radiusMode = RadiusMode.SkillScale;	//!< 半径にスケールをかけるか.
	public float atkPowerRate = 1f;							//!< 攻撃力倍率.
	public NorvaLix.LinkMode linkMode;						//!< 追従するノードの取得方法.
	public string linkNodeName;								//!< リンクするノード名.
	public string normalHitSkillAssetName;					//!< ノーマルヒット時のスキル名.
	public string weakHitSkillAssetName;					//!< 弱点ヒット時のスキル名.
	public NorvaLix.HitSkillPos	hitSkillPosition;	//!< スキル発生座標の参照先.
	
	[HideInInspector]
	public GoeObjectTracer2 myTracerScr;		//!< 追従用コンポーネント.

	/// <summary>
	/// This is the position at the end of the previous processed call, and the sweep starts here.
	/// Calls that return early leave it in place, so the next sweep covers the skipped movement.
	/// </summary>
	private Vector3 oldPos;							//!< 前回フレームの座標.

	private Dictionary<int, Vector4> id2hit		//!< 今回攻撃対象.
				= new Dictionary<int, Vector4>();
	private Dictionary<int, Collider> id2weak	//!< 今回攻撃対象.
				= new Dictionary<int, Collider>();
	/// <summary>
	/// Kept across calls and cleared only by SetupElement, RepeatElement and ResetHitList.
	/// </summary>
	private Dictionary<int, bool> id2end		//!< 攻撃完了済み.
				= new Dictionary<int, bool>();
	/// <summary>
	/// While false, the next RunElement uses the current position as oldPos. The first sweep then
	/// has zero length and only the overlap test runs.
	/// </summary>
	private bool firstFrameSetup = false;					//!< 初フレームの設定は完了済み?
	


	// エディタ上でオブジェクト生成時に実行される.
	protected override void editorSetup() {
		base.editorSetup();
		
		myTracerScr = GetComponent<GoeObjectTracer2>();
		gameObject.layer = 27;	// スキル用当たり判定レイヤ.
	}

	// アセットバンドル名一覧を取得.
	// 先読み管理から呼ばれる.
	public override void GetAssetBundles(ArrayList abnames) {
		abnames.Add(normalHitSkillAssetName);
		abnames.Add(weakHitSkillAssetName);
	}

	// ギズモ表示.
	// スキルにかかわらず実行可能.
	void OnDrawGizmos() {
		if (endFlag || !IsRunning()) {	// 末で消滅予定 or 非実行中.
			Gizmos.color = Color.blue;
		} else {
			Gizmos.color = Color.yellow;
		}
		
		float rscale = GetRadiusScale();
		Gizmos.DrawWireSphere(transform.position, hitRadius * rscale);
	}
	

	protected override void Awake() {
		base.Awake();
	}


	// エフェクトの初期化時に1回だけ処理される.
	public override void SetupElement() {
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();
		
		if (myTracerScr && parentSkill && parentSkillManagerScr) {
			// トレーサのターゲットを設定.
			BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
			if (avatar != null) {
				// Tracing follows the avatar when the owner has one, and the owner's transform
				// otherwise. UpdateTracer runs once here, before oldPos is read below.
				myTracerScr.SetTraceTarget(avatar, this.myTransform, linkMode, linkNodeName, false, 0f, false);
			} else {
				// オブジェクトの場合、
				Transform myTransform = parentSkillManagerScr.myTransform;
				myTracerScr.SetTraceTarget(myTransform, this.myTransform, linkMode, linkNodeName, false, 0f, false);
			}
			myTracerScr.UpdateTracer();
		}

		firstFrameSetup = false;
		oldPos = myTransform.position;
	}


	// エフェクトの処理実行、開始時に1回だけ処理される.
	public override void RunElement() {
		// Results are cleared but oldPos is not moved, so no sweep and no item check happen on
		// these calls.
		if (onceFlag || recoveryFlag) {
			id2hit.Clear();	// 念のためリセット.
			id2weak.Clear();
			// リードしない、ポーズ解除時に時間が経過するので何もしない.
			return;
		}
		
		// ヒットストップ中なら更新しない.
		if (parentSkillManagerScr && parentSkillManagerScr.IsHitStop()) {
			// Returning before oldPos is updated means the movement made during hit stop is swept
			// on the first call after it.
			return;
		}
		
		Vector3 currentPos = myTransform.position;
		if (!firstFrameSetup) {
			oldPos = currentPos;
			firstFrameSetup = true;
		}
		
		// 移動量.
		Vector3 dir = currentPos - oldPos;
		float distance = dir.magnitude;
		
		//-------------------------------------------------
		// スケールを計算.
		float rscale = GetRadiusScale();
		
		//-------------------------------------------------
		
		if ( damageHit == true ) {
			id2hit.Clear();	// 念のためリセット.
			id2weak.Clear();
			int hit_layer = parentSkill.GetHitLayer();
			
			// Moves of 0.1 or less skip the swept cast; the overlap at the current position still
			// covers them.
			if (Mathf.Abs(distance) > 0.1f) {
				// ダメージ取得用.(前回分からスフィアキャスト)
				dir.Normalize();
				
				// Triggers are ignored in the cast. Candidates are keyed by the instance ID of the
				// hit rigidbody's GameObject, so colliders on one body share an id.
				RaycastHit[] results = Physics.SphereCastAll(oldPos, hitRadius * rscale, dir, distance, hit_layer, QueryTriggerInteraction.Ignore);
				if (results != null && results.Length > 0) {
					for (int i = 0 ; i < results.Length ; i++) {
						System.Int32 id;
						Collider col = results[i].collider;
						id = results[i].rigidbody.gameObject.GetInstanceID();
						if (id2end.ContainsKey(id)) {
							continue;
						}
						int bit = col.gameObject.layer;
						BriterenSkillHitElement2.HitFind(id, col, bit, myTransform.position, hitSkillPosition, id2hit, id2weak);
					}
				}
			}
			
			Collider[] cols = Physics.OverlapSphere(currentPos, hitRadius*rscale, hit_layer);
			if (cols != null && cols.Length > 0) {
				for (int i = 0 ; i < cols.Length ; i++) {
					System.Int32 id;
					Collider col = cols[i];
					
					// The overlap uses default trigger handling. Colliders for which
					// CheckGimmickTrigger returns true are skipped.
					if (CheckGimmickTrigger(col)) {
						continue;
					}
					
					id = col.attachedRigidbody.gameObject.GetInstanceID();
					if (id2end.ContainsKey(id)) {
						continue;
					}
					int bit = col.gameObject.layer;
					BriterenSkillHitElement2.HitFind(id, col, bit, myTransform.position, hitSkillPosition, id2hit, id2weak);
				}
			}
			
			// ヒット処理.
			if (id2hit.Count > 0) {
				// カミジョ全員に攻撃が当たるように順番を変更.
				var sorted_id = SortZenletor(id2hit);
				foreach (var id in sorted_id) {
					if (!id2end.ContainsKey(id)) {
						if (id2weak.ContainsKey (id)) {
							hit(id, id2weak[id], id2hit[id]);
						}
						else {
							hit(id, null, id2hit[id]);
						}
					}
					// Every candidate is marked ended even when hit returns early on a filter, so
					// a rejected target is not retried until id2end is cleared.
					id2end[id] = true;
				}
			}
			
			id2hit.Clear();	// リセット.
			id2weak.Clear();
		}

		// アイテムとの当たり判定.
		if (itemHit == true) {
			// Item checks run whether or not damageHit is set, over the same oldPos-to-currentPos
			// span.
			NorvaLixManager.Instance.GeneralItemHit( currentPos, oldPos, hitRadius * rscale, GetBattleController() );
		}

		oldPos = currentPos;
	}


	// スキルの疑似ループ用処理.
	// Repeatはタグ位置によって、スキル開始時点からタグ位置までの生存時間を再発行する処理.
	// 攻撃対象の再計算をするためのリセット処理.
	public override void RepeatElement() {
		id2hit.Clear();
		id2end.Clear();
	}


	// 半径のスケールを取得.
	private float GetRadiusScale() {
		// hitRadius 3 with RadiusMode.SkillScale and a skill scale of 2 gives a radius of 6.
		// RadiusMode.None, or a missing skill manager, leaves the factor at 1.
		float rscale = 1f;
		// スキルのスケールをかけるか.
		if (radiusMode == RadiusMode.SkillScale && parentSkillManagerScr) {
			rscale *= parentSkillManagerScr.GetSkillScale();
		} else if (radiusMode == RadiusMode.ModelScale && parentSkillManagerScr) {
			rscale *= parentSkillManagerScr.GetModelScale();
		}
		
		return rscale;
	}

	// 攻撃開始時の処理.
	private void hit(int id, Collider weakcol, Vector4 hitarea) {
		// Z is the mean of x and y, Y is the mean of z and w, and X is 0: (2,4,1,3) gives (0,2,3).
		// This point is only used for HitSkillPos.HitPoint.
		Vector3 hitpos = new Vector3(0f, (hitarea.z + hitarea.w) * 0.5f, (hitarea.x + hitarea.y) * 0.5f);
		
		// もし、ターゲットが設定してあるなら
		if (parentSkill.hitTargetID != 0 && id != parentSkill.hitTargetID) {
			// 発射者と対象idが違うので攻撃しない
			return;
		}
		
		float weakRate = 1f;
		BriterenSkillManager2 target_sksc = GoeSkillPoolManager.Instance.GetSkillManager(id);
		if (target_sksc == null) {
			return;
		}
		
		NorvaLixController2 target_bat = target_sksc.GetBattleController();
		if (!target_bat.IsSkillHit())
		{
			//難易度ダメージ0％時は弾を出さない
			return ;
		}
		
		// Targets in these modes are skipped. The caller has already marked them in id2end.
		switch (target_bat.GetNowMode()) {
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.RouletteWait:
			return;
		}
		
		// コイン当たり判定はトップじゃない場合があるので、その処理.
		if (target_bat) {
			// When the target has a parent battle controller, the hit moves to the top owner's
			// skill manager and id, and the weak collider is looked up under the new id. The child
			// entry is dropped if the top owner is a candidate in this pass or has already ended.
			NorvaLixController2 top_bat = target_bat.GetParentBattleController();
			if (top_bat) {
				// トップオーナーを算出し、トップのスキルとして使う.
				target_sksc = top_bat.GetSkillManager();
				id = target_sksc.GetID();
				// トップオーナーのid2weakから引く.
				if (id2weak.ContainsKey(id)) {
					weakcol = id2weak[id];
				} else {
					weakcol = null;
				}
				// 既にある処理数.
				if (id2hit.ContainsKey(id)) {
					return;
				}
				
				// 既に処理をしたので、処理を行わない
				if (id2end.ContainsKey(id)) {
					return;
				}
			}
		}
		
		// 攻撃開始した事を記録.
		id2end[id] = true;
		
		// ターゲットが味方のマネージャーを取得していたら.
		if (target_sksc) {
			// 部位ダメージ設定.
			NorvaLix.PartsType	damageParts = NorvaLix.PartsType.Body;	// 弱点以外のダメージ部位の初期値.
			bool	isWeakHit	= false;	// 弱点ヒットかどうか.
			// Without a weak collider or a matching weak point, damage goes to Body at rate 1 and
			// uses the normal hit skill.
			if (weakcol != null) {
				// 弱反応が強点ならパーツに大ダメージ
				BriterenAvatarWeakPoint element = target_sksc.GetWeakPoint(weakcol);
				if (element) {
					weakRate = element.atkPowerRate;
					damageParts = element.damagePartsTarget;
					if (element.pointType == NorvaLix.PointType.WeakDamagePoint) {
						isWeakHit = true;
					}	
				}
			}
			
			string assetName;
			if (isWeakHit) {
				assetName = weakHitSkillAssetName;
			} else {
				assetName = normalHitSkillAssetName;
			}
			
			int atkID = 0;
			if (parentSkillManagerScr) {
				atkID = parentSkillManagerScr.GetID();
			}
			
			// A skill attack power of 100 with atkPowerRate 1.5 gives 150; weakRate is passed
			// separately.
			float pow = parentSkill.GetSkillAtkPower() * atkPowerRate;
			int critl = parentSkill.GetSkillCriticalPower();
			int hitritu = parentSkill.GetSkillHitRitu();
			
			// 生成位置.
			Vector3 spawnPos = myTransform.position;
			Quaternion spawnAngle = myTransform.rotation;
			// HitColliderOrigin keeps this element's position. HitCharacterCenter uses the target
			// avatar's target point when there is an avatar. HitPoint uses the hit-area midpoint,
			// or the weak collider's closest bounds point to this element.
			switch (hitSkillPosition) {
			case NorvaLix.HitSkillPos.HitColliderOrigin:
				break;
			case NorvaLix.HitSkillPos.HitCharacterCenter:
				if (target_sksc.myAvatar) {
					spawnPos = target_sksc.myAvatar.GetTargetPoint();
				}
				break;
			case NorvaLix.HitSkillPos.HitPoint:
				if (weakcol != null) {
					hitpos = weakcol.ClosestPointOnBounds(myTransform.position);
				}
				spawnPos = hitpos;
				break;
			}
			
			// The hit skill runs on the target's skill manager, with this element's top owner and
			// the owning manager's id (0 without one) as attacker.
			GameObject res = target_sksc.ExecParallelAssetPoolSkill(
				spawnPos, spawnAngle,
				GetTopOwnerID(), atkID,
				assetName,
				pow, parentSkill.GetSkillAtkAttribute(),
				damageParts, isWeakHit, weakRate, critl, hitritu,
				0, recoveryFlag
			);

			parentSkill.NotifyHit(id);
		}
	}

	// 接触リストのリセット
	public void ResetHitList() {
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();
	}
}
