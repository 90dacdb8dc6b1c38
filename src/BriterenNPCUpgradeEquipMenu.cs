/*
 * Fills one NPC entry in a member list with name, job, level, power, heart and icon, and turns a
 * short tap on it into a call to its owner. The owner is either the upgrade/equip scene or a
 * GoeMemberListMove. The overload used sets ParentType, which decides where TapNpcIcon reports and
 * whether the double-up preview labels appear. TapPress and TapRelease together tell a tap from a
 * scroll.
 */
using UnityEngine;

public class BriterenNPCUpgradeEquipMenu : MonoBehaviour {
	public BoxCollider npcButtonCollider;
	public UILabel labelNpcJobName;
	public UILabel labelNpcName;
	public UILabel labelLv;
	public UILabel labelPower;
	public UILabel labelHeart;
	
	public UILabel labelPowerPlus;
	public UILabel labelHeartPlus;

	public NorvaLixRouletteIcon Icon;

	private bool ForceDoubleUp = false;

	//ぼかしがかかったときの誤爆防止に
	public float tapApprovalTime;
	public float tapApprovalDistance;
	private Vector3 pressPosition;
	private float pressTime { get; set; }

	private GoeMemberListMove ParentMemberPlus;
	private BriterenNPCUpgradeEquipScene Parent;
	private GoeNPCSortClass NPCClass;

	public UIDragPanelContents PanelContents;

	private enum PARENT_TYPE {
		MEMBER_UPGRADE,
		MEMBER_PLUS,
	}

	private PARENT_TYPE ParentType = PARENT_TYPE.MEMBER_PLUS;

	private bool FinInit = false;

	/// <summary>
	/// Binds the entry to the upgrade scene; the double-up preview never shows in this mode because
	/// ForceDoubleUp is cleared.
	/// </summary>
	public void SettingIconList(BriterenNPCUpgradeEquipScene parent, GoeNPCSortClass Class, bool _force) {
		//すでに対象がセットされていたら、何もしない。
		if ( FinInit && !_force ) { return; }
		FinInit = true;
		
		ParentType = PARENT_TYPE.MEMBER_UPGRADE;
		Parent = parent;
		NPCClass = Class;
		ForceDoubleUp = false;
		SettingIconList();
	}
	
