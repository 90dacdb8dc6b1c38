/*
 * Holds one row of the achievement-type menu. SetAchievemeneType stores the type number, attaches
 * the row to the draggable panel, sets the label from the matching text id in
 * GoeAchievementListWindow, and hides the icon. A tap sends the stored type back to the parent
 * object through Unity's SendMessage, using the method name given at setup. That method must
 * accept an int, and nothing is sent before setup supplies a parent and a name.
 */
using UnityEngine;

public class GoeAchievementTopObject : MonoBehaviour {

    public UILabel      Label;
    public UISprite      Icon;
    public UISprite      New;
    public UIDragPanelContents      DragPanelContents;
    /// <summary>
    /// Stays 0 until SetAchievemeneType runs, and is the value a tap sends back.
    /// </summary>
    private int AchievementType = 0;
    
    public GameObject parentObject;
    public string callBackMethod = string.Empty;

    public void SetAchievemeneType(int type, UIDraggablePanel _panel, GameObject parentObj, string methodName){
        AchievementType = type;
        DragPanelContents.draggablePanel = _panel;
        // Type numbers outside 1–11, 50 and 51 leave the label text unchanged.
        switch(type){
            case 1:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_LEVEL);
                break;
            case 2:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_MEMBER);
                break;
            case 3:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_SKILL);
                break;
            case 4:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_STAGE);
                break;
            case 5:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_ITEM_CREATE);
                break;
            case 6:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_MONSTER);
                break;
            case 7:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_COIN_TREASURE);
                break;
            case 8:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_OTHER);
                break;
            case 9:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_SEARCH);
                break;
            case 10:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_SUPPORTER);
                break;
            case 11:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_CASINO);
                break;
            case 50:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_COLLABO);
                break;
            case 51:
                this.Label.text = GoeDataTableManager.Instance.GetText(GoeAchievementListWindow.ID_TYPE_SEASON);
                break;
        }
        Icon.enabled = false;
        
        parentObject = parentObj;
        callBackMethod =methodName;
    }

    public void TapTContents(){
        if(parentObject != null && !string.IsNullOrEmpty(callBackMethod)){
            // SendMessage calls the named method on every component of parentObject. With the
            // default option, Unity logs an error if no component has such a method.
            parentObject.SendMessage(callBackMethod, AchievementType);
        }
    }
}
