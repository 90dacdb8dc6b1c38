/*
 * One help banner. GoeHelpList sets OpenURL and then calls SetMenu, which stores the banner id and
 * manager, sets the title and updates the campaign icon. A tap opens character help when OpenURL
 * equals CharacterHelpURL, opens an external URL for banner 6, and otherwise shows a web view.
 * Banner 1 also clears the information mark when tapped.
 */
using UnityEngine;

public class GoeHelpMenu : MonoBehaviour
{

    public UISprite sprite;
    public UILabel TitleLabel;
    public UIDragPanelContents DragPanelContents;
    private GoeStageSelectManager sManager;
    public string OpenURL; 	// URL
    private int BannerID;

    public UISprite CampaignIcon;   
    public BoxCollider bCollider;
    
    /// <summary>
    /// Compared with OpenURL to pick the character help route.
    /// </summary>
    public string CharacterHelpURL = "help_character";  //キャラヘルプを示す識別子
    
    public void EnabledEvenstStageList()
    {
        if (sprite != null)
        {
            sprite.enabled = true;
        }
        if (TitleLabel != null)
        {
            TitleLabel.enabled = true;
        }
        // Unlike the sprites, bCollider and CampaignIcon are used without a null check.
        bCollider.enabled = true;
        UpdateExcramation();
    }

    public void DisabledEvenstStageList()
    {
        if (sprite != null)
        {
            sprite.enabled = false;
        }
        if (TitleLabel != null)
        {
            TitleLabel.enabled = false;
        }
        if (CampaignIcon != null)
        {
            CampaignIcon.enabled = false;
        }
        
        bCollider.enabled = false;
    }
    
    public void SetMenu(int id, int bid, GoeStageSelectManager _smanager)
    {
        BannerID = bid;
        sManager = _smanager;
        
        // Reads OpenURL, so OpenURL must be set before SetMenu.
        UpdateExcramation();
        
        TitleLabel.text     = GoeDataTableManager.Instance.GetText(id);
    }

    // 攻略メニューボタンタップ
    public void TapHelpMenu()
    {
        // Clears the mark first, then routing still follows OpenURL.
        if (BannerID == 1){
            GoeDynamicStatusManager.Instance.DrawCaptureInformationMark = false;
            GoeUserStatusManager.Instance.SetNewBannerID(GoeDynamicStatusManager.Instance.MaxNewBannerID);
            CampaignIcon.enabled = false;
            sManager.sMiscellaneous.UpadteHelpButtonCampaignIcon(false);
        }

        if( OpenURL.Equals(CharacterHelpURL)) {         //キャラヘルプであるかどうかをチェック
            sManager.sMenuController.TapMenuButton("CharacterHelp");
        }
        else if (BannerID == 6) {       //external_charahelp_url
            Application.OpenURL(OpenURL);
        }
        else {
            sManager.sMiscellaneous.DrawWebView(OpenURL);   
        }
        
    }
    
    public void UpdateExcramation()
    {
        if ( GoeDynamicStatusManager.Instance.DrawCaptureInformationMark && BannerID == 1){
            CampaignIcon.enabled = true;
        }
        else {
            CampaignIcon.enabled = false;
        }
        
        // For character help this overrides the rule above: the icon shows until every character
        // help preview has been viewed.
        if( OpenURL.Equals(CharacterHelpURL)) {
            CampaignIcon.enabled = !( GoeUserStatusManager.Instance.AllViewedCharacterHelpPreView() );
        }
    }
}
