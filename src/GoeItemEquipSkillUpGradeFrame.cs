/*
 * Shows the skill name with the level to be previewed, and drives the skill preview for the
 * upgrade screen. UpdateFrame stores the skill id that StartPreView and UpdatePreView later use,
 * so it must run first. Each of these builds a character from the selected deck, with the player's
 * level and the stored id as the job. The level shown and previewed is the owner's NowLevel + 1,
 * capped at the dynamic max.
 */
using UnityEngine;
using System.Collections;

public class GoeItemEquipSkillUpGradeFrame : MonoBehaviour
{
    public  UILabel             SkillName           =null;
    public UIPanel NamePlatePanel = null;

    public  GoeItemEquipSkillUpGrade    SkillUpGrade    =null;
    public  BriterenSkillManager2 SkillManager = null;

    public  BoxCollider         PreViewColider     =null;

    private int                 SkillID;            // どのスキル



    //***更新
    // 表示更新グループ
    public void UpdateFrame(int skill)
    {
        // Stored for the later preview calls.
        SkillID = skill;

        GoeCharacterInfo CharaInfo = CreateNewCharaInfo(SkillUpGrade.EquipScene.SelectDeckInfo, GoeUserStatusManager.Instance.GetPlayerCharacterInfo(), SkillID);
        // Shows the next level, e.g. with max 10, level 4 shows Lv.5, and level 9 or 10 both show
        // Lv.10.
        int lv = SkillUpGrade.GetNowLevel() + 1;
        // 1上が最大レベル以上なら最大レベルで固定
        if (lv >= GoeDynamicStatusManager.Instance.MaxSkillLevel)
            lv = GoeDynamicStatusManager.Instance.MaxSkillLevel;

        // レベル表示
        string str = "  [FF6600]Lv." + lv.ToString() + "[-]";
        // スキル名表示
        SkillName.text = GoeGenericFunction.Instance.GetSkillName(CharaInfo.charaJob, CharaInfo.weaponItemId) + str;
    }
    // キャラクター情報作成
    private GoeCharacterInfo CreateNewCharaInfo(GoeDeckInfo info, GoeCharacterInfo cInfo, int jobID)
    {
        // Weapon, accessory, dress, the two princess accessory slots and the supporter come from
        // the deck; only the level comes from the player's info, and the job is the given id.
        GoeCharacterInfo newCInfo = new GoeCharacterInfo();
        newCInfo.weaponItemId = info.WeaponID;
        newCInfo.acceItemId = info.AccesID;
        newCInfo.princessItemId = info.DressID;
        newCInfo.princessAcceItemId[0] = info.PrincessAccesID[0];
        newCInfo.princessAcceItemId[1] = info.PrincessAccesID[1];
        newCInfo.charaLevel = cInfo.charaLevel;
        newCInfo.charaJob = jobID;
        newCInfo.supporterItemId = info.SupporterID;
        return newCInfo;
    }

    // プレビュー系//////////////////////////////
    // プレビュー開始
    public void StartPreView()
    {
        int lv = SkillUpGrade.GetNowLevel() + 1;
        if (lv >= GoeDynamicStatusManager.Instance.MaxSkillLevel)
            lv = GoeDynamicStatusManager.Instance.MaxSkillLevel;

        // 現在のパーティ情報取得
        GoeCharacterInfo CharaInfo = CreateNewCharaInfo(SkillUpGrade.EquipScene.SelectDeckInfo, GoeUserStatusManager.Instance.GetPlayerCharacterInfo(), SkillID);

        NorvaLixManager.Instance.StartSkillPreview
            (
            SkillID,
            lv,
            false,
            CharaInfo.weaponItemId,
            PreViewColider,
            NorvaLix.SkillPreviewType.ITEM_EQUIP_SKILL_UP_GRADE,
            0
            );
    }
    // プレビュー終了
    public void StopPreView()
    {
        // プレビュー判定
        if (NorvaLixManager.Instance == null || NorvaLixManager.Instance.InitSkillPreView == false)
            return;
        // Only a preview that finished init is torn down, so calling this before StartPreView or
        // with no manager does nothing.
        NorvaLixManager.Instance.DestroyBattle(true);
    }

    // オリエンテーション切り替え時に調整
    public IEnumerator ChangeRotationPreView()
    {
        StopPreView();

        // Waiting for the end of the frame lets the destroyed preview objects go away before the
        // new preview is built.
        yield return new WaitForEndOfFrame();

        StartPreView();
    }

    // プレビューを更新
    public IEnumerator UpdatePreView()
    {
        // アップデート→End
        // プレビュー終了 こいつがGameObject.Destoryとかしちゃうので
        NorvaLixManager.Instance.DestroyBattle(true);

        //ちゃんと回収されてからじゃないとダメぽ


        yield return new WaitForEndOfFrame();

        // Scriptのスキルレベルは１少なくしてなるのであげます
        // MaxのときはMax
        int lv = SkillUpGrade.GetNowLevel() + 1;
        if (lv >= GoeDynamicStatusManager.Instance.MaxSkillLevel)
            lv = GoeDynamicStatusManager.Instance.MaxSkillLevel;

        // 現在のパーティ情報取得
        GoeCharacterInfo CharaInfo = CreateNewCharaInfo(SkillUpGrade.EquipScene.SelectDeckInfo, GoeUserStatusManager.Instance.GetPlayerCharacterInfo(), SkillID);

        NorvaLixManager.Instance.StartSkillPreview
            (
            SkillID,
            lv,
            false,
            CharaInfo.weaponItemId,
            PreViewColider,
            NorvaLix.SkillPreviewType.ITEM_EQUIP_SKILL_UP_GRADE,
            0
            );

        // Waits again so the new preview exists before the level-up effect plays on it.
        yield return new WaitForEndOfFrame();

        // スキルレベルｈ１上がった感じのモーション
        StartLevelUPSkill();
    }
    // レベルアップしましたー ってアピるエフェクト
    public void StartLevelUPSkill()
    {
        // The effect plays only when a skill manager is wired in.
        if(SkillManager != null)
            SkillManager.ExecMainAssetSkill("P_GUI_Skill:SkillLevelUP");
    }

}
