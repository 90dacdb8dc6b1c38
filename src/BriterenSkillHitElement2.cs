/*
 * Gathers per-target contacts from this element's trigger colliders during physics callbacks and
 * turns them, once per target, into spawned hit skills. OnTriggerStay filters by layer and target
 * ID and feeds HitFind, which keeps a y/z range of contact points for each rigidbody ID and,
 * separately, a weak-point collider. RunElement walks the gathered IDs, calls hit for each one not
 * yet finished, and clears the per-frame maps; id2end survives until SetupElement or
 * RepeatElement. hit checks the target's state, redirects to a parent controller when one exists,
 * picks the normal or weak asset and spawns it through the target's skill manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillHitElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class BriterenSkillHitElement2 : BriterenSkillBaseElement2
{
	private const float YZ_RANDOM_LENGTH = 0.5f;

	public NorvaLix.LinkMode linkMode;
	public string linkNodeName;
	public string normalHitSkillAssetName;
	public string weakHitSkillAssetName;

	public NorvaLix.HitSkillPos hitSkillPosition;

	public BriterenSkillLayerTarget hitCustomTarget;
	[HideInInspector]
	public NorvaLix.UnitFeature hitTargetFeature;

	[HideInInspector]
	public GoeObjectTracer2 myTracerScr = null;
	
	public Collider[] hitColliders;
	private Transform[] hitTransforms;

	private Dictionary<int, Vector4> id2hit = new Dictionary<int, Vector4>();
	private Dictionary<int, Collider> id2weak = new Dictionary<int, Collider>();
	private Dictionary<int, bool> id2end = new Dictionary<int, bool>();
	
	public float atkPowerRate = 1.0f;
	
	/// <summary>
	/// Child colliders are moved to layer 27, made triggers and disabled. Update switches them on
	/// only while the element runs.
	/// </summary>
	protected override void editorSetup()
	{
		base.editorSetup();
		myTracerScr = GetComponent<GoeObjectTracer2>();
		hitColliders = GetComponentsInChildren<Collider>();
		if (hitColliders != null) {
			foreach (Collider col in hitColliders) {
				col.gameObject.layer = 27;
				col.isTrigger = true;
				col.enabled = false;
			}
		}

		if (myRigidbody != null) {
			myRigidbody.useGravity = false;
			myRigidbody.isKinematic = true;
		}
	}
	
	public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(normalHitSkillAssetName);
		abnames.Add(weakHitSkillAssetName);
	}
			
	//***************   ギズモ　Sceneビュー上で表示される。プレハブ入力での変更での動的更新　　　************************
	private void OnDrawGizmos()
	{
		if (hitColliders != null) {
			foreach (Collider col in hitColliders) {
				Transform colTra = col.transform;
				Gizmos.matrix				   = colTra.localToWorldMatrix;
				
				if (endFlag || !IsRunning()) {
					Gizmos.color = Color.blue;
				} else {
					Gizmos.color = Color.yellow;
				}
				if (col is BoxCollider) {
					BoxCollider boxCol = col as BoxCollider;
					Gizmos.DrawWireCube(boxCol.center, boxCol.size);
				} else if (col is SphereCollider) {
					SphereCollider sphereCol = col as SphereCollider;
					Gizmos.DrawWireSphere(sphereCol.center, sphereCol.radius);
				}
			}
		}

		
		//Descript : Matrix4x4.identityがIdentityに見えるのだが、なぜかGizmos.matrix = Matrix4x4.identityが通らない時がある
		Gizmos.matrix = Matrix4x4.identity;
	}
	

	protected override void Awake()
	{
		base.Awake();

		// hitTransforms is filled in the same order as hitColliders. A null collider leaves a null
		// slot, so the indices stay aligned.
		if (hitColliders != null && hitColliders.Length > 0) {
			hitTransforms = new Transform[hitColliders.Length];

			int i = 0;
			foreach (Collider col in hitColliders) {
				if(col != null) {
					hitTransforms[i] = col.transform;
				}
				i++;
			}
		}
	}

	
	//------------------------------------------------------------------------------
	// 更新
	//------------------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();

		if (hitColliders != null) {
			bool nextFlag = IsRunning();
	
			for(int i = 0; i < hitColliders.Length; i++) {
				Collider col = hitColliders[i];
				if (col.enabled != nextFlag) {
					col.enabled = nextFlag;
				}
			}
		}
	}
	
	//------------------------------------------------------------------------------
	// 当たり判定関係
	//------------------------------------------------------------------------------
	// 判定したらそれを記録する―
	public void OnTriggerEnter(Collider col)
	{
		OnTriggerStay(col);
	}

	public void OnTriggerStay(Collider col)
	{
		int hitlayer = col.gameObject.layer;

		//GimmickBarrierに当たっていたら最優先で……
		if ( CheckGimmickTrigger(col) )
		{
			return;
		}
		
		// With useData set, the custom target's layer rules replace the parent skill's.
		if ( hitCustomTarget.useData ) {
			if (!hitCustomTarget.CheckHitLayer(hitlayer)) {
				return;
			}
		} else {
			if (!parentSkill.CheckHitLayer(hitlayer)) {
				return;
			}
		}
	
		//自分（スキル）と目標（対象）が合っていなかったら、してはならない。
		int id = col.attachedRigidbody.gameObject.GetInstanceID();
		// A nonzero hitTargetID restricts hits to that single target.
		if(parentSkill.hitTargetID != 0 && id != parentSkill.hitTargetID) { return; }

		// Targets already handled since the last setup or repeat get no further contacts.
		if (id2end.ContainsKey(id)) { return; }

		//求める！	
		HitFind(id, col, hitlayer, myTransform.position, hitSkillPosition, id2hit, id2weak);
	}
	
	public static void HitFind(int id, Collider col, int collayer, Vector3 mypos,
			NorvaLix.HitSkillPos hitSkillPos,
			Dictionary<int, Vector4> id_to_hit, Dictionary<int, Collider> id_to_weak) {

		// Layer 26 contacts only choose the weak collider. The first one seen is kept, and a later
		// one replaces it only when the avatar reports it as a WeakDamagePoint.
		if (collayer == 26) {
			if (!id_to_weak.ContainsKey(id)) {
				// 弱点ない
				id_to_weak[id] = col;
			} else {
				// 通常と弱点両方判定してたらどうするよ―
				BriterenAvatar avatar = GoeSkillPoolManager.Instance.GetAvatar(id);
				if (avatar != null) {
					BriterenAvatarWeakPoint wp = avatar.GetWeakPoint(col);
					if (wp != null && wp.pointType == NorvaLix.PointType.WeakDamagePoint) {
						id_to_weak[id] = col;
					}
				}
			}

		} else {
			Vector3 work = mypos;
	
			// The contact point is this element's position unless HitPoint mode asks for the
			// closest point on the other collider's bounds.
			if (hitSkillPos == NorvaLix.HitSkillPos.HitPoint) {
				work = col.ClosestPointOnBounds(mypos);
			}
			// x and y hold the min and max z, and z and w the min and max y, of all points for
			// this ID. For example, points (0,1,4) and then (0,3,2) give (4,4,1,1) and then
			// (2,4,1,3).
			if (id_to_hit.ContainsKey(id)) {
				Vector4 inside = id_to_hit[id];
				id_to_hit[id] = new Vector4( Mathf.Min(work.z, inside.x), Mathf.Max(work.z, inside.y),
											 Mathf.Min(work.y, inside.z), Mathf.Max(work.y, inside.w));
			} else {
				id_to_hit[id] = new Vector4(work.z, work.z, work.y, work.y);
			}
		}
	}
	
	//------------------------------------------------------------------------------
	// セットアップ
	//------------------------------------------------------------------------------
	public override void SetupElement()
	{
		// All three maps are emptied, so a reused element starts with no pending or finished
		// targets.
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();

		if (parentSkillManagerScr != null) {
			//出発点と目標点のトレース開始設定
			if (myTracerScr && parentSkill) {
				myTracerScr.SetTraceTarget(		 parentSkillManagerScr.GetAvatar(), myTransform,
						linkMode, linkNodeName, false,
						0.0f, false
				);
			}
			
			hitCustomTarget.Init(parentSkillManagerScr.GetGameObject());
		}
	}
	
	//------------------------------------------------------------------------------
	// 実行―global
	//------------------------------------------------------------------------------
	public override void RunElement()
	{
		// 多段HITがオフの場合は処理をスキップする
		if(onceFlag || recoveryFlag) 
		{
			id2hit.Clear();
			id2weak.Clear();
			return;
		}
		
		myTransform.localPosition = myTransform.localPosition;
		

		// 何か当たってたら……
		if (id2hit.Count > 0) {
			//上から処理
			foreach ( int id  in SortZenletor(id2hit) )
			{
				if (!id2end.ContainsKey(id)) {
					if (id2weak.ContainsKey(id)) {
						hit(id, id2weak[id], id2hit[id]);
					} else {
						hit(id, null, id2hit[id]);
					}
				}
				id2end[id] = true;
			}
		}

		// The per-frame maps are emptied after each run, while id2end keeps finished targets until
		// SetupElement or RepeatElement.
		id2hit.Clear();
		id2weak.Clear();
	}

	public override void RepeatElement()
	{
		// Clearing id2end lets every target be hit again on the next repetition.
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();
	}

	//------------------------------------------------------------------------------
	// 回収
	//------------------------------------------------------------------------------
	public override void Recycle()
	{
		base.Recycle();
		
		if (hitColliders != null) {
			for(int i = 0; i < hitColliders.Length; i++) {
				hitColliders[i].enabled = false;
			}
		}
	}
	
	//---------------------------------
	//hit関数
	//---------------------------------
	private void hit(int id, Collider weakcol, Vector4 hitarea)
	{
		// The midpoint of the gathered ranges, with x fixed at 0; for example, z 2..4 and y 1..3
		// give (0, 2, 3).
		Vector3 vhit = new Vector3(0, (hitarea.z + hitarea.w) * 0.5f, (hitarea.x + hitarea.y) * 0.5f);
		float wp = 1.0f;

		//キャラクタ取得
		BriterenSkillManager2 skillScr = GoeSkillPoolManager.Instance.GetSkillManager(id);	//--ref
		if(skillScr == null) { return; }
		
		//Controlスクリプト取得
		NorvaLixController2 control = skillScr.GetBattleController();	//--ref

		if (!control.IsSkillHit()) { return; }

		if (!hitCustomTarget.CheckHitBattleController(control)) { return; }
		
		switch (control.GetNowMode())
		{
			case NorvaLix.CharaMode.Set:
		    case NorvaLix.CharaMode.Pull:
		    case NorvaLix.CharaMode.ShotWait:
		    case NorvaLix.CharaMode.RouletteWait:
			return;
		}

		// 目標属性でないときは……貫通弾か？
		if (!control.CheckFeature(hitTargetFeature)) {
			return;
		}
		
		
		if (control) {
			// When the target has a parent controller, the hit moves to the parent's ID and weak
			// collider. It is skipped if that ID is still waiting in id2hit or is already
			// finished.
			NorvaLixController2 parentControl = control.GetParentBattleController();
			if (parentControl) {
				skillScr = parentControl.GetSkillManager();
				id = skillScr.GetID();
				if (id2weak.ContainsKey(id)) {
					weakcol = id2weak[id];
				} else {
					weakcol = null;
				}
				if (id2hit.ContainsKey(id)) {
					// 命中配列に入っていたらパス ★そういう場合もあるよ
					return;
				}
				if (id2end.ContainsKey(id)) {
					// ヒット済んでいたらパス ★そういう場合もあるよ
					return;
				}
			}
		}
		// Marking the ID here (the parent's ID after redirection) stops a second hit on it within
		// the same run.
		id2end[id] = true;

		if (skillScr) {
			NorvaLix.PartsType partsType = NorvaLix.PartsType.Body;
			bool isWeak = false;
			// A weak-point component on the collider supplies the damage rate, the parts type and
			// whether the weak asset is used. Without one the rate stays 1 and the part is the
			// body.
			if (weakcol != null) {
				BriterenAvatarWeakPoint wpoint = skillScr.GetWeakPoint(weakcol);
				if (wpoint) {
					wp = wpoint.atkPowerRate;
					partsType = wpoint.damagePartsTarget;
					if (wpoint.pointType == NorvaLix.PointType.WeakDamagePoint) {
						isWeak = true;
					}
				}
			}
			
			string skillAssetName;
			//通常Hit
			if (isWeak) {
				skillAssetName = weakHitSkillAssetName;
			} else {
				skillAssetName = normalHitSkillAssetName;
			}

			// rootスキルの管理者ID
			int myMasterID = 0; 
			if (parentSkillManagerScr) {
				myMasterID = parentSkillManagerScr.GetID();
			}
			
			// スキルの攻撃力を求める
			float AtkPower   = parentSkill.GetSkillAtkPower() * atkPowerRate;		// スキル攻撃力
			int SkillCriticalPower = parentSkill.GetSkillCriticalPower();	//強撃値(スキル)
			int SkillHitRitu = parentSkill.GetSkillHitRitu();				//命中補正(スキル)

			Vector3 ppos = myTransform.position;
			Quaternion pquat = myTransform.rotation;
			// HitColliderOrigin keeps this element's position. HitCharacterCenter uses the target
			// avatar's target point. HitPoint uses the weak collider's closest point, or else the
			// range midpoint.
			switch (hitSkillPosition) {
			case NorvaLix.HitSkillPos.HitColliderOrigin:
				break;
			case NorvaLix.HitSkillPos.HitCharacterCenter:
				if (skillScr.myAvatar) {
					ppos = skillScr.myAvatar.GetTargetPoint();
				}
				break;
			case NorvaLix.HitSkillPos.HitPoint:
				if (weakcol != null) {
					vhit = weakcol.ClosestPointOnBounds(myTransform.position);
				}
				ppos = vhit;
				break;
			}
			// Y and z each get a random offset within ±0.5.
			Vector3 randomZ = new Vector3(0, Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH), Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH));
			ppos = ppos + randomZ;
			
			// The hit skill is spawned through the target's skill manager with this element's
			// rotation, and then the parent skill is told which ID was hit.
			GameObject go = skillScr.ExecParallelAssetPoolSkill(
					ppos, pquat, GetTopOwnerID(), myMasterID,
					skillAssetName, 
					AtkPower,
					parentSkill.GetSkillAtkAttribute(),	
					partsType, isWeak, wp, SkillCriticalPower, SkillHitRitu, 0, recoveryFlag
			);
			
			parentSkill.NotifyHit(id);
		}
	}
}
