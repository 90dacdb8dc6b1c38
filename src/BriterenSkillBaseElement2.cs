using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スキル要素の基底.
/// A skill (GoeSkill2) holds its elements and runs them in priority order. An element starts at
/// runTime seconds of the skill, is called every frame while it runs (RunElement), ends after
/// keepTime seconds or when it sets its end flag (EndElement), and starts again runCount times,
/// runIntervalTime apart (RepeatElement before each new run). A run still going when the skill
/// ends gets EndElement then, or StopElement when the skill is cut short.
/// </summary>
public class BriterenSkillBaseElement2 : BriterenAssetBundleCollection
{
	// 実行開始時間(スキル開始からの秒).
	public float runTime = 0f;
	// 実行継続時間.
	public float keepTime = 0f;
	// 実行回数.
	public int runCount = 1;
	// 繰り返し間隔.
	public float runIntervalTime = 0f;
	// 呼出順.大きいほど先に呼ばれる.
	public int priority = 0;

	[HideInInspector] public GameObject myGameObject;
	[HideInInspector] public Transform myTransform;
	[HideInInspector] public Rigidbody myRigidbody;
	[HideInInspector] public Animation myAnimation;

	// 親スキル.
	[HideInInspector] public GoeSkill2 parentSkill;
	// 親スキルを実行したスキル制御.
	[HideInInspector] public BriterenSkillManager2 parentSkillManagerScr;
	// 親スキルを実行したキャラクター.
	[HideInInspector] public NorvaLixController2 parentBattleController;

	// 復帰(リカバリー)実行中.
	protected bool recoveryFlag = false;
	// 今回の実行で二度目以降の呼び出し.
	protected bool onceFlag = false;
	// 今回の実行の終了.
	protected bool endFlag = false;
	// 衝突を使う要素.
	protected bool isCollision = false;

	private bool running = false;
	private bool finished = false;
	private int runFrameCount = 0;
	private int startedCount = 0;
	private float runStartTime = 0f;
	private float[] animationSpeeds = null;

	protected override void Awake()
	{
		base.Awake();
		myGameObject = gameObject;
		myTransform = transform;
		if (myRigidbody == null) myRigidbody = GetComponent<Rigidbody>();
		if (myAnimation == null) myAnimation = GetComponent<Animation>();
	}

	protected override void getAssetBundleNames(ArrayList abnames)
	{
		GetAssetBundles(abnames);
	}

	/// <summary>
	/// 使用するアセット名をabnamesに追加する.
	/// </summary>
	public virtual void GetAssetBundles(ArrayList abnames)
	{
	}

	public virtual int GetPriority()
	{
		return priority;
	}

	// スキル開始時.
	public virtual void SetupElement()
	{
	}

	// 実行中毎フレーム.
	public virtual void RunElement()
	{
	}

	// 繰り返し実行の開始時.
	public virtual void RepeatElement()
	{
	}

	// 実行の終了時(keepTimeが過ぎたか、終了フラグを立てた時).
	public virtual void EndElement()
	{
	}

	// スキル中断時.
	public virtual void StopElement()
	{
	}

	// プールへ戻る時.
	public virtual void Recycle()
	{
	}

	public virtual void SetEndFlag(bool flg)
	{
		endFlag = flg;
	}

	public bool GetEndFlag()
	{
		return endFlag;
	}

	public bool IsRunning()
	{
		return running;
	}

	// 今回の実行の何フレーム目か(最初の呼び出しで1).
	public int GetRunFrameCount()
	{
		return runFrameCount;
	}

	public virtual void PauseAnimation()
	{
		if (myAnimation == null) return;
		List<float> speeds = new List<float>();
		foreach (AnimationState state in myAnimation) {
			speeds.Add(state.speed);
			state.speed = 0f;
		}
		animationSpeeds = speeds.ToArray();
	}

	public virtual void RestartAnimation()
	{
		if (myAnimation == null || animationSpeeds == null) return;
		int i = 0;
		foreach (AnimationState state in myAnimation) {
			if (i < animationSpeeds.Length) state.speed = animationSpeeds[i];
			i++;
		}
		animationSpeeds = null;
	}

	public int GetTopOwnerID()
	{
		return parentSkill ? parentSkill.GetTopOwnerID() : 0;
	}

