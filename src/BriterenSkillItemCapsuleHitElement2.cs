/*
 * Each running frame tests for items inside a capsule around this element, which SetupElement
 * attaches to the skill manager's avatar through the object tracer. The capsule runs along local
 * forward from the center point, with both its half-length and its radius multiplied by the skill
 * scale, and the gizmo draws the same shape.
 */
using UnityEngine;

[RequireComponent (typeof(GoeObjectTracer2))]
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillItemCapsuleHitElement2")]
public class BriterenSkillItemCapsuleHitElement2 : BriterenSkillBaseElement2 {

	//===============================================================
	// Element共通
	//===============================================================

	public NorvaLix.LinkMode linkMode;			// 付属方法
	public string linkNodeName;					// 付属ノード

	[HideInInspector]
	public GoeObjectTracer2 myTracerScr;

	public float hitRadius = 3.0f;
	public Vector3 center = Vector3.zero;
	public float hitLength = 5f;

	// DebugGizmo
	void OnDrawGizmos() {
		// Gray when ended or not running, white while active.
		if (endFlag || ! this.IsRunning()) {
			Gizmos.color = Color.gray;
		} else {
			Gizmos.color = Color.white;
		}

		float scl = 1;
		if (parentSkillManagerScr) {
			scl = parentSkillManagerScr.GetSkillScale ();
		}
		BriterenGismo.DrawWireCapsule(this.transform, center, hitLength * scl, hitRadius * scl);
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
		if (myTracerScr && parentSkill && parentSkillManagerScr) {
			BriterenAvatar traceTran = parentSkillManagerScr.GetAvatar ();
			myTracerScr.SetTraceTarget(traceTran, myTransform, linkMode, linkNodeName, false, 0f, false);
		}
	}

	// スキル実行中毎フレーム呼ばれる
	public override void RunElement() {
		if (onceFlag || recoveryFlag)
			return;

		float scl = 1;
		if (parentSkillManagerScr) {
			scl = parentSkillManagerScr.GetSkillScale ();
		}

		Vector3 hitPos = myTransform.TransformPoint (center);
		Vector3 fw = myTransform.forward;
		// hitLength is a half-length: with 5 and scale 2 the segment spans 10 units each side of
		// the center, 20 in all, with radius 6 at the default hitRadius 3.
		Vector3 p0 = hitPos - fw * (hitLength * scl);
		Vector3 p1 = hitPos + fw * (hitLength * scl);
		float hitrad = hitRadius * scl;

		NorvaLixManager.Instance.GeneralItemHit(p0, p1, hitrad, this.GetBattleController());
	}
}
