/*
 * A preview panel created by GoeCharacterHelp for one job. SetSkill resolves JobId, which is
 * shifted by 600 when trans state is on, and sets the name label, the slot button text and which
 * buttons are visible. StartPreView starts the NorvaLixManager preview and hooks the back key.
 * While enabled, the label follows NorvaLixManager callbacks. StopPreView clears the owner's
 * CurrentSkillPreView, unhooks input, destroys the battle and then the panel itself. The trans
 * button toggles the owner's JobTransState and rebuilds the preview behind a blackout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeCharacterSkillPreView : MonoBehaviour {

    public UILabel    SkillName;
    public BoxCollider PreViewColider;
    public GameObject BackBtn;
    public GoeTextController SlotBtnTextCtrl;
    
    public GameObject TransButton;
    public UILabel    TransButtonLabel;
    
    public GameObject SlotButton;
    
    private GoeCharacterHelp CharacterHelp = null;
    private int JobId = 0;
    public bool IsMoving = false;

    public BriterenRssGUI RssGUI;

    // Use this for initialization
    void Awake () {
        // The back button's anchor is bound to the main UICamera.
        BackBtn.GetComponent<UIAnchor>().uiCamera = GoeSceneManager.Instance.UICamera;
    }
    
    void OnEnable() {
        NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback += OnUpdateSkillPreviewLabel;
    }
    
    void OnDisable() {
        // Null-checked because the manager may already be gone during teardown.
        if( NorvaLixManager.Instance != null ) {
            NorvaLixManager.Instance.UpdateSkillPreviewLabelCallback -= OnUpdateSkillPreviewLabel;
        }
    }
    
    
    public void SetSkill(int jobId, GoeCharacterHelp characterHelp, int btnTextId)
    {
        JobId       = jobId;
        CharacterHelp = characterHelp;
        
        
        // トランスジョブかチェックして0の時はもうひとつ上のレベルを表示する
        if( !GoeGenericFunction.Instance.CheckTransJobCategory(jobId) && CharacterHelp.JobTransState ) {
            JobId += 600;
        }
        
        int skillActionId = JobId * 100 + GoeDynamicStatusManager.Instance.MaxSkillLevel; // 最大スキルレベル
        // NGUI colour markup: [FF6600] starts the colour and [-] ends it.
        string lvStr = "  [FF6600]" + "Lv." + GoeDynamicStatusManager.Instance.MaxSkillLevel.ToString() + "[-]";
        SkillName.text = GoeGenericFunction.Instance.GetSkillNamePreview(JobId, 0, 0) + lvStr;
        
        SlotBtnTextCtrl.TextID = btnTextId;
        SlotBtnTextCtrl.UpdateText();
        
        
        // Both buttons are reset on every call because ChangeJobTrans reuses SetSkill.
        TransButton.SetActive(false);
        SlotButton.SetActive(true);
        
        // トランスボタン表示チェック
        int normalJobId2 = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(JobId);
        // The trans button appears only when both the category check on the normal id + 800 and
        // the calendar check on the normal id + 600 pass.
        if( GoeGenericFunction.Instance.MemberTransmigrationCategoryCheck(normalJobId2+800 ) ) {
            bool isOpen = GoeGenericFunction.Instance.getCalendarCollectOpenItem(normalJobId2+600);
            
            if( isOpen ) {
                // 開放期間内はボタン表示
                TransButton.SetActive(true);
                SetTransButtonLabel(CharacterHelp.JobTransState);
            }
        }
        
        GoeTableData tdata = GoeDataTableManager.Instance.GetTableData("mst_npc_equip_allow_item_categories");
        
        // A table without a get_gacya column hides the slot button and returns; a stored 0 also
        // hides it.
        if ( !tdata.ContainsKey("get_gacya" )) {
            // renge-gacya
            SlotButton.SetActive(false);
            return;
        }
        
        int rengeGachya = tdata.GetIntFromId(JobId, "get_gacya" );
        
        if ( rengeGachya == 0 ) {
            SlotButton.SetActive(false);
        }
    }
    
    private void OnUpdateSkillPreviewLabel(int jobId, int equipItemId, int previewLoopIndex, int skillLv)
    {
        // Always shows the max level and the stored JobId. Only the equip item and loop index come
        // from the callback.
        string lvStr = "  [FF6600]" + "Lv." + GoeDynamicStatusManager.Instance.MaxSkillLevel.ToString() + "[-]";
        SkillName.text = GoeGenericFunction.Instance.GetSkillNamePreview(JobId, equipItemId, previewLoopIndex) + lvStr;
    }
    
    private void SetTransButtonLabel( bool isTrans ) {
        // false selects text 2002179, true selects 2002180.
        if( !isTrans ) {
            TransButtonLabel.text = GoeDataTableManager.Instance.GetText(2002179);
        
        }
        else {
            TransButtonLabel.text = GoeDataTableManager.Instance.GetText(2002180);
        }
    }
    
    public void StartPreView()
    {
        // スキルスキルアフェクトをのせないように改修
        NorvaLixManager.Instance.StartSkillPreview( JobId, GoeDynamicStatusManager.Instance.MaxSkillLevel, true, 0, PreViewColider, NorvaLix.SkillPreviewType.CHARACTER, 0 ); // 最大スキルレベル

        // 戻るボタン入力待ち
        BriterenInputManager.inputBackButtonEvent += TapPreViewStopButton;
    }
    
    private void TapPreViewStopButton()
    {   
        // バトルマネージャー非動作時は処理しない
        if( !CheclLoadSkillPreView() ) {
            return;
        }
    
        if( CharacterHelp.CurrentSkillPreView == null ) {
            return;
        }
        
        GoeSoundManager2.Instance.PlayAssetSe( "P_SE01_006", 1.0f, 1.0f );
        
        StopPreView();
    }
    
    // 概要プレビュー終了
    public void StopPreView()
    {
        // Cleared first so the owner accepts input and new previews again.
        CharacterHelp.CurrentSkillPreView = null;
        
        // 戻るボタン入力待ち
        BriterenInputManager.inputBackButtonEvent -= TapPreViewStopButton;
        
        NorvaLixManager.Instance.DestroyBattle(true);

        // Destroy takes effect at the end of the frame, so callers such as MoveSlotScene finish
        // the rest of their method.
        Destroy( gameObject );
    }
    
    private bool CheclLoadSkillPreView()
    {
        // Returns false only when the manager exists and is not yet initialised; a missing manager
        // counts as loaded.
        if( NorvaLixManager.Instance != null && !NorvaLixManager.Instance.InitSkillPreView )
        {   
            return false;
        }
        
        return true;
    }
    
    private void TapSlotButton()
    {   
        // バトルマネージャー非動作時は処理しない
        if( !CheclLoadSkillPreView() ) {
            return;
        }
        
        // IsMoving is never reset, so the slot move runs once per panel.
        if( IsMoving ) {
            return;
        }   
        
        IsMoving = true;
        
        MoveSlotScene();
        
    }
    
    private void MoveSlotScene()
    {
        // 概要プレビュー終了
        StopPreView();
        
        GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.SLOT;
        // The job id is passed directly as the slot frame index.
        GoeDynamicStatusManager.Instance.EventSlotMainFrameIndex                = JobId;    //選択しているスキルのIdを直接渡す

        CharacterHelp.TapBackButton();
        
    }
    
    // トランスボタン実行
    public void TapTransButton()
    {
        // バトルマネージャー非動作時は処理しない
        if( !CheclLoadSkillPreView() ) {
            return;
        }
        
    
        if( CharacterHelp.JobTransState ) {
            CharacterHelp.JobTransState = false;
        }
        else {
            CharacterHelp.JobTransState = true;
        }
    
        StartCoroutine( ChangeJobTrans() );
    }
    
    private IEnumerator ChangeJobTrans()
    {
        // シーン切り替え
        yield return StartCoroutine( GoeFadeSingleton.Instance.WaitBlackOut( GoeDynamicStatusManager.Instance.FadeTime ) );
    
        // State already toggled by TapTransButton: on adds 600 unless already trans, off converts
        // back to the normal id.
        if( CharacterHelp.JobTransState ) {
            // チェック
            if( !GoeGenericFunction.Instance.CheckTransJobCategory(JobId) ) {
                JobId += 600;
            }
        }
        else {
            JobId = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(JobId);
        }
        
        // SetSkill sees the new id; its own +600 check does nothing for an id that is already
        // trans.
        SetSkill(JobId, CharacterHelp, SlotBtnTextCtrl.TextID);
        
        // Unhooked here because StartPreView hooks again, which keeps a single subscription.
        BriterenInputManager.inputBackButtonEvent -= TapPreViewStopButton;
        NorvaLixManager.Instance.DestroyBattle(true);
        StartPreView();
        
        RssGUI.StartRSS();
        
        GoeFadeSingleton.Instance.FadeIn( GoeDynamicStatusManager.Instance.FadeTime );
    }
}
