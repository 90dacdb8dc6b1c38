/*
 * Drives a laser beam that each frame casts rays from its own position, projected onto the x = 0
 * plane, along its forward direction with x removed. When the beam turned since the last frame,
 * extra rays sweep the angle between the two directions so targets passed over are not missed. The
 * nearest hit on a stopping layer sets the drawn length and the landing effect, and only target
 * hits up to that distance are counted. Counted targets go through HitLaser and HitFind into the
 * per-id dictionaries, and RunElement turns them into hit skills. Ids in id2end are not hit again
 * until CheckHitInterval, SetupElement or RepeatElement clears that set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkillHitLaserElement2")]
[RequireComponent(typeof(GoeObjectTracer2))]
public class GoeSkillHitLaserElement2 : BriterenSkillBaseElement2
{
	/// <summary>
	/// Used twice: as the ± range of the y and z jitter on hit positions, and, times 300, as the
	/// ray length of 150.
	/// </summary>
	const float YZ_RANDOM_LENGTH = 0.5f;

	/// <summary>
	/// Degrees of turn per extra ray in LaserRay; for example a 3 degree turn since the last frame
	/// gives 6 rays, capped by rayKeyCount.
	/// </summary>
	const float RAY_ANGLE = 0.5f;

	public enum QuiteType : int
	{
		ActiveOFF = 0,
		FadeOut,
		SlideFadeOut,
	}

	public NorvaLix.LinkMode linkMode = default(NorvaLix.LinkMode);
	public string linkNodeName = default(string);
	public float linkTime = default(float);
	public String normalHitSkillAssetName = default(String);
	public String weakHitSkillAssetName = default(String);
	public NorvaLix.HitSkillPos hitSkillPosition = default(NorvaLix.HitSkillPos);
	[SerializeField]
	private float hitInterval = default(float);
	private float lastHitCheckTime;

	[HideInInspector]
	public GoeObjectTracer2 myTracerScr;

	[SerializeField]
	bool useHitOnly;

	[SerializeField]
	GameObject dynamicEffect;

	[SerializeField]
	GameObject bone;

	[SerializeField]
	SkinnedMeshRenderer laserRenderer;

	public QuiteType quiteType;

	[SerializeField]
	bool dontLanding;

	[SerializeField]
	string landingEffectName;

	// 着弾エフェクトのズレ補正用
	[SerializeField]
	float offsetX;

	// 一時停止確認用
	bool isPause;

	// リリース時間を保持
	float unLinkTime;

	//継続中の行動スキル攻撃力を調整する場合に使います(倍率)
	public float atkPowerRate = 1.0f;
	

	/// <summary>
	/// Pending hits keyed by the GameObject instance id of the target's Rigidbody, filled by
	/// HitFind; hit() reads x and y as a z range and z and w as a y range.
	/// </summary>
	private Dictionary<int, Vector4> id2hit = new Dictionary<int, Vector4>();
	/// <summary>
	/// Weak-point collider recorded by HitFind for the same ids; a missing entry means a body hit.
	/// </summary>
	private Dictionary<int, Collider> id2weak = new Dictionary<int, Collider>();
	/// <summary>
	/// Ids already hit; HitLaser and RunElement skip them until the set is cleared.
	/// </summary>
	private Dictionary<int, bool> id2end = new Dictionary<int, bool>();

	[SerializeField]
	private float fadeTime = 1.0f;
	[SerializeField]
	private float slideLengthByFrame = 0.1f;
	[System.NonSerialized]
	public float rayKeyCount = 10.0f;

	private UnityEngine.Transform[] hitTransforms;

	[NonSerialized]
	Vector3 tempDirection = Vector3.zero;

	protected override void editorSetup()
	{
		base.editorSetup();

		this.myTracerScr = GetComponent<GoeObjectTracer2>();

		if (myRigidbody)
		{
			myRigidbody.useGravity = false;
			myRigidbody.isKinematic = true;
		}
	}

	public override void GetAssetBundles(ArrayList abnames)
	{
		abnames.Add(normalHitSkillAssetName);
		abnames.Add(weakHitSkillAssetName);
		abnames.Add(landingEffectName);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;

		// Draws the same flattened origin and direction that LaserRay casts along.
		Vector3 origin = transform.position;
		origin.x = 0f;
		Vector3 dir = transform.forward;
		dir.x = 0f;
		dir.Normalize();

		Gizmos.DrawLine(origin, origin + dir * 50f);
	}

	protected override void Awake()
	{
		base.Awake();

		if (dynamicEffect != null)
		{
			dynamicEffect.transform.parent = transform;
			dynamicEffect.SetActive(false);
		}

		if (laserRenderer != null)
		{
			// Resets alpha to 1, because ExecFadeOutLaser starts from the material's current
			// alpha.
			Color color = laserRenderer.material.GetColor("_Color");
			color.a = 1.0f;
			laserRenderer.material.SetColor("_Color", color);
		}
	}

	protected override void Update()
	{
		base.Update();

		if (myAnimation != null)
		{
			if (myAnimation.enabled)
			{
				// The first frame with the animation enabled only shows the effect and returns, so
				// casting starts on the next frame.
				if (!useHitOnly && dynamicEffect != null && !dynamicEffect.activeSelf)
				{
					dynamicEffect.SetActive(true);
					return;
				}
				if (!isPause)
				{
					LaserRay();
					CheckHitInterval();
				}
			}
			else
			{
				// Once the animation stops while the beam is still visible, the beam fades out
				// instead of casting.
				if (dynamicEffect != null && dynamicEffect.activeSelf)
				{
					FadeOutLaser();
					return;
				}
			}
		}
	}

	/// <summary>
	/// Returns 0 when there is no top owner controller, which matches none of the owner layers
	/// checked in LaserRay.
	/// </summary>
	int getOwnerLayer()
	{
		NorvaLixController2 cont = GetTopOwnerBattleController();
		if (cont == null)
		{
			return 0;
		}
		else
		{
			return cont.myGameObject.layer;
		}
	}

	/// <summary>
	/// Moves the beam bone along local -x by the given length; 0, meaning no stopping hit, becomes
	/// 100, so 12 gives -12.01 and 0 gives -100.01.
	/// </summary>
	public void SetLength(float length)
	{
		if (bone == null)
		{
			return;
		}

		if (length == 0)
		{
			length = 100;
		}

		if (length < 0)
		{
			length = 0.0f;
		}

		Vector3 lpos = bone.transform.localPosition;
		lpos.x = (length + 0.01f) * -1;
		bone.transform.localPosition = lpos;
	}

	void FadeOutLaser()
	{
		if (quiteType == QuiteType.ActiveOFF || laserRenderer == null)
		{
			dynamicEffect.SetActive(false);
			return;
		}

		// Stopping first keeps only one fade running when the fade is requested again.
		StopCoroutine("ExecFadeOutLaser");
		StartCoroutine("ExecFadeOutLaser");
	}

	IEnumerator ExecFadeOutLaser()
	{
		Color col = laserRenderer.material.color;
		// Alpha falls by this amount each frame; with fadeTime 1 that is 0.025, so full alpha
		// takes 40 frames.
		float alphaDelta = 1.0f / (40.0f * fadeTime);

		// Loop runs while alpha is above 0; the clamp leaves alpha at exactly 0, which ends the
		// loop.
		while (0.0f < col.a)
		{
			col.a -= alphaDelta;
			if (col.a < 0.0f)
			{
				col.a = 0.0f;
			}
			laserRenderer.material.color = col;

			// スライド減衰を使用する場合は線の根元も後退させる
			if (quiteType == QuiteType.SlideFadeOut)
			{
				// SlideFadeOut also pulls the bone's parent back along local x each frame, so the
				// root of the beam retreats while it fades.
				Transform root = bone.transform.parent;
				Vector3 pos = root.localPosition;
				pos.x -= slideLengthByFrame;
				bone.transform.parent.localPosition = pos;
			}

			yield return new WaitForEndOfFrame();
		}

		// Hides the beam only after alpha has reached 0.
		dynamicEffect.SetActive(false);
	}

	void LaserRay()
	{
		Collider tempHitCollider = null;
		List<RaycastHit> hitList = new List<RaycastHit>();
		List<RaycastHit> effectList = new List<RaycastHit>();

		// レーザーが何かに当たったかどうか着弾地点を確定するために使用
		bool isHit = false;
		Vector3 lastHitPos = Vector3.zero;
		float lastHitDistance = 0.0f;

		float longDistance = 0.0f;


		// Flattening x makes every ray lie in the y-z plane.
		Vector3 origin = myTransform.position;
		origin.x = 0.0f;
		Vector3 dir = myTransform.forward;
		dir.x = 0.0f;
		dir.Normalize();

		// 角度で判定回数を増やす
		int rayCount = 1;

		// rayCount is the turn angle divided by RAY_ANGLE, clamped to between 1 and rayKeyCount.
		if (tempDirection != Vector3.zero)
		{
			float leap = Vector3.Angle(tempDirection, dir);
			rayCount = Mathf.Clamp((int)(leap / RAY_ANGLE), 1, (int)rayKeyCount);
		}

		bool isExistHit = false;


		// Step of the slerp factor; with 4 rays the factors are 0.25, 0.5, 0.75 and 1, so the last
		// ray matches the current direction.
		float floatRayCount = Mathf.Clamp01(1f / rayCount);
		float rayKey = floatRayCount;

		//1フレーム前の検査場所から次のフレームで判定する場所までをrayCountの値を使ってすべて判定する
		for (int i = 0; i < rayCount; i++)
		{
			Vector3 direction = new Vector3();

			if (tempDirection == Vector3.zero || tempDirection == dir)
				direction = dir;
			else
				direction = Vector3.Slerp(tempDirection, dir, rayKey);

			RaycastHit[] hits = Physics.RaycastAll(origin, direction, YZ_RANDOM_LENGTH * 300f);

			if (hits != null)
			{
				for (int n = 0; n < hits.Length; n++)
				{
					RaycastHit hit = hits[n];

					// ギミックの開始地点はレーザーが当たる対象に含めない
					if (CheckGimmickTrigger(hit.collider))
					{
						continue;
					}
					// 当たったことがあるかどうか判定
					isExistHit = true;

					if (longDistance < hit.distance)
					{
						longDistance = hit.distance;
					}

					// For stopping layers only the nearest hit is kept; a lastHitDistance of 0
					// means nothing has stopped the beam yet.
					if (isStopedLayer(hit.collider.gameObject.layer))
					{
						isHit = true;

						// レーザーの被弾距離，着弾座標の算出 近い方を優先
						if (hit.distance < lastHitDistance || lastHitDistance == 0.0f)
						{
							lastHitDistance = hit.distance;
							lastHitPos = hit.point;

							// レーザーのエフェクトがプレイヤーが被弾するより先に壁 Trigger などに被弾して消滅
							// しないようプレイヤーの Collider の処理を最後に
							if (hit.collider.gameObject.layer == 28)
							{
								tempHitCollider = hit.collider;
							}
							else
							{
								tempHitCollider = null;
							}
						}
					}
					else
					{
						// The owner's layer decides which hit layer counts as a target; 31 also
						// collects layer 23 hits into effectList.
						int ownerLayer = getOwnerLayer();
						if (ownerLayer == 31)
						{
							if (hit.collider.gameObject.layer == 30 &&
								hitList.Contains(hit) == false)
							{
								hitList.Add(hit);
							}
							if (hit.collider.gameObject.layer == 23 &&
								hitList.Contains(hit) == false)
							{
								effectList.Add(hit);
							}
						}
						else if (ownerLayer == 29)
						{
							if (hit.collider.gameObject.layer == 30 &&
								hitList.Contains(hit) == false)
							{
								hitList.Add(hit);
							}
						}
						else if (ownerLayer == 30)
						{
							if (hit.collider.gameObject.layer == 31 &&
								hitList.Contains(hit) == false)
							{
								hitList.Add(hit);
							}
						}
					}
				}
			}

			// On the very first cast, one ray is enough and it seeds tempDirection.
			if (tempDirection == Vector3.zero)
			{
				tempDirection = direction;
				break;
			}

			rayKey = Mathf.Clamp01(rayKey + floatRayCount);
		}

		// Stores the current direction so the next frame sweeps from here.
		tempDirection = dir;

		if (dynamicEffect != null)
		{
			// 減衰軸に合わせピボット位置が先頭のメッシュ
			SetLength(lastHitDistance);
		}
		// ヒットの有無
		if (!isExistHit)
		{
			return;
		}

		//boxcast + physics.Raycast だとレーザーが貫通せず何かに当たった後にあたり判定が消滅するため
		//physics.Raycastを使って貫通するようにした
		for (int i = 0; i < hitList.Count; i++)
		{
			RaycastHit hit = hitList[i];
			// Targets beyond the nearest stop are behind the obstacle and are skipped; with no
			// stop, every target counts.
			if (lastHitDistance == 0.0f || hit.distance <= lastHitDistance)
			{
				HitLaser(hit.collider);
			}
		}

		//着弾地点にヒットパーティクルを表示
		if (isHit)
		{
			playParticle(lastHitPos);
		}

		// プレイヤーの Collider の処理を一番最後に
		if (tempHitCollider != null)
		{
			HitLaser(tempHitCollider.GetComponent<Collider>());
		}

		// Layer 23 hits get the same distance filter and call HitBullet on any coin or item
		// controller they carry.
		for (int i = 0; i < effectList.Count; i++)
		{
			RaycastHit hit = effectList[i];
			if (lastHitDistance == 0.0f || hit.distance <= lastHitDistance)
			{
				// コイン チャクラムとの当たり判定 レーザーのみ
				BriterenCoinBattleController2 coin = hit.collider.gameObject.GetComponent<BriterenCoinBattleController2>();
				if (coin != null)
				{
					coin.HitBullet(GetTopOwnerBattleController());
				}

				GoeItemBattleController2 item = hit.collider.gameObject.GetComponent<GoeItemBattleController2>();
				if (item != null)
				{
					item.HitBullet(GetTopOwnerBattleController());
				}
			}
		}

	}

	bool isStopedLayer(int layer)
	{
		// With dontLanding set nothing stops the beam, so it keeps full length, plays no landing
		// effect and every hit is sorted by owner layer.
		if (dontLanding)
		{
			return false;
		}

		bool ret = false; ;
		switch (layer)
		{
			// 障害物
			case 0:
			case 28:
				ret = true;
				break;
		}
		return ret;
	}

	void playParticle(Vector3 pos)
	{
		// Without a landing effect name nothing is spawned.
		if (string.IsNullOrEmpty(landingEffectName)) { return; }

		GameObject pcobj = BriterenPatchManager.Instance.GetAssetBundleObject(
			parentSkill.myGameObject, landingEffectName) as GameObject;
		if (pcobj)
		{
			GameObject inst = BriterenObjectPoolManager.Instance.CreatePooled(parentSkill.myGameObject, pcobj);
			if (inst)
			{
				// Shifts the effect along x by offsetX.
				inst.transform.localPosition = pos + new Vector3(offsetX, 0, 0);
			}
		}
	}

	public void HitLaser(Collider col)
	{
		int layer = col.gameObject.layer;
		//判定から弾くレイヤーならはじく
		if (parentSkill.CheckHitLayer(layer) == false)
		{
			return;
		}
		int id = col.attachedRigidbody.gameObject.GetInstanceID();

		// A hitTargetID of 0 allows any target; otherwise only that id is accepted.
		if (parentSkill.hitTargetID != 0)
		{
			if (parentSkill.hitTargetID != id)
			{
				return;
			}
		}

		if (id2end.ContainsKey(id))
		{
			return;
		}

		Vector3 origin = myTransform.position;
		origin.x = 0.0f;

		// Origin is flattened to x = 0 to match the ray origin.
		BriterenSkillHitElement2.HitFind(id, col, layer, origin, hitSkillPosition, id2hit, id2weak);
	}

	/// <summary>
	/// With hitInterval &gt; 0, clears id2end once per interval so the same targets can be hit
	/// again; at 0 or below, each target is hit once until the next setup or repeat.
	/// </summary>
	void CheckHitInterval()
	{
		if (hitInterval <= 0.0f)
		{
			return;
		}

		if (Time.time < this.lastHitCheckTime + hitInterval)
		{
			return;
		}

		this.lastHitCheckTime = Time.time;

		this.id2end.Clear();
	}

	/// <summary>
	/// Clears all hit state and makes the tracer follow the avatar using linkMode and linkNodeName.
	/// </summary>
	public override void SetupElement()
	{
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();

		if (this.myTracerScr && parentSkill && parentSkillManagerScr)
		{
			BriterenAvatar avatar = parentSkillManagerScr.GetAvatar();
			this.myTracerScr.SetTraceTarget(avatar, myTransform, linkMode, linkNodeName, false, 0f, false);
		}
	}

	public override void PauseAnimation()
	{
		base.PauseAnimation();
		isPause = true;
	}

	/// <summary>
	/// Sets every animation state's speed back to 1 without calling the base.
	/// </summary>
	public override void RestartAnimation()
	{
		isPause = false;
		if (myAnimation)
		{
			foreach (AnimationState state in myAnimation)
			{
				state.speed = 1;
			}
		}
	}

	public override void RunElement()
	{
		// Once or recovery runs drop pending hits without applying them.
		if (onceFlag || recoveryFlag)
		{
			id2hit.Clear();
			id2weak.Clear();
			return;
		}

		// Without an animation, RunElement drives the beam: run frame 1 shows it, and later frames
		// cast.
		if (myAnimation == null && dynamicEffect)
		{
			// 1フレーム目の若干のずれはアニメーションの非同期制御として仕様とする
			if (GetRunFrameCount() == 1)
			{
				dynamicEffect.SetActive(true);
				// For example, linkTime 0.5 at skill time 2.0 gives unLinkTime 2.5; a linkTime
				// near 0 gives 0, so the trace is never released.
				unLinkTime = linkTime > 0.0001f ? parentSkill.GetNowTime() + linkTime : 0.0f;
			}
			else
			{
				LaserRay();
				// Releases the trace once the skill time reaches unLinkTime.
				if (unLinkTime > 0.0001f && unLinkTime <= parentSkill.GetNowTime() && myTracerScr)
				{
					myTracerScr.ResetTrace();
				}
			}
		}

		// マイクロブレーキによるカタカタ対策 親から再度Set
		myTransform.localPosition = myTransform.localPosition;

		if (0 < id2hit.Count)
		{
			// Hits are applied in the order SortZenletor returns; every processed id is marked
			// ended even when hit() returned early.
			int[] ids = SortZenletor(id2hit).ToArray();

			foreach (int id in ids)
			{
				if (!id2end.ContainsKey(id))
				{
					if (id2weak.ContainsKey(id))
					{
						hit(id, id2weak[id], id2hit[id]);
					}
					else
					{
						hit(id, null, id2hit[id]);
					}
				}
				id2end[id] = true;
			}
		}

		// Pending hits last one run, while id2end persists across runs.
		id2hit.Clear();
		id2weak.Clear();
	}

	public override void RepeatElement()
	{
		id2hit.Clear();
		id2weak.Clear();
		id2end.Clear();
	}

	/// <summary>
	/// On end the beam fades out, and a timed link is released at once.
	/// </summary>
	public override void SetEndFlag(bool flg)
	{
		base.SetEndFlag(flg);

		if (dynamicEffect)
		{
			FadeOutLaser();
		}

		if (unLinkTime > 0.0001f && myTracerScr)
		{
			myTracerScr.ResetTrace();
		}
	}

	public override void Recycle()
	{
		base.Recycle();
	}

	private void hit(int id, Collider weakcol, Vector4 hitarea)
	{
		// Midpoint of the recorded area in the y-z plane; for example (2, 4, 1, 3) gives (0, 2,
		// 3).
		Vector3 hitPoint = new Vector3(0, (hitarea.z + hitarea.w) * 0.5f, (hitarea.x + hitarea.y) * 0.5f);

		float atkRate = 1.0f;

		//攻撃側がすでに無効になっているなら弾く
		BriterenSkillManager2 skillManager = GoeSkillPoolManager.Instance.GetSkillManager(id);
		// A target without a skill manager, one that ignores hits, or one in any of the four
		// listed modes gets nothing.
		if (skillManager == null)
		{
			return;
		}
		//ヒットを無視する状態にあるなら弾く
		NorvaLixController2 targetBattleController = skillManager.GetBattleController();
		if (targetBattleController.IsSkillHit() == false)
		{
			return;
		}
		//ここはNorvaLixControllerの性格的にやらないほうがいいのかもしれないが、
		//ココでやったほうが分かりやすいので・・・
		switch (targetBattleController.GetNowMode())
		{
			case NorvaLix.CharaMode.Set:
			case NorvaLix.CharaMode.Pull:
			case NorvaLix.CharaMode.ShotWait:
			case NorvaLix.CharaMode.RouletteWait:
				return;
		}

		// A target with a parent controller is redirected to the parent's skill manager, id and
		// weak collider; it is skipped if that id is still pending or already ended.
		if (targetBattleController)
		{
			NorvaLixController2 ownercon = targetBattleController.GetParentBattleController();
			if (ownercon)
			{
				// ownerのskillManager
				skillManager = ownercon.GetSkillManager();

				id = skillManager.GetID();

				if (id2weak.ContainsKey(id))
				{
					weakcol = id2weak[id];
				}
				else
				{
					weakcol = null;
				}

				if (id2hit.ContainsKey(id))
				{
					return;
				}

				if (id2end.ContainsKey(id))
				{
					return;
				}
			}
		}

		// Marked before spawning so that later ids redirected to the same owner in this run are
		// skipped.
		id2end[id] = true;

		if (skillManager)
		{
			NorvaLix.PartsType targetParts = NorvaLix.PartsType.Body;
			bool weakDamage = false;
			// A weak point overrides the attack rate and target part; only WeakDamagePoint selects
			// the weak hit asset.
			if (weakcol != null)
			{
				BriterenAvatarWeakPoint wp = skillManager.GetWeakPoint(weakcol);
				if (wp)
				{
					atkRate = wp.atkPowerRate;
					targetParts = wp.damagePartsTarget;
					if (wp.pointType == NorvaLix.PointType.WeakDamagePoint)
					{
						weakDamage = true;
					}
				}
			}

			string assetname;
			if (weakDamage)
			{
				assetname = weakHitSkillAssetName;
			}
			else
			{
				assetname = normalHitSkillAssetName;
			}

			int sid = 0;

			if (parentSkillManagerScr)
			{
				sid = parentSkillManagerScr.GetID();
			}

			// The skill's attack power is scaled by atkPowerRate.
			float atkpower = parentSkill.GetSkillAtkPower() * atkPowerRate;
			int criticalPower = parentSkill.GetSkillCriticalPower();
			int hitRitu = parentSkill.GetSkillHitRitu();

			Vector3 pos = myTransform.position;
			pos.x = 0;
			Quaternion rot = myTransform.rotation;
			// HitColliderOrigin keeps the laser's own position, HitCharacterCenter uses the
			// avatar's target point, and HitPoint uses the area midpoint or the weak collider's
			// closest bounds point.
			switch (hitSkillPosition)
			{
				case NorvaLix.HitSkillPos.HitColliderOrigin:
					break;
				case NorvaLix.HitSkillPos.HitCharacterCenter:
					if (skillManager.myAvatar)
					{
						pos = skillManager.myAvatar.GetTargetPoint();
					}
					break;
				case NorvaLix.HitSkillPos.HitPoint:
					if (weakcol != null)
					{
						hitPoint = calcHitPoint(weakcol);
					}

					pos = hitPoint;

					break;
			}

			pos.x = 0f;

			// Jitters y and z by up to ±0.5.
			Vector3 randomPos = new Vector3(
				0f,
				UnityEngine.Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH),
				UnityEngine.Random.Range(-YZ_RANDOM_LENGTH, YZ_RANDOM_LENGTH)
			);
			pos += randomPos;

			// 攻撃側のatkPowerを設定
			GameObject inst = skillManager.ExecParallelAssetPoolSkill(pos, rot, GetTopOwnerID(), sid, assetname,
				atkpower, parentSkill.GetSkillAtkAttribute(), targetParts, weakDamage, atkRate, criticalPower, hitRitu,
				0, recoveryFlag
				);

			parentSkill.NotifyHit(id);
		}
	}

	/// <summary>
	/// Closest point on the collider's bounds to the laser origin in the x = 0 plane.
	/// </summary>
	private Vector3 calcHitPoint(Collider col)
	{
		Vector3 p = this.myTransform.position;
		p.x = 0f;

		return col.ClosestPointOnBounds(p);
	}
}
