/*
 * Performs a sphere-shaped hit check for a skill. Each run collects colliders inside hitRadius
 * scaled by the skill scale and groups them per target through BriterenSkillHitElement2.HitFind.
 * For every target not hit before, it spawns the normal or weak-hit skill with a critical value
 * chosen by criticalMode. id2hit and id2weak hold data for a single run and are cleared before and
 * after it. id2end keeps the targets already hit across runs, so each target is hit once until
 * SetupElement or RepeatElement clears it. SetupElement also sets the tracer so the hit sphere
 * follows the linked avatar node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu ("ZenviTia/Kerihime2/Skill/BriterenSkillSphereHitElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class BriterenSkillSphereCriticalHitElement2 : BriterenSkillBaseElement2 {
	/// <summary>
	/// Half-width of the random Y and Z jitter added to each hit effect position, so each offset
	/// falls within -0.5 to 0.5.
	/// </summary>
	private const float YZ_RANDOM_LENGTH = 0.5f;
	
	
	public float hitRadius = 3f;
	public CriticalMode criticalMode;
	public int criticalValue			= 0;
	public float atkPowerRate			= 1.0f;
	
	//当たり判定をついて行く用
	public NorvaLix.LinkMode linkMode;
	public string linkNodeName;
	
	public string normalHitSkillAssetName;
	public string weakHitSkillAssetName;
	
	//当たり判定を出す場所
	public NorvaLix.HitSkillPos hitSkillPosition;
	
	[HideInInspector]
	public GoeObjectTracer2 myTracerScr = null;
	
	/// <summary>
	/// Keyed by the GameObject instance ID of the target's rigidbody. hit() averages x and y of the
	/// stored Vector4 into Z, and z and w into Y.
	/// </summary>
	private Dictionary<int,Vector4> id2hit = new Dictionary<int,Vector4> ();
	private Dictionary<int,Collider> id2weak = new Dictionary<int,Collider> ();
	private Dictionary<int,bool> id2end = new Dictionary<int,bool>();

	protected override void editorSetup ()
	{
		// ベースの編集時関数を呼ぶ
		base.editorSetup();
		
		//コンポーネントの自動設定
		myTracerScr = GetComponent<GoeObjectTracer2> ();

		gameObject.layer = 27;
	}

	//リソース取得
	public override void GetAssetBundles( System.Collections.ArrayList abnames )
	{
		// Both names are added even when one of them is empty.
		abnames.Add (normalHitSkillAssetName);
		abnames.Add (weakHitSkillAssetName);
	}

	private void OnDrawGizmos()
	{
		if (endFlag || !IsRunning()) {
			Gizmos.color = Color.blue;
		} else {
			Gizmos.color = Color.yellow;
		}

		float sc = 1;
		if (parentSkillManagerScr) {
			sc = parentSkillManagerScr.GetSkillScale();
		}

		// Draws the same scaled radius that RunElement uses.
		Gizmos.DrawWireSphere (transform.position, hitRadius*sc);
	}

	protected override void Awake(){
		base.Awake();
	}
	
	public override void SetupElement (){
		id2hit.Clear ();
		id2weak.Clear ();
		id2end.Clear ();
		
		if (myTracerScr && parentSkill && parentSkillManagerScr) {
			myTracerScr.SetTraceTarget (parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, false, 0, false);
		}
	}
	
	//要素開始処理
	public override void RunElement (){
		// In once or recovery mode nothing is hit. id2end is left untouched, so the record of
		// earlier hits survives.
		if (onceFlag || recoveryFlag) {
			id2hit.Clear ();
			id2weak.Clear ();
			return;
		}

		Vector3 center = myTransform.position;
		
		//Collider配列取得
		id2hit.Clear ();
		id2weak.Clear ();

		float sc = 1;
		if (parentSkillManagerScr) {
			sc = parentSkillManagerScr.GetSkillScale();
		}

		// This value is passed as the layer mask of OverlapSphere, so only colliders on those
		// layers are returned.
		int ignoreHitLayer	= parentSkill.GetHitLayer();

		Collider[] cols = Physics.OverlapSphere(center,hitRadius*sc,ignoreHitLayer);

		if(cols != null && cols.Length > 0){
			for(int i=0;i<cols.Length;i++){
				Collider col = cols[i];
				// Grouping by attached rigidbody makes several colliders of one character count as
				// a single target.
				int i2 = col.attachedRigidbody.gameObject.GetInstanceID();
				// A nonzero hitTargetID limits this element to that one target.
				if(parentSkill.hitTargetID != 0 && i2 != parentSkill.hitTargetID) continue;
				if(!id2end.ContainsKey(i2)){
					int layer = col.gameObject.layer;
					BriterenSkillHitElement2.HitFind(i2,col,layer,myTransform.position
						,hitSkillPosition,id2hit,id2weak);
				}
			}
		}

		if (id2hit.Count > 0) {
			// Targets are processed in the order SortZenletor returns.
			List<int> kms = SortZenletor (id2hit);
			foreach (int myid in kms) {
				if (!id2end.ContainsKey (myid)) {
					if(id2weak.ContainsKey(myid)){
						hit (myid, id2weak[myid], id2hit[myid]);
					}else{
						hit (myid, null, id2hit[myid]);
					}
				}
				// Every sorted ID is marked ended, even when hit() returned early, for example
				// because the target could not be hit or was in a waiting mode. Such a target is
				// not retried until the set is cleared.
				id2end [myid] = true;
			}
		}

		id2hit.Clear ();
		id2weak.Clear ();
	}
	
	public override void RepeatElement()
	{
		id2hit.Clear ();
		id2end.Clear ();
	}

	private void hit(int id,Collider weakcol,Vector4 hitarea) {
		//xが縦幅　yが横幅  u t ms dの順

		Vector3 point = new Vector3 (0, (hitarea.z + hitarea.w) * 0.5f, (hitarea.x + hitarea.y) * 0.5f);
		float powerRate = 1.0f;



		BriterenSkillManager2 sm = GoeSkillPoolManager.Instance.GetSkillManager (id);

		if (sm == null)
			return;
		
		NorvaLixController2 bc = sm.GetBattleController();
		
		//ヒット出来ない場合はここで処理抜け
		if(!bc.IsSkillHit())
			return;
		
		//チェック時に問題ないか
		switch (bc.GetNowMode ()) {
		// Targets in these modes are skipped, yet RunElement still marks them ended.
		case NorvaLix.CharaMode.Set:
		case NorvaLix.CharaMode.Pull:
		case NorvaLix.CharaMode.ShotWait:
		case NorvaLix.CharaMode.RouletteWait:
			return;
		default:
			break;
		}


		//サブターゲット対応
		if (bc) {
			// Redirects the hit to the parent controller's skill manager and ID. It stops if the
			// parent is also in this run's id2hit, since that entry gets its own turn, or if the
			// parent was already hit.
			NorvaLixController2 bc2 = bc.GetParentBattleController ();
			if (bc2) {
				sm = bc2.GetSkillManager ();
				id = sm.GetID ();
				if(id2weak.ContainsKey(id)){
					weakcol = id2weak [id];
				}else{
					weakcol = null;
				}
				if(id2hit.ContainsKey(id)){
					return;
				}
				if(id2end.ContainsKey(id)){
					return;
				}
			}
		}

		//ヒットフラグを立てる
		id2end [id] = true;

		if (sm) {
			
			NorvaLix.PartsType pt = NorvaLix.PartsType.Body;
			bool weakflag = false;
			
			// A weak point found through the collider replaces the power rate and the damaged
			// part. Only the WeakDamagePoint type switches to weakHitSkillAssetName.
			if (weakcol != null) {
				BriterenAvatarWeakPoint awp = sm.GetWeakPoint (weakcol);
				if (awp) {
					powerRate = awp.atkPowerRate;
					pt = awp.damagePartsTarget;
					if (awp.pointType == NorvaLix.PointType.WeakDamagePoint) {
						weakflag = true;
					}
				}
			}
			
			string skillname;
			if (weakflag) {
				skillname = weakHitSkillAssetName;
			} else {
				skillname = normalHitSkillAssetName;
			}
			
			int parentMgr = 0;
			if (parentSkillManagerScr) {
				parentMgr = parentSkillManagerScr.GetID ();
			}
			
			// 攻撃力辺りは親のを使う
			float atkpow = parentSkill.GetSkillAtkPower () * atkPowerRate;
			
			// See GetCriticalValue for how criticalMode picks this value.
			int crip = GetCriticalValue ();
			int hitritu = parentSkill.GetSkillHitRitu ();
			
			
			// 親のを使っていないのはパターンエディットを標準にする為(手打ち再生すれば察してもらえるかと・・)
			Vector3 hitpos = myTransform.position;
			Quaternion hitqua = myTransform.rotation;
			
			switch (hitSkillPosition) {
			case NorvaLix.HitSkillPos.HitColliderOrigin:
				break;
			case NorvaLix.HitSkillPos.HitCharacterCenter:
				if (sm.myAvatar) {
					hitpos = sm.myAvatar.GetTargetPoint ();
				}
				break;
			case NorvaLix.HitSkillPos.HitPoint:
				// Uses the weak collider's bounds point nearest the sphere centre. Otherwise it
				// keeps the hit-area midpoint computed at the top.
				if (weakcol != null)
					point = weakcol.ClosestPointOnBounds (myTransform.position);
				hitpos = point;
				break;	
			}
			
			Vector3 addPos = new Vector3(0
				, Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH)
				, Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH));
			
			hitpos += addPos;
			
			GameObject tg = sm.ExecParallelAssetPoolSkill (hitpos
				, hitqua
				, GetTopOwnerID ()
				, parentMgr
				, skillname
				, atkpow
				, parentSkill.GetSkillAtkAttribute ()
				, pt
				, weakflag
				, powerRate
				, crip
				, hitritu
				, 0
				, recoveryFlag);
			
			// Reports the final target ID, which is the parent's ID after a redirect.
			parentSkill.NotifyHit (id);
		}
	}
	
	
	private int GetCriticalValue()
	{
		int retValue = 0;

		switch( criticalMode )
		{
		case CriticalMode.AllwaysInvalidDeffence:
			retValue = 20000;
			break;
		case CriticalMode.Allways:
			retValue = 10000;
			break;
		case CriticalMode.Normal:
			retValue = parentSkill.GetSkillCriticalPower();
			break;
		case CriticalMode.Add:
			// Clamped to 0–10000. For example, a skill critical power of 9500 plus a criticalValue
			// of 800 gives 10300, which is clamped to 10000.
			retValue = Mathf.Clamp( parentSkill.GetSkillCriticalPower() + criticalValue, 0, 10000 );
			break;
		case CriticalMode.Zero:
			retValue = 0;
			break;
		case CriticalMode.Value:
			// A negative criticalValue, such as -5, yields 0.
			retValue = Mathf.Clamp( criticalValue, 0, 10000 );
			break;
		default:
			retValue = parentSkill.GetSkillCriticalPower();
			break;
		}
		
		return retValue;
	}
	
	public enum CriticalMode
	{
		AllwaysInvalidDeffence,
		Allways,
		Zero,
		Normal,
		Add,
		Value,
	}
}
