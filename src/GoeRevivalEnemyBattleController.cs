/*
 * Enemy whose revival count and value come from a per-rank table, chosen in Awake from the
 * selected stage level and applied to a revive controller. The controller is ticked every frame,
 * and its count is saved and restored under a resume key. Every normal skill sequence also
 * restarts a back-position-over-line helper from the current position, and the two notification
 * methods relay update values and completion to it. Collider hits can be turned on only in battle,
 * while turning them off always goes through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoeRevivalEnemyBattleController : GoeEnemyBattleController2 {
	[SerializeField]
	[Header("GoeRevivalEnemyBattleController")]
	List<StatusRankData>	m_StatusRankDatas = new List<StatusRankData>();

	[SerializeField]
	protected GoeBackPositionOverLine	m_BackPositionOverLine = new GoeBackPositionOverLine();

	[SerializeField]
	bool	EdgePingPongAnimation;
	[SerializeField]
	Color	EdgePingPongStartColor = Color.black;
	[SerializeField]
	Color	EdgePingPongEndColor = new UnityEngine.Color(0.705f, 0, 0, 1);
	[SerializeField]
	float	EdgePingPongColorTime = 1.0f;

	[SerializeField]
	GoeReviveController	m_ReviveController = new GoeReviveController();

	protected override void getAssetBundleNames( ArrayList assetBundleNames )
	{
		base.getAssetBundleNames( assetBundleNames );

		m_BackPositionOverLine.GetAssetBundleNames( assetBundleNames );

		assetBundleNames.AddRange(m_ReviveController.GetAssetBundleNames());
	}

	protected override void Awake() {
		base.Awake();

		// とりあえずアロー戦でもベータでもいいからステータスランクは設定しておく
		SetStatusByRank( GoeDynamicStatusManager.Instance.SelectStageLV );
	}

	protected override void Start() {
		base.Start();
		m_BackPositionOverLine.Initialize(this);

		if ( EdgePingPongAnimation ) {
			// エッジに色を付けてPingPongさせる
			SetEdgeModelColorPingPong(
				EdgePingPongStartColor,
				EdgePingPongEndColor,
				EdgePingPongColorTime);
		}
	}

	protected override void Update() {
		base.Update();
		m_ReviveController.UpdateProcess(this);
	}

	public override void SetColliderHit( bool sw ) {
		// A request to disable always reaches the base; a request to enable does so only while
		// IsBattle is true.
		if (
			!sw ||
			(sw && IsBattle()) ) {
			base.SetColliderHit( sw );
		}
	}

	// 指定したシーケンスのスキルに移行
	public override void GoNormalSkillSequence(int sequenceNo) {
		base.GoNormalSkillSequence(sequenceNo);

		// バックポジション越えのスタートし、領域内のスキルもスタートする
		m_BackPositionOverLine.SetStartPosition( myTransform.position );
		// A new helper coroutine starts on every call to this method.
		StartCoroutine(m_BackPositionOverLine.GetCoroutine());
	}

	/// <summary>
	/// 渡したランクにあったステータスに切り替える
	/// </summary>
	/// <param name="rank"></param>
	void SetStatusByRank( int rank ) {
		// For example, rank 3 reads index 2. Rank 0, or a rank past the table's end, logs a
		// warning and sets both revival parameters to 0.
		int idx = rank - 1;
		if ( idx < 0  ||
			 idx >= m_StatusRankDatas.Count ) {
			GoeLogManager.Instance.LogWarning( string.Format( "このランク({0})に適したステータスデータが見つかりません。", rank ) );
			m_ReviveController.SetParameters(0, 0);
			return;
		}
		m_ReviveController.SetParameters(m_StatusRankDatas[idx].RevivalCount, m_StatusRankDatas[idx].RevivalValue);
	}

	protected override float GetHpPercentIncludedRevivalEnemy() {
		// The HP percentage is computed by the revive controller, so remaining revivals count
		// toward it.
		return m_ReviveController.GetHpPercentIncludedRevival(this);
	}

	/// <summary>
	/// 進化遅延位置に移動しているときのUpdate
	/// </summary>
	void OnUpdateForBackPositionOverLine( float value ) {
		m_BackPositionOverLine.NotifyUpdateForITween( value );
	}
	/// <summary>
	/// 進化遅延位置に到着したとき
	/// </summary>
	void OnCompleteForBackPositionOverLine() {
		m_BackPositionOverLine.NotifyCompleteForITween();
	}

	public override void Resume(string key)
	{
		base.Resume(key);
		// Stored under the key plus "revival_count" and read back with the same key in
		// LateRecovery.
		NorvaLixResume.Instance.SetInt(key + "revival_count", m_ReviveController.CurrentRevivalCount);
	}

	public override void LateRecovery(string key)
	{
		base.LateRecovery(key);
		m_ReviveController.CurrentRevivalCount = NorvaLixResume.Instance.GetInt(key + "revival_count");
	}

	public override GoeReviveController GetReviveController()
	{
		return m_ReviveController;
	}

	// 残機によってアイテムドロップ
	public void CheckItemDropAsReviveCount( NorvaLixController2 assailant, Vector3 hitPos ) {
		checkItemDrop( assailant, hitPos, false, true );
	}

	/// <summary>
	/// [DEBUG]エディタ用 復活スキルへ強制移行
	/// </summary>
	public void GoRevivalSkillForEditor()
	{
		// These editor hooks drive the revive and back-position helpers directly, outside the
		// normal skill flow.
		m_ReviveController.GoRevivalSkill(this);
	}

	/// <summary>
	/// [DEBUG]エディタ用 バックスポジションスタート
	/// </summary>
	public void GoOverLineStartStepSkillForEditor()
	{
		m_BackPositionOverLine.StartStepSkillForEditor();
	}

	/// <summary>
	/// [DEBUG]エディタ用 バックスポジションエンド
	/// </summary>
	public void GoOverLineEndStepSkillForEditor()
	{
		m_BackPositionOverLine.EndStepSkillForEditor();
	}

	[System.Serializable]
	class StatusRankData {
		public int	RevivalCount;
		/// <summary>
		/// Defaults to 100 for each new rank entry.
		/// </summary>
		public int	RevivalValue = 100;
	}
}
