/*
 * Shows the confirmation window for one side's summon skill. Open fills the icon, name,
 * description and kick-limit text, then plays the position tween and, after a 0.2 s delay, the
 * scale tween. Close plays only the scale tween backward. When OnPrincessSkillWindowTweenFinish
 * runs with the window closed, it plays the position tween back, clears the flags and reports
 * PrincessSkillWindowClose. While the window is open, Update closes it if CheckSkillExec fails.
 */
using UnityEngine;

public class NorvaLixPrincessSkillGUIWindow : NorvaLixGUIBase {

	public UITweener panelTweenPos;
	public UITweener panelTweenScale;
	public Vector3 startPos = new Vector3(0.0f, 1500.0f, -100.0f);
	public Vector3 startScale = new Vector3(1.0f, 0.01f, 1.0f);

	public UISprite PrincessSkillIcon;

	public GoeTextController skillNameTxt;
	public GoeTextController SkillExplainTxt;
	public UILabel nextKickNum;

	bool skillWindowOpenFlg;
	private bool openFlag;
	private GoePrincessBattleController2.PrincessType princessType;

	private GoePrincessDressSkillData pdsd;

	private bool onceFlg = false;
#region MonoBehaviour functions

	/// <summary>
	/// Registers with NorvaLixManager and puts the window in its hidden pose (local y 1500, y scale
	/// 0.01) before any Open.
	/// </summary>
	private void Start () {

		if (NorvaLixManager.Instance) {
			NorvaLixManager.Instance.battlePrincessSkillGUIWindow = this;
		}

		panelTweenPos.gameObject.transform.localPosition = startPos;
		panelTweenScale.gameObject.transform.localScale = startScale;
		openFlag = false;
	}

	/// <summary>
	/// The back-button handler is subscribed only while enabled and removed in OnDisable, so a
	/// disabled window never reacts.
	/// </summary>
	private void OnEnable()
	{
		BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
	}

	private void OnDisable()
	{
		BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
	}

	protected override void Update()
	{
		base.Update();

		if (openFlag) {
			// バトルの状態が変わっていたら終了する
			if (!CheckSkillExec()) {
				Close();
			}
		}
	}

	private void OnDestroy()
	{
		if (NorvaLixManager.Instance) {
			NorvaLixManager.Instance.battlePrincessSkillGUIWindow = null;
		}
	}
#endregion
	public void Open(int type)
	{
		if (openFlag) {
			return;
		}

		openFlag = true;
		SetDisp(type);
		if (panelTweenPos) {
			panelTweenPos.Play(true);
		}
		if (panelTweenScale) {
			// Delays the vertical unfold until the position tween has had 0.2 s; Close resets the
			// delay to 0 so the reverse starts at once.
			panelTweenScale.delay = 0.2f;
			panelTweenScale.Play(true);
		}
		skillWindowOpenFlg = true;
	}
	
	public void Close()
	{
		if (!openFlag) {
			return;
		}

		openFlag = false;
		if (panelTweenScale) {
			panelTweenScale.delay = 0f;
			panelTweenScale.Play(false);
		}
	}

	private void SetDisp(int type)
	{
		// The int from the tap callback is cast straight to PrincessType. If it matches neither
		// side, pdsd keeps its previous value and itemLevel stays 0.
		princessType = (GoePrincessBattleController2.PrincessType)type;
		int itemLevel = 0;
		if(princessType == GoePrincessBattleController2.PrincessType.Player){
			pdsd = NorvaLixManager.Instance.princessUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Player);
			int itemId = GoeUserStatusManager.Instance.GetPrincessItemId();
			itemLevel = GoeUserStatusManager.Instance.GetItemInfo(itemId).itemLevel;
		}else if(princessType == GoePrincessBattleController2.PrincessType.Friend){
			pdsd = NorvaLixManager.Instance.princessUnit.GetPrincessDressSkillData(GoePrincessBattleController2.PrincessType.Friend);
			itemLevel = GoeDynamicStatusManager.Instance.BattleData.GetFriendPrincessItemLv();
		}
		GoeGenericFunction.Instance.SetPrincessSkillIconImage(PrincessSkillIcon, pdsd.DressItemId);
		skillNameTxt.TextID = pdsd.SkillTextId;
		skillNameTxt.UpdateText();
		SkillExplainTxt.TextID = pdsd.SkillExplainId;
		SkillExplainTxt.UpdateText();
		// Replaces "%d" in text 2005025 with this side's kick limit for its item level.
		nextKickNum.text = GoeDataTableManager.Instance.GetText(2005025).Replace("%d", pdsd.GetLimitKick(itemLevel).ToString());
	}

	public void OnPrincessSkillWindowTweenFinish()
	{
		// Returns while the window is open, so it acts only once Close's reverse scale tween has
		// finished.
		if(openFlag){
			return;
		}

		if (panelTweenPos) {
			panelTweenPos.Play(false);
		}
		openFlag = false;
		skillWindowOpenFlg = false;
		onceFlg = false;
		pushButton(NorvaLix.BattleMenu.PrincessSkillWindowClose, 0);
	}
	
	public bool IsPrincessSkillWindowOpen()
	{
		return skillWindowOpenFlg;
	}

	public void TapOkButton()
	{
		if(!CheckSkillExec()){
			return;
		}

		// 連打対策
		if (onceFlg) {
			return;
		}
		onceFlg = true;

		Close();
		NorvaLixManager.Instance.princessUnit.GoDressSummonSkill(princessType);
		NorvaLixManager.Instance.battlePrincessSkillGUI.SetSummonPrincessType(princessType);
	}

	public void TapCancelButton()
	{
		Close();
	}
	private void inputBackButtonEvent()
	{
		if (openFlag) {
			GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1.0f, 1.0f);
			Close();
		}
	}

	/// <summary>
	/// Same checks as the skill GUI's CheckSkillExec except the running-process check, so the
	/// window stays usable while another process runs.
	/// </summary>
	private bool CheckSkillExec()
	{
		if(NorvaLixManager.Instance.CheckTutorial()){
			return false;
		}

		// バトル中以外は操作できない
		if (NorvaLixManager.Instance.battleState != NorvaLixManager.BattleState.Battle) {
			return false;
		}
		// プリンセスの状態がセット状態でないとき（プレイヤーが死んでるときとか）は操作できない
		if (NorvaLixManager.Instance.princessUnit.nowMode != NorvaLix.CharaMode.Set) {
			return false;
		}

		return true;
	}
}
