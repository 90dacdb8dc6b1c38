/*
 * Pooled skill object: the owner calls SetSkillManager and SetSkillParam, then StartSkill, which
 * resets the clock, the hit list and the layer filter, orders the elements and starts them. Each
 * frame Update advances nowTime and feeds it to every element, but only while the manager reports
 * no hit stop, so a stop stretches both endTime and intervalTime. When the end test passes, or
 * EndSkill is called, finish closes the elements, tells the manager, recycles the elements and
 * returns the object to the pool, or destroys it when no pool manager exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキル本体. Executed by a BriterenSkillManager2 (its owner), it holds the attack values it was
/// started with and runs its elements (BriterenSkillBaseElement2) in priority order, each until it
/// ends; the skill ends at endTime (or, with no endTime, when every element has ended) and goes
/// back to the object pool. intervalTime is how long the owner stays busy with it.
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/GoeSkill2")]
public class GoeSkill2 : BriterenAssetBundleCollection
{
	public enum SkillDirectionMode {
		HorizonLR,
		SkillLR_OwnerLR,
		SkillL_OwnerL,
		SkillR_OwnerR,
		Target,
	}

	// 次の行動までの時間.
	public float intervalTime = 0f;
	// スキル終了時間.
	public float endTime = 0f;
	// ヒットレイヤー.
	public bool hitEnemy = true;
	public bool hitFriend = false;
	public bool hitGimmick = true;
	// 実行者が消えたら一緒に消える.
	public bool ownerDestroyAtTheEnd = true;

	public BriterenSkillBaseElement2[] skillElements;

	[HideInInspector] public GameObject myGameObject;
	[HideInInspector] public Transform myTransform;
	[HideInInspector] public GoeObjectTracer2 myObjectTracer;
	// 0以外ならこのIDにだけ当たる.
	[HideInInspector] public int hitTargetID = 0;

	private BriterenSkillManager2 skillManager;
	private int topOwnerID;
	private int ownerID;
	private float atkPower;
	private NorvaLix.AttributeType atkAttribute;
	private NorvaLix.PartsType damageTarget = NorvaLix.PartsType.Body;
	private bool damageWeak;
	private float damageWeakRitu = 1f;
	private int criticalPower;
	private int hitRitu = 10000;
	private int targetId;
	private Transform targetNode;
	private Vector3 targetPosition;
	private BriterenSkillLayerTarget layerTarget = new BriterenSkillLayerTarget();
	private List<int> hitIDs = new List<int>();
	private BriterenSkillBaseElement2[] sortedElements;
	private float nowTime;
	private bool running;
	private bool recovery;
	private bool animationPaused;

	protected override void Awake()
	{
		base.Awake();
		myGameObject = gameObject;
		myTransform = transform;
		myObjectTracer = GetComponent<GoeObjectTracer2>();
		// An empty inspector array falls back to every element found on this object and its
		// children.
		if (skillElements == null || skillElements.Length == 0) {
			skillElements = GetComponentsInChildren<BriterenSkillBaseElement2>();
		}
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		// Asset bundle names come from the elements; destroyed entries are skipped.
		if (skillElements == null) return;
		foreach (BriterenSkillBaseElement2 el in skillElements) {
			if (el) el.GetAssetBundles(abnames);
		}
	}

	public int GetID()
	{
		// The ID follows the GameObject, so a pooled object that is reused keeps the same ID.
		return myGameObject.GetInstanceID();
	}

	public void SetSkillManager(BriterenSkillManager2 sm)
	{
		skillManager = sm;
	}

	public BriterenSkillManager2 GetSkillManager()
	{
		return skillManager;
	}

	public int GetTopOwnerID() { return topOwnerID; }
	public int GetOwnerID() { return ownerID; }

	/// <summary>
	/// 攻撃情報の設定.
	/// </summary>
	public void SetSkillParam(int topid, int ownerid, float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu, int critical, int hit, int hitTarget, bool recoveryMode)
	{
		topOwnerID = topid;
		ownerID = ownerid;
		atkPower = atk;
		atkAttribute = attribute;
		damageTarget = target;
		damageWeak = weak;
		damageWeakRitu = weakRitu;
		criticalPower = critical;
		hitRitu = hit;
		hitTargetID = hitTarget;
		recovery = recoveryMode;
	}

	public float GetSkillAtkPower() { return atkPower; }
	public void SetSkillAtkPower(float atk) { atkPower = atk; }

	// 攻撃情報を書き換える.
	public void SetSkillAtkPower(float atk, NorvaLix.AttributeType attribute, NorvaLix.PartsType target, bool weak, float weakRitu, int critical, int hit)
	{
		// Only the attack values change; the owner IDs, the single hit target and the recovery
		// mode are passed back as they are.
		SetSkillParam(topOwnerID, ownerID, atk, attribute, target, weak, weakRitu, critical, hit, hitTargetID, recovery);
	}
	public NorvaLix.AttributeType GetSkillAtkAttribute() { return atkAttribute; }
	public NorvaLix.PartsType GetSkillDamageTarget() { return damageTarget; }
	public bool GetSkillDamageWeak() { return damageWeak; }
	public float GetSkillDamageWeakRitu() { return damageWeakRitu; }
	public int GetSkillCriticalPower() { return criticalPower; }
	public int GetSkillHitRitu() { return hitRitu; }

	public void SetSkillTargetId(int id) { targetId = id; }
	public int GetSkillTargetId() { return targetId; }
	public void SetSkillTargetNode(Transform node) { targetNode = node; }
	public Transform GetSkillTargetNode() { return targetNode; }
	public void SetSkillTargetPosition(Vector3 pos) { targetPosition = pos; }
	public Vector3 GetSkillTargetPosition() { return targetPosition; }

	public int GetHitLayer()
	{
		return layerTarget.GetHitLayer();
	}

	public bool CheckHitLayer(int layer)
	{
		return layerTarget.CheckHitLayer(layer);
	}

	public void NotifyHit(int id)
	{
		// An ID is stored once, however often it is hit; the list is emptied on each StartSkill.
		if (!hitIDs.Contains(id)) hitIDs.Add(id);
	}

	public float GetNowTime()
	{
		return nowTime;
	}

	public float GetIntervalTime()
	{
		return intervalTime;
	}

	public bool IsRunning()
	{
		return running;
	}

	// 実行者がまだこのスキルで手が空かない.
	public bool IsInterval()
	{
		// After finish, running is false, so this reports false even when nowTime is still below
		// intervalTime.
		return running && nowTime < intervalTime;
	}

	/// <summary>
	/// 実行開始.
	/// </summary>
	public void StartSkill()
	{
		nowTime = 0f;
		running = true;
		animationPaused = false;
		hitIDs.Clear();
		layerTarget.hitEnemy = hitEnemy;
		layerTarget.hitFriend = hitFriend;
		layerTarget.hitGimmick = hitGimmick;
		// Layers are judged from the manager's object, or from the skill's own object when it has
		// no manager.
		layerTarget.Init(skillManager ? skillManager.myGameObject : myGameObject);

		List<BriterenSkillBaseElement2> list = new List<BriterenSkillBaseElement2>();
		if (skillElements != null) {
			foreach (BriterenSkillBaseElement2 el in skillElements) {
				if (el) list.Add(el);
			}
		}
		// 優先度の高い順(同じなら並び順).
		List<BriterenSkillBaseElement2> sorted = new List<BriterenSkillBaseElement2>();
		// Insertion walks past every element of equal or higher priority, so ties keep array
		// order: priorities 2, 5, 2 become 5, 2, 2, with the first 2 ahead of the second.
		foreach (BriterenSkillBaseElement2 el in list) {
			int i = 0;
			while (i < sorted.Count && sorted[i].GetPriority() >= el.GetPriority()) i++;
			sorted.Insert(i, el);
		}
		sortedElements = sorted.ToArray();
		foreach (BriterenSkillBaseElement2 el in sortedElements) {
			// Every element is started before any is updated, and each gets the recovery flag.
			el.StartElement(this, recovery);
		}
		// The first update runs at nowTime 0 inside StartSkill, so with endTime at 0 or below and
		// all elements already finished, the skill ends before StartSkill returns.
		updateElements();
	}

	protected override void Update()
	{
		base.Update();
		if (!running) return;
		bool stop = skillManager && skillManager.IsHitStop();
		// Pause and restart are sent only when the stop state changes, one call per element per
		// change.
		if (stop != animationPaused) {
			animationPaused = stop;
			foreach (BriterenSkillBaseElement2 el in sortedElements) {
				if (stop) el.PauseAnimation(); else el.RestartAnimation();
			}
		}
		// During a stop no time is added, so elements see a frozen clock.
		if (stop) return;
		nowTime += Time.deltaTime;
		updateElements();
	}

	private void updateElements()
	{
		// The running check lets an update that ends the skill skip the remaining elements; the
		// end test is then skipped too.
		for (int i = 0; i < sortedElements.Length && running; i++) {
			if (sortedElements[i]) sortedElements[i].UpdateElement(nowTime);
		}
		if (!running) return;
		bool end;
		// With endTime 3 the skill ends on the first frame where nowTime reaches 3, finished
		// elements or not; with endTime 0 it waits until every element reports finished, and null
		// entries count as finished.
		if (endTime > 0f) {
			end = nowTime >= endTime;
		} else {
			end = true;
			foreach (BriterenSkillBaseElement2 el in sortedElements) {
				if (el && !el.IsFinished()) { end = false; break; }
			}
		}
		if (end) finish(false);
	}

	/// <summary>
	/// 途中で終了させる.
	/// </summary>
	public void EndSkill()
	{
		// The running guard keeps finish from running twice for one start.
		if (running) finish(true);
	}

	private void finish(bool stop)
	{
		// running is cleared first, so an EndSkill made during the element calls below does
		// nothing.
		running = false;
		foreach (BriterenSkillBaseElement2 el in sortedElements) {
			if (el) el.FinishElement(stop);
		}
		if (skillManager) {
			skillManager.NotifySkillEnd(this);
		}
		foreach (BriterenSkillBaseElement2 el in sortedElements) {
			if (el) el.Recycle();
		}
		// Without a pool manager the object is destroyed instead of being returned to the pool.
		if (BriterenObjectPoolManager.Instance) {
			BriterenObjectPoolManager.Instance.DestroyPooled(myGameObject);
		} else {
			Destroy(myGameObject);
		}
	}
}
