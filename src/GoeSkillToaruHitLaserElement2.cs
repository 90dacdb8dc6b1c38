/*
 * Drives a laser skill element: while its animation is enabled, every unpaused frame it casts a
 * fan of rays from the effect transform, cuts the beam bone at the nearest blocking hit and queues
 * the targets and coins the beam reaches. HitLaser filters each target and hands it with the
 * shared id2hit and id2weak maps to BriterenSkillHitElement2.HitFind. RunElement then turns each
 * queued ID into a hit skill through hit. id2end records IDs already hit so each target is struck
 * once until SetupElement or RepeatElement clears it. When the animation is disabled, Update fades
 * or hides the active effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillToaruHitLaserElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
[RequireComponent (typeof(Rigidbody))]
public class GoeSkillToaruHitLaserElement2 : BriterenSkillBaseElement2 {
	/// <summary>
	/// Half-width of the random Y and Z jitter that hit adds to each hit-skill position, so each
	/// axis moves by -0.5 to 0.5.
	/// </summary>
	private const float YZ_RANDOM_LENGTH = 0.5f;

	public float atkPowerRate = 1.0f;
	public NorvaLix.LinkMode linkMode;
	public float linkHoldTime = 0;
	public string linkNodeName = null;

	public Animation runAnimation;
	public Collider myCollider;
	public string normalHitSkillAssetName = null;
	public string weakHitSkillAssetName = null;
	public NorvaLix.HitSkillPos hitSkillPosition;
	
	[HideInInspector]
	public GoeObjectTracer2 myTracerScr;

	[SerializeField] private GameObject dynamicEffect;
	[SerializeField] private GameObject bone;
	[SerializeField] private SkinnedMeshRenderer laserRenderer;
	[SerializeField] private float fadeTime = 1.0f;
	[SerializeField] private float slideLengthByFrame = 0.1f;
	/// <summary>
	/// Number of rays LaserRay casts per frame; the lerp step is 1 / rayKeyCount clamped to 0..1,
	/// so 10 gives steps of 0.1.
	/// </summary>
	public float rayKeyCount = 10.0f;
	[SerializeField] private bool enableHitLayerStageCoin = true;
	private Transform[] hitTransforms;
	
	/// <summary>
	/// The Vector4 per instance ID is read by hit as two ranges: x and y give the Z midpoint, z and
	/// w give the Y midpoint.
	/// </summary>
	private Dictionary<int, Vector4> id2hit = new Dictionary<int, Vector4>();
	private Dictionary<int, Collider> id2weak = new Dictionary<int, Collider>();
	/// <summary>
	/// Holds IDs already hit in this cycle; HitLaser, RunElement and hit all skip IDs found here.
	/// </summary>
	private Dictionary<int, bool> id2end = new Dictionary<int, bool>();
	
	/// <summary>
	/// The Rigidbody is made kinematic so physics never moves the element. The animation starts
	/// disabled because Update treats myAnimation.enabled as the switch for the laser, and the
	/// collider stays off until Update turns it on.
	/// </summary>
	protected override void editorSetup() {
		base.editorSetup();
		myTracerScr = GetComponent<GoeObjectTracer2> ();
		// 物理演算無効化（子オブジェクトにrigidbodyが無いケースがあるようだ）
		if( myRigidbody )	{
			myRigidbody.useGravity = false;
			myRigidbody.isKinematic = true;
		}
		runAnimation = GetComponentInChildren<Animation>();
		if( runAnimation != null )
		{
			myAnimation = runAnimation;
			myAnimation.enabled = false;
			myAnimation.playAutomatically = false;
		}
		myCollider = GetComponentInChildren<Collider>();
		if (myCollider) {
			myCollider.enabled = false;
		}
	}
	
	public override void GetAssetBundles(ArrayList abnames) {
		abnames.Add(normalHitSkillAssetName);
		abnames.Add(weakHitSkillAssetName);
		abnames.Add (landingEffectName);
	}
	
	private void OnDrawGizmos() {
		Gizmos.matrix = Matrix4x4.identity;
	}

	/// <summary>
	/// Alpha is forced to 1 so the beam starts opaque, because ExecFadeOutLaser lowers the same
	/// material alpha.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		if(dynamicEffect != null) {
			dynamicEffect.SetActiveRecursively(false);
		}
		if (laserRenderer != null) {
			Color col = laserRenderer.material.GetColor("_Color");
			col.a = 1.0f;
			laserRenderer.material.SetColor("_Color",col);
		}

	}
	/// <summary>
	/// On the first enabled frame with an inactive effect, only the effect and collider are
	/// switched on, so rays start on the next frame. Once the animation is off, FadeOutLaser is
	/// called on every frame while the effect stays active.
	/// </summary>
	protected override void Update() {
		base.Update();
		if((myAnimation != null) && (myAnimation.enabled)) {
			if((dynamicEffect != null) && (!dynamicEffect.active)) {
				dynamicEffect.SetActiveRecursively(true);
				if (myCollider) {
					myCollider.enabled = true;
				}
			} else {
				if (!isPause) {
					LaserRay ();
				}
			}
		} else if((dynamicEffect != null) && (dynamicEffect.active)) {
			FadeOutLaser();
			if (myCollider) {
				myCollider.enabled = false;
			}
		}
	}

	/// <summary>
	/// Returns 0 when there is no top owner.
	/// </summary>
	private int getOwnerLayer() {
		NorvaLixController2 owner = GetTopOwnerBattleController();
		if( owner == null ) {
			return 0;
		}
		return owner.gameObject.layer;
	}

	/// <summary>
	/// A length of 0 means LaserRay found no blocking hit, so the beam extends to 100. With length
	/// 5 the bone x becomes -5.01; for a layer-31 owner whose CheckPowerUpSweets is true it becomes
	/// -3.75, with no 0.01 margin.
	/// </summary>
	public void SetLength(float length){
		if(bone == null){
			return;
		}

		if(length ==0.0f){
			length = 100.0f;
		}
		
		if(length<0.0f){
			length =0.0f;
		}

		Vector3 pos = bone.transform.localPosition;
		pos.x = ((-1.0f)*length) -0.01f;
		if( getOwnerLayer() == 31) {
			BriterenPlayerBattleController2 player = (BriterenPlayerBattleController2)GetTopOwnerBattleController();
			if(( player != null)&& (player.CheckPowerUpSweets())) {
				pos.x = (-1.0f)*(length*0.75f) ;
			}
		}
		bone.transform.localPosition = pos;
	}
	
	/// <summary>
	/// isFading keeps the repeated per-frame calls from Update from starting a second fade
	/// coroutine.
	/// </summary>
	private void FadeOutLaser(){
		if((quiteType==QuiteType.ActiveOFF) || (laserRenderer==null)){
			dynamicEffect.SetActiveRecursively(false);
		}else if(!isFading){
			isFading = true;
			StartCoroutine("ExecFadeOutLaser");
		}
	}

	public enum QuiteType {
		ActiveOFF,
		FadeOut,
		SlideFadeOut
	}
	public QuiteType quiteType;
	
	private bool isPause = false;
	private bool isFading = false;

	/// <summary>
	/// Alpha drops by 1 / (40 * fadeTime) each frame, so fadeTime 1 fades from 1 to 0 over 40
	/// frames, and fadeTime 0 ends after one frame. The alpha and the slid parent position are
	/// restored after hiding, so the next activation starts opaque and in place.
	/// </summary>
	IEnumerator ExecFadeOutLaser () {
		Color col = laserRenderer.material.color;
		Vector3 startPos = Vector3.zero;
		if(quiteType == QuiteType.SlideFadeOut) {
			startPos = bone.transform.parent.localPosition;
		}
		float alphaDelta = (1.0f/(40.0f*fadeTime));
		while(0.0f < col.a) {
			col.a-=alphaDelta;
			if(col.a<0.0f) {
				col.a=0.0f;
			}
			laserRenderer.material.color=col;
			if(quiteType == QuiteType.SlideFadeOut) {
				Transform p= bone.transform.parent;
				Vector3 pos=p.localPosition;
				pos.x-=slideLengthByFrame;
				bone.transform.parent.localPosition=pos;
			}
			yield return new WaitForEndOfFrame();
		}
		dynamicEffect.SetActiveRecursively(false);
		col.a = 1.0f;
		laserRenderer.material.color = col;
		if(quiteType == QuiteType.SlideFadeOut) {
			bone.transform.parent.localPosition = startPos;
		}
		isFading = false;
	}
	
	/// <summary>
	/// Each ray's direction lerps from tempDirection, which holds last frame's effect.forward,
	/// toward the current forward. With rayKeyCount 10 the weights are 0.1, 0.2 … 1.0, so a turning
	/// beam sweeps the arc in between. If rayKeyCount is 0 or less, no rays are cast, length stays
	/// 0 and the beam extends to 100.
	/// </summary>
	private void LaserRay() {
		int myLayer = getOwnerLayer();
		int layerMask = 0;
		switch(myLayer) {
			case 31:
				layerMask = layerMask | (1 << 30);
				layerMask = layerMask | (1 << 26);
				break;

			case 30:
				layerMask = layerMask | (1 << 31);
				break;
		}

		Collider weakCollider = null;

		List<RaycastHit> Newlist = new List<RaycastHit>();
		List<RaycastHit> hitCoinList = new List<RaycastHit>();

		bool hitflag = false;
		Vector3 l_pos=Vector3.zero;
		float length=0.0f;

		float maxLength = 0;
		bool isHit = false;

		// For rayKeyCount 4: Unit = 0.25, the first ray uses 0.25 and the last uses 1.0.
		float Unit = Mathf.Clamp01(1.0f / rayKeyCount);
		float hosei = Unit;

		Transform effect = dynamicEffect.transform;
		for(int i = 0; i < rayKeyCount; i++) {
			Vector3 dir = Vector3.zero;
			if ((tempDirection == Vector3.zero) || (tempDirection == myTransform.forward)) {
				dir = effect.forward;
			}else{
				dir =Vector3.Lerp(tempDirection,effect.forward,hosei);
			}
			RaycastHit[] hits = Physics.RaycastAll(effect.position, dir);
			if (hits != null) {
				for(int j=0; j<hits.Length; j++) {
					RaycastHit hit = hits[j];
					if(CheckGimmickTrigger(hit.collider)) {
						continue;
					}
					isHit = true;
					if(maxLength<hit.distance) {
						maxLength=hit.distance;
					}

					// Blocking layers set the beam length to the nearest blocking distance. Only
					// when that nearest blocker is on layer 28 is it kept as weakCollider; a
					// nearer blocker on another layer clears it again.
					if(isStopedLayer(hit.collider.gameObject.layer)) {
						hitflag = true;
						if(hit.distance < length || length==0.0f) {
							length=hit.distance;
							l_pos=hit.point;
							// "彼岸花" は当たり判定をとる対象かどうかを保持する。
							if(hit.collider.gameObject.layer == 28) {
								weakCollider = hit.collider;
							}else{
								weakCollider = null;
							}
						}
					}else{
						// Non-blocking hits pass through the beam. They are only collected here
						// and filtered by length after every ray has been cast.
						if(hit.collider.gameObject.layer == 30 && !Newlist.Contains(hit)) {
							Newlist.Add (hit);
						}
						if (enableHitLayerStageCoin) {
							// 敵に向けてレーザーが当たる範囲でコイン取得
							if (hit.collider.gameObject.layer == 23 && !hitCoinList.Exists (h => h.collider == hit.collider)) {
								hitCoinList.Add (hit);
							} 
						}
					}
				}
			}
			// 動的に反射レイ描画を実装したため tempDirection の初期化が必要になった
			if( tempDirection == Vector3.zero) {
				tempDirection = dir;// forward初期値の保存
				break;// ここの反射は無効。
			}
			else {
				hosei = Mathf.Clamp01(hosei + Unit);
			}
		}
		// Resetting here ensures the next frame's sweep starts from this frame's forward,
		// including after the first-call break.
		tempDirection = effect.forward;// 上で書き換えたのでここで再設定
		if(dynamicEffect != null) {
			SetLength(length);
		}
		// With no blocker, length stays 0 and every collected target counts; otherwise only
		// targets at or before the blocker count.
		for(int hitnum=0; hitnum<Newlist.Count; hitnum++) {
			RaycastHit hit = Newlist[hitnum];
			if(length == 0.0f || hit.distance <= length) {
				HitLaser(hit.collider);
			}
		}
		if (isHit) {
			if (hitflag) {
				playParticle(l_pos);
			}
			
			if( weakCollider != null) {
				HitLaser(weakCollider.GetComponent<Collider>());
			}
			
			// Coins use the same length cut-off. Both controller types are checked, so one
			// collider can get both HitBullet calls.
			for(int hitnum=0;hitnum<hitCoinList.Count;hitnum++) {
				RaycastHit hit = hitCoinList[hitnum];
				if(length == 0.0f || hit.distance <= length) {
					// コインにレーザーを当てると減速する
					BriterenCoinBattleController2 coinBC = hit.collider.gameObject.GetComponent<BriterenCoinBattleController2>();
					if(coinBC != null) {
						coinBC.HitBullet(GetTopOwnerBattleController());
					}
					
					GoeItemBattleController2 itemBC = hit.collider.gameObject.GetComponent<GoeItemBattleController2>();
					if(itemBC != null) {
						itemBC.HitBullet(GetTopOwnerBattleController());
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only layers 28 and 0 stop the beam; every other layer lets it pass.
	/// </summary>
	private bool isStopedLayer(int layer) {
		bool ret=false;
		switch(layer) {
			case 28 :
			case 0 : // terrain
				ret = true;
				break;
		}
		return ret;
	}
	
	private void playParticle(Vector3 pos)
	{
		if( string.IsNullOrEmpty( landingEffectName))
			return;

		// Nothing is spawned when the asset lookup yields no GameObject or the pool returns none;
		// the spawn is shifted along x by offsetX.
		Object obj = BriterenPatchManager.Instance.GetAssetBundleObject( parentSkill.myGameObject, landingEffectName);
		GameObject prefab = obj as GameObject;
		if( prefab) {
			GameObject ground = BriterenObjectPoolManager.Instance.CreatePooled( parentSkill.myGameObject, prefab);
			if( ground) {
				ground.transform.localPosition = pos + new Vector3(offsetX, 0, 0);
			}
		}
	}
	/// <summary>
	/// The ID comes from the attached Rigidbody's GameObject, so colliders sharing one Rigidbody
	/// count as one target, and the collider needs that Rigidbody. A nonzero hitTargetID limits
	/// hits to that single target.
	/// </summary>
	public void HitLaser(Collider col) {
		int toppid=col.gameObject.layer;
		if (!parentSkill.CheckHitLayer (toppid)) {
			return;
		}
		int id=col.attachedRigidbody.gameObject.GetInstanceID();
		if (parentSkill.hitTargetID != 0 && id != parentSkill.hitTargetID) {
			return;
		}
		if(id2end.ContainsKey(id)) {
			return;
		}
		BriterenSkillHitElement2.HitFind(id, col, toppid, myTransform.position, hitSkillPosition, id2hit, id2weak);
	}
	
	/// <summary>
	/// Clearing all three maps lets every target be hit again in a new run.
	/// </summary>
	public override void SetupElement() {
		isFading = false;
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();
		if (myTracerScr && parentSkill && parentSkillManagerScr) {
			myTracerScr.SetTraceTarget(parentSkillManagerScr.GetAvatar(), myTransform, linkMode, linkNodeName, false, 0.0f, false);
		}
	}
	
	public override void PauseAnimation(){
		base.PauseAnimation();
		isPause=true;
	}

	/// <summary>
	/// Resets every animation state's speed to 1 without calling the base method.
	/// </summary>
	public override void RestartAnimation(){
		isPause=false;
		if(myAnimation){
			foreach(AnimationState a in myAnimation){
				a.speed=1.0f;
			}
		}
	}


	public override void RunElement() {
		// In once or recovery mode, queued hits are discarded instead of applied.
		if(onceFlag || recoveryFlag) {
			id2hit.Clear();
			id2weak.Clear();
			return;
		}
		
		// The tracer is released once linkHoldTime has passed since runTime; values of 0.001 or
		// less keep it attached.
		if((linkHoldTime > 0.001f) && myTracerScr && parentSkillManagerScr && myTracerScr.CheckTrace()){
			float nowTime = parentSkill.GetNowTime() - runTime;
			if(nowTime >= linkHoldTime) {
				myTracerScr.ResetTrace();
			}
		}
		myTransform.localPosition = myTransform.localPosition;
		if(id2hit.Count > 0) {
			foreach(int key in SortZenletor(id2hit)) {
				if (!id2end.ContainsKey(key)) {
					if (id2weak.ContainsKey(key)) {
						hit(key, id2weak[key], id2hit[key]);
					} else {
						hit(key, null, id2hit[key]);
					}
				}
				// Each key is marked as ended even if it was skipped, so it cannot be hit again
				// until the maps are cleared.
				id2end[key] = true;
			}
		}
		id2hit.Clear();
		id2weak.Clear();
	}
	
	public override void RepeatElement() {
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();
	}

	public override void Recycle()
	{
		base.Recycle();
	}
	
	[SerializeField] private string landingEffectName;
	[SerializeField] private float offsetX = 0.0f;
	private Vector3 tempDirection = Vector3.zero;
	/// <summary>
	/// hitarea (1, 3, 0, 2) gives point (0, 1, 2). A hit is dropped when no skill manager exists
	/// for the ID, the target refuses skill hits, or it is in Set, Pull, ShotWait or RouletteWait
	/// mode.
	/// </summary>
	private void hit(int id, Collider weakcol, Vector4 hitarea) {
		Vector3 point = new Vector3(0.0f, (float)(hitarea.z + hitarea.w) * 0.5f, (float)(hitarea.x + hitarea.y) * 0.5f);
		float atkpowerrate = 1.0f;
		BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(id);
		if(skillManager == null) {
			return;
		}
		NorvaLixController2 target = skillManager.GetBattleController();
		if(target.IsSkillHit() == false) {
			return;
		}
		switch(target.GetNowMode()) {
		  case NorvaLix.CharaMode.Set:
		  case NorvaLix.CharaMode.Pull:
		  case NorvaLix.CharaMode.ShotWait:
		  case NorvaLix.CharaMode.RouletteWait:
			return;
		  default:
			break;
		}
		if (target) {
			// A hit on a child controller is redirected to its parent's ID and weak collider. It
			// is dropped when the parent is still queued in id2hit or has already been hit.
			NorvaLixController2 bc = target.GetParentBattleController();
			if (bc) {
				target = bc;
				skillManager = bc.GetSkillManager ();
				id = skillManager.GetID();
				if (this.id2weak.ContainsKey(id)) {
					weakcol = this.id2weak[id];
				} else {
					weakcol = null;
				}
				if (this.id2hit.ContainsKey(id)) {
					return;
				}
				if (this.id2end.ContainsKey(id)) {
					return;
				}
			}
		}
		this.id2end[id] = true;
		if (skillManager) {
			NorvaLix.PartsType partstype = NorvaLix.PartsType.Body;
			bool weakdmg = false;
			if (weakcol != null) {
				// A weak point supplies the part type and its own rate, which is passed separately
				// from this element's atkPowerRate. Only a WeakDamagePoint switches to the weak
				// hit asset.
				BriterenAvatarWeakPoint scr = skillManager.GetWeakPoint(weakcol);
				if (scr) {
					atkpowerrate = scr.atkPowerRate;
					partstype = scr.damagePartsTarget;
					if (scr.pointType == NorvaLix.PointType.WeakDamagePoint) {
						weakdmg = true;
					}
				}
			}
			string assetname;
			if (weakdmg) {
				assetname = this.weakHitSkillAssetName;
			} else {
				assetname = this.normalHitSkillAssetName;
			}
			int masterID = 0;
			if (parentSkillManagerScr) {
				masterID = parentSkillManagerScr.GetID();
			}
			float atkdmg = parentSkill.GetSkillAtkPower() * this.atkPowerRate;
			int criticalPower = parentSkill.GetSkillCriticalPower();
			int hitRitu = parentSkill.GetSkillHitRitu();
			Vector3 pos = myTransform.position;
			Quaternion rot = myTransform.rotation;
			
			switch (hitSkillPosition) {
				  case NorvaLix.HitSkillPos.HitColliderOrigin:
				break;
				  case NorvaLix.HitSkillPos.HitCharacterCenter:
				if (skillManager.myAvatar) {
					pos = skillManager.myAvatar.GetTargetPoint();
				}
				break;
				  // Without a weak collider, HitPoint falls back to the hitarea midpoint computed
				  // above.
				  case NorvaLix.HitSkillPos.HitPoint:
				if (weakcol != null) {
					point = weakcol.ClosestPointOnBounds(myTransform.position);
				}
				pos = point;
				break;
			}

			Vector3 offset = new Vector3(0.0f, Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH), Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH));
			pos += offset;

			GameObject obj = skillManager.ExecParallelAssetPoolSkill(pos, rot, GetTopOwnerID(), masterID, assetname
			                                                         , atkdmg, parentSkill.GetSkillAtkAttribute(), partstype
			                                                         , weakdmg, atkpowerrate, criticalPower, hitRitu
			                                                         , 0, recoveryFlag);
			parentSkill.NotifyHit(id);
		}
	}
}
