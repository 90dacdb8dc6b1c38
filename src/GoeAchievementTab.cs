/*
 * Drives one tab button of an all / not-yet / cleared filter. It swaps the sprite, height and
 * collider to show selection, sets its label from tabID, and forwards taps to whichever of three
 * parent windows is assigned. A parent keeps exactly one tab selected by calling SetEnable on it
 * and SetDisable on the others.
 */
using UnityEngine;

public class GoeAchievementTab : MonoBehaviour {
    public int TEXT_ID_ALL      = 2018000;
    public int TEXT_ID_NOT_YET  = 2018001;
    public int TEXT_ID_CLEARED  = 2018002;
    //ボタンタグ
    public int tabID = 0;
    //タブが選択中かどうか
    public bool tabEnable = false;
    
    
    public GoeAchievementListWindow parent;
    public GoeAchievementWithStageList parent2;
    public GoeDropItemWithStageList parent3;
    
    
    [SerializeField]private UISprite spriteBG;
    [SerializeField]private BoxCollider buttonColider;
    [SerializeField]private UILabel labelButtonText;
    //ボタンタグ、状態。
    const string SPRITE_ENABLE = "bt_if_tab_b";
    const string SPRITE_DISABLE = "bt_if_tab_a";

    const float SCALE_ENABLE = 54;
    const float SCALE_DISABLE = 48;

    /// <summary>
    /// The selected tab is drawn taller (y-scale 54 instead of 48) and its collider is turned off,
    /// so tapping it again does nothing; SetDisable reverses both changes.
    /// </summary>
    public void SetEnable(){
        spriteBG.spriteName = SPRITE_ENABLE;
        Vector3 vec = spriteBG.transform.localScale;
        vec.y = SCALE_ENABLE;
        spriteBG.transform.localScale = vec;
        buttonColider.enabled = false;
    }
    public void SetDisable(){
        spriteBG.spriteName = SPRITE_DISABLE;
        Vector3 vec = spriteBG.transform.localScale;
        vec.y = SCALE_DISABLE;
        spriteBG.transform.localScale = vec;
        buttonColider.enabled = true;
    }
    //ボタン初期設定
    public void Init(){
        Init(false);
    }
    public void Init(bool enable){
        tabEnable = enable;
        if(enable) SetEnable();
        else SetDisable();
        // tabID 0, 1 and 2 select the all, not-yet and cleared texts; any other id leaves the
        // label as it is.
        switch(tabID){
        case 0:
            labelButtonText.text = GoeDataTableManager.Instance.GetText(TEXT_ID_ALL);
            break;
        case 1:
            labelButtonText.text = GoeDataTableManager.Instance.GetText(TEXT_ID_NOT_YET);
            break;
        case 2:
            labelButtonText.text = GoeDataTableManager.Instance.GetText(TEXT_ID_CLEARED);
            break;
        }

    }
    //タップされた時の処理
    public void TapButton(){
        // Only the first non-null parent is called, checked in the order parent, parent2, parent3.
        if( parent != null ) parent.TapTab(tabID);
        else if( parent2 != null ) parent2.TapTab(tabID);
        else if( parent3 != null ) parent3.TapTab(tabID);
    }
    
}
