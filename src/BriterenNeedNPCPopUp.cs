/// <summary>
/// Shows a popup saying the selected stage needs a particular NPC, with stage event text and icons
/// for the player and four party members. Awake hides it at start. A caller shows it with
/// EnabledNeedNPCPopUp, then SetUp fills it in and slides it in with the tween. The OK button
/// checks whether the player owns the required NPC. If not, an error dialog closes the popup back
/// to stage selection; if so, it moves the stage controller to the coin or backer phase. Cancel and
/// the error path share CloseNeedPopUp, which reverses the tween and then hides everything.
/// </summary>
public class BriterenNeedNPCPopUp : UnityEngine.MonoBehaviour {
	/// <summary>
	/// ポップアップ
	/// </summary>

public UILabel InfoLabel;
	/// <summary>
	/// NPC名
	/// </summary>

public UILabel NPCLabel;
	/// <summary>
	/// キャラアイコン
	/// </summary>

public NorvaLixRouletteIcon[] CharaIcon;
	/// <summary>
	/// ポップアップ
	/// </summary>

public UIPanel[] Panel;
	/// <summary>
	/// キャラアイコン
	/// </summary>

public UnityEngine.BoxCollider[] bCollider;
	/// <summary>
	/// ステージ選択
	/// </summary>

public GoeStageSelectManager sManager;
	/// <summary>
	/// ポップアップ
	/// </summary>

public TweenPosition tPosition;
    /// <summary>
    /// 初期化処理
    /// </summary>

private void Awake() => DisabledNeedNPCPopUp();
    /// <summary>
    /// ポップアップ有効
    /// </summary>

public void EnabledNeedNPCPopUp() {
		// ゲームオブジェクト
		this.gameObject.SetActiveRecursively(true);
		// 当たり判定
		for ( int fCnt = 0; fCnt < this.bCollider.Length; fCnt++ ) {
			this.bCollider[fCnt].enabled = true;
		}
		// パネル
		for ( int lCnt = 0; lCnt < this.Panel.Length; lCnt++ ) {
			this.Panel[lCnt].enabled = true;
		}
		// キャラアイコン
		for ( int kCnt = 0; kCnt < this.CharaIcon.Length; kCnt++ ) {
			// Icons are re-activated one by one because DisabledNeedNPCPopUp deactivates them on
			// their own, before the root object.
			this.CharaIcon[kCnt].gameObject.SetActiveRecursively(true);
		}
	}
    /// <summary>
    /// ポップアップ無効
    /// </summary>

public void DisabledNeedNPCPopUp() {
		// 当たり判定
		for ( int fCnt = 0; fCnt < this.bCollider.Length; fCnt++ ) {
			this.bCollider[fCnt].enabled = false;
		}
		// パネル
		for ( int lCnt = 0; lCnt < this.Panel.Length; lCnt++ ) {
			this.Panel[lCnt].enabled = false;
		}
		// キャラアイコン
		for ( int kCnt = 0; kCnt < this.CharaIcon.Length; kCnt++ ) {
			this.CharaIcon[kCnt].gameObject.SetActiveRecursively(false);
		}
		// ゲームオブジェクト
		this.gameObject.SetActiveRecursively(false);
	}
    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="_npc">NPC ID</param>

public void SetUp( int _npc ) {
		// The NPC name text ID is the NPC ID plus 100, so NPC 5 reads text 105.
		string _npcName = GoeDataTableManager.Instance.GetText(_npc + 100);
		// The name is wrapped in an NGUI colour tag ([ff9600]…[-]) and put in place of %s.
		this.NPCLabel.text = GoeDataTableManager.Instance.GetText(2002075).Replace("%s", "[ff9600]" + _npcName + "[-]");
		GoeTableData _tStageData = GoeDataTableManager.Instance.GetTableData("stagedatas");
		int selectStageId = GoeDynamicStatusManager.Instance.SelectStageID;
		// Cleared first so that text from an earlier SetUp does not remain, and a stage missing
		// from stagedatas shows an empty label.
		this.InfoLabel.text = string.Empty;
		if ( _tStageData.ContainsId(selectStageId) ) {
			int text_id = _tStageData.GetIntFromId(selectStageId, "event_stage_text");
			this.InfoLabel.text = GoeDataTableManager.Instance.GetText(text_id);
		}
		System.Collections.ArrayList stageEventData = GoeDynamicStatusManager.Instance.StageEventData;
		// Only the first event of type 4 for the selected stage is used; the break stops the
		// search after it has been added.
		foreach ( System.Collections.Hashtable obj in stageEventData ) {
			int stageId = (int)obj["stage_id"];
			int eventType = (int)obj["event_type"];
			if ( stageId == GoeDynamicStatusManager.Instance.SelectStageID && eventType == 4 ) {
				int limitTime = (int)obj["time_limit"];
				// Defaults to 60 when the event has no event_playtime key.
				int num =60;
				if ( obj.ContainsKey("event_playtime") ) {
					num = (int)obj["event_playtime"];
				}
				string text = GoeDataTableManager.Instance.GetText(2002105);
				// For example, time_limit 30 with no event_playtime turns %d0 into 30 and %d1 into
				// 60, added below the stage text.
				text = text.Replace("%d0", limitTime.ToString());
				text = text.Replace("%d1", num.ToString());
				InfoLabel.text += "\n";
				InfoLabel.text += text;
				break;
			}
		}
		// キャラアイコン設定
		GoeCharacterInfo playerCharacterInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
		// Slot 0 is the player character, using the character's own level and job and frame 1.
		this.CharaIcon[0].SetLevel(playerCharacterInfo.charaLevel);
		this.CharaIcon[0].SetIconJob(playerCharacterInfo.charaJob, false);
		this.CharaIcon[0].SetIconFrame(1);
		// Slots 1 to 4 map to partyNpcIds[0] to [3], so CharaIcon needs at least five entries and
		// partyNpcIds at least four.
		for ( int i = 1; i < 5; i++ ) {
			GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(playerCharacterInfo.partyNpcIds[i - 1]);
			this.CharaIcon[i].SetLevel(itemInfo.itemLevel);
			this.CharaIcon[i].SetIconJob(playerCharacterInfo.partyNpcIds[i - 1], true);
		}
		// Plays the tween forward so the popup slides in; CloseNeedPopUp plays it back.
		this.tPosition.Play(true);
	}
    /// <summary>
    /// オッケーボタン
    /// </summary>

public void TapOKButton() {
		// A null result means the player does not own the required NPC. The error dialog's
		// callback closes the popup and returns to stage selection.
		GoeInventoryInfo itemInfo = GoeUserStatusManager.Instance.GetItemInfo(this.sManager.StageNeedNPC);
		if ( itemInfo == null ) {
			CallBack.CallBack pointer = new CallBack.CallBack(CloseNeedNPCError);
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, pointer, 20000058, null);
		} else {
			// A non-zero coin cost leads to the NEED_COIN phase, otherwise to SELECT_BACKER. Stage
			// selection is not restored here, because the next phase takes over.
			if ( this.sManager.StageNeedCoin != 0 )
				this.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.NEED_COIN, NorvaLix.STAGE_PHASE.NEED_COIN);
			else
				this.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_BACKER, NorvaLix.STAGE_PHASE.SELECT_BACKER);
			StartCoroutine(CloseNeedPopUp(false));
		}
	}
    /// <summary>
    /// キャンセルボタン
    /// </summary>

