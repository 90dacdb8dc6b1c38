/*
 * Each running frame tests for items inside a sphere at this element's center point, which
 * SetupElement attaches to the skill manager's avatar through the object tracer. The gizmo draws
 * the same sphere, gray when ended or idle and white while running.
 */
using UnityEngine;

[RequireComponent (typeof(GoeObjectTracer2))]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillItemHitElement2")]
public class BriterenSkillItemHitElement2 : BriterenSkillBaseElement2 {

	//===============================================================
	// Element共通
	//===============================================================

	public NorvaLix.LinkMode linkMode;			// 付属方法
	public string linkNodeName;					// 付属ノード

	[HideInInspector]
	public GoeObjectTracer2 myTracerScr;

	public float hitRadius = 3.0f;
	public Vector3 center = Vector3.zero;

	// DebugGizmo
	void OnDrawGizmos() {
		if (endFlag || ! this.IsRunning()) {
			Gizmos.color = Color.gray;
		} else {
			Gizmos.color = Color.white;
		}

		float scl = 1;
		if (parentSkillManagerScr) {
			scl = parentSkillManagerScr.GetSkillScale ();
		}
		Gizmos.DrawWireSphere(transform.TransformPoint (center), hitRadius * scl);
	}

	protected override void editorSetup() {
		base.editorSetup();
		
		myTracerScr			= GetComponent<GoeObjectTracer2>();
		gameObject.layer	= 27;
	}

	protected override void Awake() {
		base.Awake ();
	}

	// このスキルにかかる前に呼ばれるスキル初期化ハンドル
	public override void SetupElement() {
		// All three references are needed; otherwise no trace target is set.
		if (myTracerScr && parentSkill && parentSkillManagerScr) {
			BriterenAvatar traceTran = parentSkillManagerScr.GetAvatar ();
			myTracerScr.SetTraceTarget(traceTran, myTransform, linkMode, linkNodeName, false, 0f, false);
		}
	}

	// スキル実行中毎フレーム呼ばれる
	public override void RunElement() {
		if (onceFlag || recoveryFlag)
			return;

		Vector3 hitPos = myTransform.TransformPoint (center);
		float scl = 1;
		if (parentSkillManagerScr) {
			scl = parentSkillManagerScr.GetSkillScale ();
		}
		// Passing the same point as both ends makes the test a sphere; radius 3 at scale 1.5 gives
		// 4.5.
		NorvaLixManager.Instance.GeneralItemHit (hitPos, hitPos, hitRadius * scl, this.GetBattleController ());
	}
}