	public NorvaLixController2 GetTopOwnerBattleController()
	{
		if (GoeSkillPoolManager.Instance == null) return null;
		return GoeSkillPoolManager.Instance.GetBattleController(GetTopOwnerID());
	}

	public BriterenSkillManager2 GetTopSkillManager()
	{
		if (GoeSkillPoolManager.Instance == null) return null;
		return GoeSkillPoolManager.Instance.GetSkillManager(GetTopOwnerID());
	}

	public NorvaLixController2 GetBattleController()
	{
		if (parentBattleController) return parentBattleController;
		return parentSkillManagerScr ? parentSkillManagerScr.GetBattleController() : null;
	}

	/// <summary>
	/// ヒット対象の並べ替え: ゼンレター(打ち消し役)を先にして、全員に当たるようにする.
	/// </summary>
	protected List<int> SortZenletor(Dictionary<int, Vector4> id2hit)
	{
		List<int> first = new List<int>();
		List<int> rest = new List<int>();
		foreach (int id in id2hit.Keys) {
			NorvaLixController2 bc = GoeSkillPoolManager.Instance ? GoeSkillPoolManager.Instance.GetBattleController(id) : null;
			if (bc is BriterenZenletorPlayerBattleController2) {
				first.Add(id);
			} else {
				rest.Add(id);
			}
		}
		first.AddRange(rest);
		return first;
	}

	/// <summary>
	/// 衝突集積ギミックのトリガーならtrue(ユニットとしては扱わない).
	/// </summary>
	protected bool CheckGimmickTrigger(Collider col)
	{
		return col != null && col.GetComponent<GoeSendColliderTrigger>() != null;
	}

	/// <summary>
	/// 実行者の武器モデルを生成物のアバターに写す.
	/// </summary>
	protected void CopyOwnerWeaponModel(NorvaLixController2 bc)
	{
		NorvaLixController2 owner = GetTopOwnerBattleController();
		if (owner == null) owner = GetBattleController();
		if (bc == null || owner == null) return;
		BriterenAvatar src = owner.GetAvatar();
		BriterenAvatar dst = bc.GetAvatar();
		if (src && dst) {
			dst.CopyAvatar(src);
		}
	}

	//------------------------------------------------------------------
	// GoeSkill2から呼ばれる.
	//------------------------------------------------------------------
	public void StartElement(GoeSkill2 skill, bool recovery)
	{
		parentSkill = skill;
		parentSkillManagerScr = skill.GetSkillManager();
		parentBattleController = parentSkillManagerScr ? parentSkillManagerScr.GetBattleController() : null;
		recoveryFlag = recovery;
		running = false;
		finished = false;
		endFlag = false;
		onceFlag = false;
		runFrameCount = 0;
		startedCount = 0;
		SetupElement();
	}

	/// <summary>
	/// スキル時間nowTimeでの1フレーム分.
	/// </summary>
	public void UpdateElement(float nowTime)
	{
		if (finished) return;
		if (!running) {
			if (startedCount >= runCount) {
				finished = true;
				return;
			}
			float startTime = (startedCount == 0) ? runTime : runStartTime + runIntervalTime;
			if (nowTime < startTime) return;
			if (startedCount > 0) RepeatElement();
			startedCount++;
			running = true;
			endFlag = false;
			onceFlag = false;
			runFrameCount = 0;
			runStartTime = nowTime;
		}
		// 実行回数が0にされたら取り消し.
		if (runCount <= 0) {
			running = false;
			finished = true;
			return;
		}
		runFrameCount++;
		if (nowTime >= runStartTime + keepTime) {
			SetEndFlag(true);
		}
		RunElement();
		onceFlag = true;
		if (endFlag) {
			running = false;
			EndElement();
		}
	}

	public bool IsFinished()
	{
		return finished || (!running && startedCount >= runCount);
	}

	/// <summary>
	/// The skill ends: a run still going ends (or is stopped when the skill is cut short); a run
	/// that already ended has had its EndElement.
	/// </summary>
	public void FinishElement(bool stop)
	{
		bool wasRunning = running;
		running = false;
		finished = true;
		if (!wasRunning) return;
		if (stop) {
			StopElement();
		} else {
			EndElement();
		}
	}
}
