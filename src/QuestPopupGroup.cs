/*
 * Fills a quest detail popup. Start caches the label and sprite components from the assigned
 * transforms and blanks them, so SetQuestData must come after Start. SetQuestData copies a quest's
 * two info texts, icon name and reward text into those components. The reward label is filled
 * through the options font setter, with the text passed as a parameter. The clear stamp shows only
 * for cleared quests; each SetData resets it to scale 58 and arms PlayStampAnim, which shrinks it
 * to 29 over 0.3 seconds once.
 */
using UnityEngine;
using System.Collections;

public class QuestPopupGroup : MonoBehaviour
{   
    public Transform QuestIcon;
    public Transform QuestInfo1;
    public Transform QuestInfo2;
    public Transform QuestGetNameInfo;
    public Transform QuestClearStamp;
    public Transform OKButton;
    
    private UILabel info1 = null;
    private UILabel info2 = null;
    private UILabel getNameInfo = null;
    private UISlicedSprite questIconSprite = null;
    
    private int questID = 0;
    private bool stampAnimForward = false;

    void Start()
    {
        info1 = QuestInfo1.GetComponent<UILabel>();
        info2 = QuestInfo2.GetComponent<UILabel>();
        getNameInfo = QuestGetNameInfo.GetComponent<UILabel>();
        questIconSprite = QuestIcon.GetComponent<UISlicedSprite>();
        ClearData();
    }

    private void ClearData()
    {
        info1.text = string.Empty;
        info2.text = string.Empty;
        getNameInfo.text = string.Empty;
        questIconSprite.spriteName = string.Empty;
    }

    public void SetQuestData(ref QuestGUIData questData)
    {
        //Reset data
        ClearData();
        questID = questData.mID;
        // The stamp's active state is set here and set again inside SetData.
        QuestClearStamp.gameObject.SetActive(questData.clearFlag);
        SetData(questData.questInfo, questData.questInfoDetail, questData.questGetInfo, questData.questIconName, questData.clearFlag);
    }

    public void SetData(string pInfo1, string pInfo2, string pQuestGetInfo, string pQuestIcon, bool pClearFlag)
    {
        info1.text = pInfo1;
        info2.text = pInfo2;
        questIconSprite.spriteName = pQuestIcon;
        
        //gp font
        ArrayList paramArray = new ArrayList();
        paramArray.Add(pQuestGetInfo);
        // The reward text goes in as the single parameter rather than being assigned to the
        // label's text directly.
        GoeOptionSettings.Instance.SetFontAll(getNameInfo, 2016011, paramArray);
        
        //スタンプのアニメ後で進行

        //オブジェクトの最初の状態初期化
        QuestClearStamp.transform.localScale = Vector3.one*58;
        // The stamp starts at full scale, and stampAnimForward arms one shrink for the next
        // PlayStampAnim call.
        QuestClearStamp.gameObject.active = pClearFlag;
        stampAnimForward = true;
    }

    private void PlayStampAnim()
    {
        // Plays at most once per SetData because the flag is cleared afterward. An inactive stamp
        // uses up the flag without animating.
        if(stampAnimForward) {
            //Anim
            if(QuestClearStamp.gameObject.active) {
                QuestClearStamp.localScale = Vector3.one*58;
                iTween.ScaleTo(QuestClearStamp.gameObject, iTween.Hash("scale", Vector3.one * 29, "time", 0.3f, "easetype", iTween.EaseType.easeInExpo));
            }
            stampAnimForward = false;
        }
    }
}
