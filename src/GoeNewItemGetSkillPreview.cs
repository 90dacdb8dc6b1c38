/*
 * Shows a skill preview for a newly obtained item. Init stores the id, sets the skill name label,
 * turns on the second UI camera and asks the battle manager to start a preview inside the given
 * collider. While this component is enabled, it listens to the manager's label callback, so the
 * shown name follows each preview loop. A touch stops the preview by destroying the battle, and
 * Release turns the camera off and destroys this object.
 */
using UnityEngine;

public class GoeNewItemGetSkillPreview : MonoBehaviour {

	public UILabel SkillName					= null;

	public 	bool	PlaySkillPreviewFlag { get { return m_PlaySkillPreviewFlag; } set { m_PlaySkillPreviewFlag = value; } }

	public  BoxCollider skillPreviewScreenBox	= null;
	/// <summary>
	/// Item id saved by Init and reused by every later relabel.
	/// </summary>
	private int 		m_JobId					= 0;
	private bool		m_PlaySkillPreviewFlag	= false;
	private readonly int skillLv				= 5;

	public void Init( int itemId ) {
		m_JobId = itemId;

		// Loop index 0 labels the first pass before the manager reports any loop.
		SetSkillNameToLabel( m_JobId, 0 );

		PlaySkillPreviewFlag = true;
		GoeSceneManager.Instance.UICamera2.active = true;
		NorvaLixManager.Instance.StartSkillPreview( m_JobId, GoeDynamicStatusManager.Instance.MaxSkillLevel
			, true, 0, skillPreviewScreenBox, NorvaLix.SkillPreviewType.NEW_ITEM_GET, 0 );
	}

	public void Release() {
		GoeSceneManager.Instance.UICamera2.active = false;
		// Destroying the object triggers OnDisable, which detaches the label callback.
		Object.Destroy (gameObject);
	}

	/// <summary>
	/// ジョブIDからジョブ名を設定する
	/// </summary>
	/// <param name="jobId">ジョブID</param>
	/// <param name="previewLoopIndex">最初のループを0として、プレビューループ何回目か</param>
	private void SetSkillNameToLabel( int jobId, int previewLoopIndex ) {
		SkillName.text = GoeGenericFunction.Instance.GetSkillNamePreview( jobId, 0, previewLoopIndex );
	}

	/// <summary>
	/// バトル画面をタッチしたときに動作をポーズする
	/// </summary>
	public void TouchSkillPreviewPause() {
		// Returns without pausing when there is no battle manager or the preview has not
		// finished initializing.
		if( NorvaLixManager.Instance == null ||
			NorvaLixManager.Instance.InitSkillPreView == false ) {
			return;
		}

		PlaySkillPreviewFlag = false;
		// The flag is cleared before the battle is torn down, so PlaySkillPreviewFlag already
		// reads false.
		NorvaLixManager.Instance.DestroyBattle(true);
	}

	/// <summary>
	/// スキルプレビュー表示の際のジョブ名更新イベントを設定
	/// </summary>
	private void OnEnable() {
		NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback += OnUpdateSkillPreviewLabel;
	}

	private void OnDisable() {
		// 新アイテム画面を終了する時に、バトル画面が
		// まだ残っていればイベント登録を解除する
		if( NorvaLixManager.Instance != null ) {
			NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback -= OnUpdateSkillPreviewLabel;
		}
	}

	/// <summary>
	/// NorvaLixManagerに設定されたジョブ名更新イベントで呼ばれる
	/// </summary>
	private void OnUpdateSkillPreviewLabel( int jobId, int equipItemId, int previewLoopIndex, int skillLv ) {		
		// Relabels with the id saved by Init and the loop index from the callback, so the name
		// tracks each repeat of the preview.
		SetSkillNameToLabel( m_JobId, previewLoopIndex );
	}
}