	/// <summary>
	/// Binds the entry to a member list and always refreshes, since this overload has no FinInit
	/// guard; _doubleup turns on the strengthened preview.
	/// </summary>
	public void SettingIconList(GoeMemberListMove parent, GoeNPCSortClass Class, bool _doubleup) {
		ParentType = PARENT_TYPE.MEMBER_PLUS;
		ParentMemberPlus = parent;
		NPCClass = Class;
		ForceDoubleUp = _doubleup;
		SettingIconList();
	}
	
	
	private void SettingIconList(){
		int JobID = NPCClass.JobID;
		
		int itemID = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", NPCClass.ID, "text");
		labelNpcName.text = GoeDataTableManager.Instance.GetText( itemID );
		labelNpcJobName.text = GoeDataTableManager.Instance.GetText( JobID );

		// Some job IDs get a narrower name label scale than the default 24 by 24.
		if ( JobID == 73 ) {
			labelNpcName.transform.localScale = new Vector3(21, 24, 1);
		}else if ( JobID == 222 || JobID == 238 ) {
			labelNpcName.transform.localScale = new Vector3(23, 24, 1);
		}else if ( JobID == 225 || JobID == 257 ) {
			labelNpcName.transform.localScale = new Vector3(22, 24, 1);
		}else if ( JobID == 226 || JobID == 228 ) {
			labelNpcName.transform.localScale = new Vector3(19, 23, 1);
		}else if ( JobID == 230 || JobID == 255 ) {
			labelNpcName.transform.localScale = new Vector3(21, 24, 1);
		}else if ( JobID == 256) {
			labelNpcName.transform.localScale = new Vector3(18, 23, 1);
		}else if ( JobID == 258 ) {
			labelNpcName.transform.localScale = new Vector3(20, 23, 1);
		}else {
			labelNpcName.transform.localScale = new Vector3(24, 24, 1);
		}		
		
		int bornGrade = 0;
		// The grade is the owned count of the job's normal form minus one, so a count of 3 shows
		// +2 in the name.
		bornGrade = GoeUserStatusManager.Instance.GetItemNumInfo( GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID( JobID ) ) - 1;
		// The double-up preview shows one grade higher, capped at MaxNPCDoubleCount-1; for
		// example, grade 2 with a maximum of 3 stays at 2.
		if ( ParentType == PARENT_TYPE.MEMBER_PLUS && ForceDoubleUp ) {
			bornGrade += 1; 
			if ( bornGrade > GoeDynamicStatusManager.Instance.MaxNPCDoubleCount-1 ) { bornGrade = GoeDynamicStatusManager.Instance.MaxNPCDoubleCount-1; }
		}else {
			labelPowerPlus.enabled = false;
			labelHeartPlus.enabled = false;
		}
		if ( 1 <= bornGrade ) { labelNpcName.text = labelNpcName.text + "[f05f05]+" + bornGrade.ToString() + "[-]"; }
		
		int Lv = 0;
		// Jobs in the trans category use tLV, and all others use LV.
		if (GoeGenericFunction.Instance.CheckTransJobCategory(JobID)) { Lv = NPCClass.tLV; }
		else{ Lv = NPCClass.LV; }
		labelLv.text = Lv.ToString();
		
		int npcPower = 0;
		int npcActive = 0;
		int npcHeart = 0;
		
		int WeaponID = GoeGenericFunction.Instance.GetNPCWeapon(JobID, Lv);
		bool isTrans = GoeGenericFunction.Instance.CheckTransmigrationItem( WeaponID );
		GoeUserStatusManager.Instance.GetCharacterBaseStatus(JobID, Lv, out npcPower, out npcActive, out npcHeart, false, isTrans, ForceDoubleUp);
		labelPower.text = npcPower.ToString();
		labelHeart.text = npcHeart.ToString();

		Icon.SetIconJob(JobID, true);

		// The attribute is set to -1 until CheckOpenRank6 reports rank 6 as open.
		if (GoeGenericFunction.Instance.CheckOpenRank6()) {
			Icon.SetAttribute( GoeGenericFunction.Instance.GetCharaAttributeID(JobID) );
		}else {
			Icon.SetAttribute(-1);
		}

		 //強化合成時の差分を表示
		if ( ParentType == PARENT_TYPE.MEMBER_PLUS && ForceDoubleUp ) {
			SetDoubleUpDiffParam(JobID, Lv, isTrans);
		}

	}
	
	
	/// <summary>
	/// Computes the preview gain by calling GetCharacterBaseStatus once without and once with the
	/// final true flag, then subtracting. The heart label uses the third out value of each call,
	/// which is the slot SettingIconList shows as heart.
	/// </summary>
	private void SetDoubleUpDiffParam(int job, int LV, bool isTrans) {
		labelPowerPlus.enabled = true;
		labelHeartPlus.enabled = true;

		int Power = 0;
		int Heart = 0;
		int Atk = 0;
		GoeUserStatusManager.Instance.GetCharacterBaseStatus(job, LV, out Power, out Heart, out Atk, false, isTrans);

		int PowerUp = 0;
		int HeartUp = 0;
		int AtkUp = 0;
		GoeUserStatusManager.Instance.GetCharacterBaseStatus(job, LV, out PowerUp, out HeartUp, out AtkUp, false, isTrans, true);

		int PowerDiff = PowerUp - Power;
		int HeartDiff = AtkUp - Atk;

		labelPowerPlus.text = "[ffffff]([-][00ff00]+" + PowerDiff.ToString() + "[-][ffffff])[-]";
		labelHeartPlus.text = "[ffffff]([-][00ff00]+" + HeartDiff.ToString() + "[-][ffffff])[-]";
	}

	private void TapNpcIcon() {
		if ( ParentType == PARENT_TYPE.MEMBER_UPGRADE ) {
			Parent.TapListButton(NPCClass.JobID);
		}else {
			ParentMemberPlus.TapListButton(NPCClass.JobID);
		}
	}
	
	private void TapPress() {
		//タップして戻ってきたときのためにタップした座標保存。
		pressPosition = Input.mousePosition;
		pressTime = Time.time;
	}
	
	/// <summary>
	/// Only a release within tapApprovalTime seconds and tapApprovalDistance pixels of the press
	/// counts as a tap, so drags that scroll the list do not open anything.
	/// </summary>
	private void TapRelease() {
		if ( ( Time.time - pressTime < tapApprovalTime ) && ( Vector3.Distance( pressPosition, Input.mousePosition ) < tapApprovalDistance ) ) {
			TapNpcIcon();
		}
	}




	public void SetAllChildrenLayer(int _layer) {
		// Returns early when the root is already on the layer, without checking the children.
		if (gameObject.layer == _layer) { return; }
		gameObject.layer = _layer;
		// GetComponentsInChildren includes the root's own Transform, so the loop sets the root's
		// layer again.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms) { t.gameObject.layer = _layer; }
		
		return;
	}
}