public void TapCancelButton() => StartCoroutine(CloseNeedPopUp(true));
    /// <summary>
    /// ポップアップを閉じる
    /// </summary>
    /// <param name="isSelectStage">ステージ選択 TRUE:有効 / FALSE:無効</param>

private System.Collections.IEnumerator CloseNeedPopUp( bool isSelectStage ) {
		// Only the cancel and error paths unmask the stage list, allow dragging again and go back
		// to SELECT_STAGE.
		if ( isSelectStage ) {
			this.sManager.UpdateMask(false);
			this.sManager.UpdateDragStageState(true);
			this.sManager.sController.ChangeStagePhase(NorvaLix.STAGE_PHASE.SELECT_STAGE, NorvaLix.STAGE_PHASE.NONE);
		}
		// ドロップアップ
		this.tPosition.Play(false);
		// Waits 0.31 seconds so the reverse tween can play before the popup is deactivated.
		yield return new UnityEngine.WaitForSeconds(0.31f);
		// 無効化
		DisabledNeedNPCPopUp();
	}
    /// <summary>
    /// エラーを閉じる
    /// </summary>
    /// <param name="Type">CallBackTypeタイプ</param>

private void CloseNeedNPCError( NorvaLix.CallBackType Type ) {
		// Removes the error dialog first, then closes the popup the same way Cancel does.
		GoePopUpManager.Instance.RemoveDialog();
		StartCoroutine(CloseNeedPopUp(true));
	}
}
