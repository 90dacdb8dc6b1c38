/*
 * Lets a banner in the pause list react to taps. A press records the mouse position and time, and
 * a release counts as a tap only if it comes within tapApprovalTime seconds and
 * tapApprovalDistance of the press. A tap records the banner id together with the screen
 * orientation, then opens the banner's Url in the battle scene's web view.
 */
using UnityEngine;

public class NorvaLixPauseBannerListObject : MonoBehaviour
{
    /// <summary>
    /// 中身のスタイリ.
    /// </summary>
    public UISlicedSprite sprite;

    /// <summary>
    /// タップ判定用の時間.
    /// </summary>
    public float tapApprovalTime;

    /// <summary>
    /// タップ判定用の距離.
    /// </summary>
    public float tapApprovalDistance;

    /// <summary>
    /// バナーID.
    /// </summary>
    public int BannerId { get; set; }

    /// <summary>
    /// 遷移先URL.
    /// </summary>
    public string Url { get; set; }


    /// <summary>
    /// 押下座標.
    /// </summary>
    Vector3 pressPosition;

    /// <summary>
    /// 押下時間.
    /// </summary>
    float pressTime { get; set; }


    /// <summary>
    /// ボタンタップ時の処理.
    /// </summary>
    void TapButton()
    {
        int scrType = 0;
        // Orientation is recorded as 1 for vertical screens and 0 for any other.
        if(GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL){
            scrType = 1;
        }
        GoeUserStatusManager.Instance.SetTapBattleBannerNum(BannerId, scrType);

        var battleScene = NorvaLixManager.Instance.battleScene;
        // Without a battle scene the tap is still recorded, but no sound plays and no web view
        // opens.
        if (battleScene)
        {
            GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003");
            battleScene.OpenWebView(Url);
        }
    }

    /// <summary>
    /// タップ時の処理（プレス）.
    /// </summary>
    void TapPress()
    {
        pressPosition = Input.mousePosition;
        pressTime = Time.time;
    }

    /// <summary>
    /// タップ時の処理（リリース）.
    /// </summary>
    void TapRelease()
    {
        // Both limits must hold: a release after tapApprovalTime or farther than
        // tapApprovalDistance from the press is treated as a drag and ignored.
        bool isTap = Time.time - pressTime < tapApprovalTime;                   //  タップ判定の時間以内
        isTap &= Vector3.Distance(pressPosition, Input.mousePosition) < tapApprovalDistance;    //  タップ判定用の距離以内
        if (isTap)
        {
            TapButton();
        }
    }
}
