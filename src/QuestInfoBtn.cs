/*
 * Drives one quest row in a list. initData stores the quest's GUI data and fills the frame sprite,
 * button sprite, label and clear icon, using the achievement text for cleared quests and the
 * description text otherwise. Awake registers the row's button collider in the scene's shared
 * collider list. Start points the button's first two UIButtonTween components at the scene's popup
 * menu and its background. A click asks the scene to show its popup for the stored quest, so
 * initData has to run before the row can be clicked.
 */
using UnityEngine;

public class QuestInfoBtn : MonoBehaviour {

    public GameObject questFrameBackground;
    public GameObject questButtonBackground;
    public GameObject questLabel;
    public GameObject questButton;
    public UISprite questClearIcon;

    
    private int questID;
    private QuestGUIData questData;

    private GameObject parent = null;
    
    void Awake()
    {
        // The collider is added to a static list on the scene class that every row shares.
        BoxCollider col = questButton.gameObject.GetComponent<BoxCollider>();
        GoeQuestScene.collideBoxExceptPopupArr.Add(col);
    }
    
    void Start()
    {
        // Order matters: the first tween component targets the popup menu and the second targets
        // its background.
        UIButtonTween[] sound = questButton.GetComponents<UIButtonTween>();
        if(sound[0] != null) {
            sound[0].tweenTarget = GoeQuestScene.PopupMenuObj;
        }
        if(sound[1] != null) {
            sound[1].tweenTarget = GoeQuestScene.PopupMenuBackgroundObj;
        }
    }

    void Update()
    {
    }
    
    void OnClick()
    {
        GoeQuestScene.Instance.ShowSNSPopup(questData.mID, questData.clearFlag);
    }

    /// <summary>
    /// クエスト情報からGUIをセットする。
    /// mst_quests
    /// string table text->UILabel 変換
    /// </summary>
    /// <param name="pQuestData"></param>
    public void initData(QuestGUIData pQuestData)
    {
        questData = pQuestData;
        questID = questData.mID;
        
        // Cleared quests show questAchievementInfo and uncleared ones show questInfo, so the same
        // row can display different text for the same quest.
        if(questData.clearFlag) {
            SetData(questData.clearFlag, questData.questAchievementInfo, questData.questIconName);
        } else {
            SetData(questData.clearFlag, questData.questInfo, questData.questIconName);
        }
    }

    public void SetData(bool clearFlag, string pLabel, string pButtonSpriteName)
    {
        // A cleared quest gets the clear frame and a visible clear icon. The button sprite and the
        // label come straight from the arguments.
        string bg_frameSpriteName = clearFlag?"fr_qtpanel_bg_clear01":"fr_qtpanel_bg_normal01";        
        questClearIcon.enabled = clearFlag;
        
        //backGround
        UISlicedSprite frameSprite = questFrameBackground.GetComponent<UISlicedSprite>();
        frameSprite.spriteName = bg_frameSpriteName;
        
        UISlicedSprite buttonSprite = questButtonBackground.GetComponent<UISlicedSprite>();
        buttonSprite.spriteName = pButtonSpriteName;
        
        UILabel label = questLabel.GetComponent<UILabel>();
        label.text = pLabel;
    }
    
    public void UpdateBackgroundByRotationDirection(float heightInterval)
    {
        // The frame keeps a height of 122 and only its width changes: 366 in horizontal layout and
        // 470 otherwise. The collider height follows heightInterval, so a value of 130 in
        // horizontal layout gives a 366 by 130 collider.
        if(GoeQuestScene.IsHorizontal()) {
            questFrameBackground.gameObject.transform.localScale = new Vector3(366, 122, 1);
            questButton.GetComponent<BoxCollider>().size = new Vector3(366, heightInterval, 1);
        } else {
            questFrameBackground.gameObject.transform.localScale = new Vector3(470, 122, 1);
            questButton.GetComponent<BoxCollider>().size = new Vector3(450, heightInterval, 1);
        }
    }
}
