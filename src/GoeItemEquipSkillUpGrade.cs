/*
 * Runs the skill level-up screen. Init reads the player's gold and the chosen job's skill level,
 * shows the panels, prices the next level and starts the preview in GoeItemEquipSkillUpGradeFrame.
 * Each tap of the buy button changes only local state: it checks the price against a local gold
 * count, adds the price to TotalNeedGold and raises NowLevel. Nothing reaches the server until
 * TapBackButton sends the summed cost and the final level in one LearnSkill call; on success it
 * runs the quest checks and refreshes the status view. CheckLevel, JobID and NowLevel persist
 * between Init calls, so reopening the same job keeps the local level unless CheckLevel was set
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeItemEquipSkillUpGrade : MonoBehaviour
{
    public  GoeItemEquipUpgrade     EquipScene      =null;          //親シーン
    public  GoeItemEquipSkillUpGradeFrame SkillFrame    =null;

    public  UIPanel     Panel       =null;
    public  UIPanel     PanelTitle  =null;
    public  UIPanel     OffPanel    =null;

    // キャッシュ破棄用
    public GoeCostOffPopUp  CostOffPopUp = null;

    public  BoxCollider     BuyButton       =null;
    public  BoxCollider     PreViewFrame    =null;
    public  BoxCollider     HelpButton      =null;

    public  UILabel         Gold        =null;
    public  UILabel         ButtonText  =null;
    public  UILabel         ButtonPrice =null;

    // ショップ購入時に消す
    public  GameObject      LVUPButton  =null;
    public  GameObject      GoldObject  =null;

    /// <summary>
    /// When true, the next Init reloads NowLevel from the user status; it is set again when the job
    /// changes or when a failed save throws away the local levels.
    /// </summary>
    private bool            CheckLevel  = true;     // チェックして上げるか
    private int             JobID;                  // どのスキルが上げられるか
    /// <summary>
    /// Local skill level, raised by each buy tap before anything is saved; together with JobID it
    /// picks the price row.
    /// </summary>
    private int             NowLevel;               // 今のレベル
    /// <summary>
    /// Local copy of gold, read in Init and lowered on each tap, so several taps can be checked
    /// without a server round trip.
    /// </summary>
    private long            NowGold;                // 今持ってるG
    /// <summary>
    /// Sum of all prices paid since the last save; it is sent to the server and reset to 0 on
    /// success or on the mismatch path.
    /// </summary>
    private long            TotalNeedGold;          // 必要な合計G
    /// <summary>
    /// Set only on the mismatch path in TapBackButton, so that ErrorCallBack closes the screen
    /// after the dialog; a plain not-enough-gold dialog leaves it false and keeps the screen open.
    /// </summary>
    private bool            RemoveShopLearn = false;    // エラーでゲーム戻るか
    /// <summary>
    /// True once any level was bought locally; TapBackButton uses it to choose between a server
    /// save and just closing.
    /// </summary>
    private bool LevelUPSkill = false;  //LevelUPしたかどうか


    //***レイヤー処理
    void Awake()
    {
        // Everything starts hidden with the buy collider off; UpdteScene turns them on during
        // Init.
        Panel.enabled = false;
        PanelTitle.enabled = false;
        OffPanel.enabled = false;
        PreViewFrame.enabled = false;
        BuyButton.enabled = false;
    }

    // オリエンテーション変更チェック
    public void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        // An inactive object is switched on only for the broadcast, because inactive children
        // would not get the message, and is then switched off again; only a visible skill scene
        // restarts the preview for the new orientation.
        bool isInit = false;

        // 起動時にアクティブじゃないとちゃんと再生されません
        if ( !this.gameObject.activeSelf )
        {
            isInit = true;
            EquipScene.ActhiveController.SetActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.SKILL_UPGRADE);
        }

        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

        if ( isInit )
            EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.SKILL_UPGRADE);
        else if ( EquipScene.SceneType == GoeItemEquipUpgrade.SCENE_TYPE.SKILL )
            StartCoroutine(SkillFrame.ChangeRotationPreView());
    }


    // 初期化
    public void Init(int job)
    {
        LVUPButton.SetActive(true);
        GoldObject.SetActive(true);
        // The help button stays off until WaitInitSkillPreView sees that the preview is ready.
        HelpButton.enabled = false;

        // 持ち金を取得
        NowGold = GoeUserStatusManager.Instance.GetGold();

        // 違うスキルの強化にはいるときは現在のスキルレベルをもらう
        if (job != JobID)
            CheckLevel = true;

        JobID = job;

        // 現在のスキルレベルもらう
        if (CheckLevel)
            NowLevel = GoeUserStatusManager.Instance.GetSkillLevel(JobID - 1);
        // Cleared so that reopening the same job keeps the local NowLevel.
        CheckLevel = false;

        // EraseScene turns the buy collider and the second UI camera off, then UpdteScene turns
        // the camera back on and recomputes the button, so the button ends enabled only if a
        // higher level exists.
        EraseScene();
        UpdteScene();

        //***コストオフ
        if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOff )
        {
            // The patch flag wins over the GM flag; if cost-off is on but neither flag is set, the
            // pop-up is neither set nor erased.
            if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOffPatch )                 // パッチ
            {
                // The value 999 selects a per-job ratio from the levelups_ratio table; if that job
                // id or the skill_ratio column is missing, the pop-up is left as it was.
                if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal == 999 )        // 特殊コード
                {
                    var table = GoeDataTableManager.Instance.GetTableData("levelups_ratio");
                    if (table.ContainsId(JobID) && table.ContainsKey("skill_ratio"))
                    {
                        var ratio = table.GetIntFromId(JobID, "skill_ratio");
                        CostOffPopUp.SetPercent(ratio, false);
                    }
                }
                else    // 仕様のデータ
                {
                    CostOffPopUp.SetPercent(GoeDynamicStatusManager.Instance.SkillUpGradeCostOffVal, false);
                }
                
            }
            else if( GoeDynamicStatusManager.Instance.SkillUpGradeCostOffGM )               // GM
            {
                CostOffPopUp.SetPercent(GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM, false);
            }
        }
        else
        {
            CostOffPopUp.ErasePercent();
        }

        EquipScene.UpdateSecondBackButtonTitle(2012000);
        // Started by name so that EndSkillUpGrade can stop it with StopCoroutine(string).
        StartCoroutine("WaitInitSkillPreView");
    }

    // 加工場でプレビューの初期化が終わってからヘルプボタンを正しくします
    IEnumerator WaitInitSkillPreView()
    {
        while (true)
        {
            // Waits one frame at a time while the preview manager exists and has not finished
            // init; if the manager is null, the loop ends at once and the help button is enabled
            // right away.
            if ( NorvaLixManager.Instance != null && NorvaLixManager.Instance.InitSkillPreView == false )
                yield return null;
            else
                break;
        }

        HelpButton.enabled = true;
    }

    // フラグ起こしてオブジェクトを切ったりつけたりする
    public void EraseScene()
    {
        BuyButton.enabled       = false;
        GoeSceneManager.Instance.UICamera2.SetActive(false);
    }

    // システム表示 チームとかリストで表示するオブジェクト
    public void UpdteScene()
    {
        GoeSceneManager.Instance.UICamera2.SetActive(true);
        Panel.enabled       = true;
        PanelTitle.enabled = true;
        OffPanel.enabled = true;
        PreViewFrame.enabled = true;

        // 所持Gを表示
        Gold.text = GoeUserStatusManager.Instance.GetGold().ToString();

        // 今のスキルレベルと次のスキルレベルを表示
        SkillFrame.UpdateFrame(JobID);

        // 強化ボタン
        UpdateBuyButton();

        // なんか動く感じの。プレビューを更新するのは各自やってもらおう
        UpdatePreView();
    }
    // 強化ボタン
    private void UpdateBuyButton()
    {
        // Uses the user-status max; at or above it the button is off and shows a dash instead of a
        // price.
        if (NowLevel < GoeUserStatusManager.Instance.MaxSkillLevel)
        {
            BuyButton.enabled = true;
            ButtonText.text     = GoeDataTableManager.Instance.GetText(4000083);
            // The price row id is JobID * 100 + NowLevel, e.g. job 3 at level 5 reads row 305.
            int skillID = (JobID * 100) + NowLevel;
            GoeTableData sTable = GoeDataTableManager.Instance.GetTableData("skilldatas");
            if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOff)
            {
                if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOffPatch)
                {
                    // With the patch flag the table price is shown unchanged.
                    ButtonPrice.text = sTable.GetIntFromId(skillID, "price").ToString(); 
                }
                else
                {
                    long tmpPrice = sTable.GetIntFromId(skillID, "price");
                    if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM != 0)
                    {
                        // A nonzero GM percent is taken off with integer division, e.g. price 999
                        // at 30 gives 999 - 29970/100 = 999 - 299 = 700.
                        tmpPrice = tmpPrice - ((tmpPrice * GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM) / 100);
                    }
                    ButtonPrice.text = tmpPrice.ToString();
                }
            }
            else
            {
                ButtonPrice.text = sTable.GetIntFromId(skillID, "price").ToString();
            }
        }
        else
        {
            BuyButton.enabled = false;
            ButtonText.text     = GoeDataTableManager.Instance.GetText(4000087);
            ButtonPrice.text    = "-";
        }
    }
    // 強化前後のプレビュー
    private void UpdatePreView()
    {
        SkillFrame.StartPreView();
    }
    // 強化ボタン押したとき
    public void ButtonTap()
    {
        long NeedGold = 0;
        // Recomputes the same price as UpdateBuyButton; the two must stay in step, or the shown
        // and charged amounts differ.
        int skillID = (JobID * 100) + NowLevel;
        GoeTableData sTable = GoeDataTableManager.Instance.GetTableData("skilldatas");
        if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOff)
        {
            if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOffPatch)
            {
                NeedGold = sTable.GetIntFromId(skillID, "price");
            }
            else
            {
                long tmpPrice = sTable.GetIntFromId(skillID, "price");
                if (GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM != 0)
                {
                    tmpPrice = tmpPrice - ((tmpPrice * GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM) / 100);
                }
                NeedGold = tmpPrice;
            }
        }
        else
        {
            NeedGold = sTable.GetIntFromId(skillID, "price");
        }

        // 持ち金足りない
        if (NeedGold > NowGold)
        {
            // RemoveShopLearn is false here, so the dialog callback only closes the dialog and the
            // screen stays open.
            CallBack.CallBack CallBack = new CallBack.CallBack(ErrorCallBack);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000002, null);
            return;
        }
        // 持ち金足りてる
        else
        {
            // 購入に必要なGをプラス
            TotalNeedGold += NeedGold;
            // 今の持ち金を減らす
            NowGold -= NeedGold;

            // A price equal to the gold is allowed; gold and total change only locally and are
            // settled in TapBackButton.
            FinLevelUpSkill();
        }
    }
    // エラー時
    private void ErrorCallBack(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        if (RemoveShopLearn)
        {
            // Reset before closing, so a later not-enough-gold dialog does not close the screen.
            RemoveShopLearn = false;
            EndSkillUpGrade();
        }
    }


    // 強化が終わった時
    private void FinLevelUpSkill()
    {
        // レベルを上げてボタンとかのアップデート
        NowLevel++;
        // NowLevel is raised first, so the button prices the following level and shows the max
        // state once it is reached.
        UpdateBuyButton();
        SkillFrame.UpdateFrame(JobID);
        // The frame rebuilds the preview at the new level and then plays the level-up effect.
        StartCoroutine(SkillFrame.UpdatePreView());

        // Shows the local remaining gold; the stored gold does not change until the server save.
        Gold.text = NowGold.ToString();

        LevelUPSkill = true;
    }
    // 左戻る
    public void TapBackButton()
    {
        // どっかで購入してきた
        if (LevelUPSkill)
        {
            long goldOrg = GoeUserStatusManager.Instance.GetGold();

            // If the stored gold cannot cover the local total, e.g. a total of 1500 against 1200
            // stored, the local state is cleared and CheckLevel forces a level reload on the next
            // Init. The dialog's callback then closes the screen.
            if (TotalNeedGold > goldOrg)
            {// 現在所有してるゴールドが上げる度に必要な総ゴールドの数よりもマイナスになったらおかしい。。
                RemoveShopLearn = true;
                LevelUPSkill = false;
                TotalNeedGold = 0;
                CheckLevel = true;
                CallBack.CallBack CallBack = new CallBack.CallBack(ErrorCallBack);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, CallBack, 20000002, null);
                return;
            }
            else
            {// サーバーにぶつけます
                // Sends the total spent, the gold left after it, the job, the final local level
                // and the GM percent in one call, e.g. 1200 stored minus 700 spent sends 500.
                CallBack.NetWorkCallBack CallBack = new CallBack.NetWorkCallBack(FinPostLevelUpSkill);
                GalreBexVariable.Instance.LearnSkill( TotalNeedGold, goldOrg - TotalNeedGold, JobID, NowLevel, GoeDynamicStatusManager.Instance.SkillUpGradeCostOffValGM,CallBack);
            }
        }
        else
        {
            // Nothing was bought, so the screen closes without contacting the server.
            EndSkillUpGrade();
        }
    }
    // 左戻るときのコールバック
    private void FinPostLevelUpSkill(GalreBex.ErrorCode eCode)
    {
        // Only success is handled; on any other code the screen stays open with LevelUPSkill and
        // TotalNeedGold unchanged, so a later back tap sends them again.
        if( eCode == GalreBex.ErrorCode.s_OK )
        {
            LevelUPSkill = false;
            TotalNeedGold = 0;

            // The quest checks read levels from the user status after the save.
            QuestCheck();   // クエストチェック

            EndSkillUpGrade();

            // Status処理を更新
            EquipScene.Status.UpdatePlayerInfo();
            EquipScene.UpdatePlayerModel();
            EquipScene.Status.UpdateModel();
        }
    }
    // 戻って終わりです
    private void EndSkillUpGrade()
    {
        // Stops the help-button wait in case the preview never finished, then hides everything
        // Init showed and deactivates this screen through the controller.
        StopCoroutine("WaitInitSkillPreView");

        GoeSceneManager.Instance.UICamera2.SetActive(false);
        SkillFrame.StopPreView();
        Panel.enabled       = false;
        PanelTitle.enabled = false;
        OffPanel.enabled = false;
        PreViewFrame.enabled = false;
        BuyButton.enabled = false;
        
        EquipScene.ActhiveController.SetNotActive(GoeItemEquipUpGradeActhiveController.OBJECT_INDEX.SKILL_UPGRADE);
    }
    //クエスト用の判定を行う
    private void QuestCheck()
    {
        //キャラクタークエスト判定
        for (int i=0; i<GoeDynamicStatusManager.Instance.CharacterIDList.Count; i++)
        {
            int itemID = GoeDynamicStatusManager.Instance.CharacterIDList[i];
            GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(itemID);
            if (info != null)
            {
                // Each listed character id with an inventory entry is checked against condition
                // 701 + id - 1, using skill level index id - 1; e.g. id 2 checks condition 702
                // against level index 1.
                GoeQuestAchievementManagerParamater.QuestAchievementCondition clearCondition = (GoeQuestAchievementManagerParamater.QuestAchievementCondition)(701 + itemID - 1);
                bool isAchievement = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(clearCondition, GoeUserStatusManager.Instance.GetSkillLevel(itemID - 1), GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
            }
        }
        //転生判定
        List<int> memberTransmigratonList=GoeGenericFunction.Instance.MemberTransmigrationCategory;
        for (int i = 0; i < memberTransmigratonList.Count; i++)
        {
            int backItemID = memberTransmigratonList[i];
            // Condition 1301 + (id - 801) is checked against skill level index id - 201, e.g. id
            // 803 checks condition 1303 against level index 602.
            GoeQuestAchievementManagerParamater.QuestAchievementCondition clearCondition = (GoeQuestAchievementManagerParamater.QuestAchievementCondition)(1301 + (backItemID - 800 - 1));
            bool isAchievement = GoeQuestAchievementManagerParamater.Instance.CheckQuestNewClearedByCondition(clearCondition, GoeUserStatusManager.Instance.GetSkillLevel(backItemID - 200 - 1), GoeQuestAchievementManagerParamater.CompareType.MoreThanAndEqual);
        }

        // クエストリストの表示更新依頼
        GoeQuestAchievementManagerParamater.Instance.RequestUpdateQuestListData(null);

    }

    public int GetNowLevel()
    {
        return NowLevel;
    }
    public void InitPetSkillPreView()
    {
        // Hides the level-up button and the gold display; Init shows them again.
        LVUPButton.SetActive(false);
        GoldObject.SetActive(false);
    }
}
