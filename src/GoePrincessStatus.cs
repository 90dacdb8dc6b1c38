//
//  GoePrincessStatus.cs
//  Goe client
//
//

using UnityEngine;

/// <summary>
/// プリンセスのアイコン等の情報を管理する。
/// </summary>
public class GoePrincessStatus : MonoBehaviour {
    
    public GoeItemIconGUI ItemIcon;                      //!< プリンセスのアイコン
    public UILabel   Name;                              //!< プリンセスの名前
    public UILabel   Param;                             //!< パラメータ
    public UILabel   NowExp;
    public UILabel   MaxExp;
    public UILabel   Slash;

    public GoePrincessParam PrincessParam;              //!< プリンセスパラメータ

    /// <summary>
    /// Each array has two entries, chosen by Acpect: index 0 for non-vertical screens and index 1
    /// for vertical screens.
    /// </summary>
    private int[] FontSize = { 14, 20 };
    private int[] SlashPos = { 127, 96 };
    private int[] NowExpPos  = { 120, 87 };

    /// <summary>
    /// プリンセス情報を更新する
    /// </summary>
    public void UpdatePrincessInfo()
    {
        // Every lookup is keyed by the player's equipped princess item id, read from both the
        // static item table and the inventory entry.
        GoeCharacterInfo pInfo = GoeUserStatusManager.Instance.GetPlayerCharacterInfo();
        GoeTableData itemTable = GoeDataTableManager.Instance.GetTableData("itemdatas");
        GoeInventoryInfo item = GoeUserStatusManager.Instance.GetItemInfo(pInfo.princessItemId);

        // The item table's "text" column holds a text id, which GetText resolves into the
        // displayed name.
        Name.text = GoeDataTableManager.Instance.GetText( itemTable.GetIntFromId( pInfo.princessItemId , "text") );

        //  MaxExpを取得
        int MaxE = itemTable.GetIntFromId(pInfo.princessItemId, "expball_lv" + item.itemLevel.ToString());
	    MaxExp.text = MaxE.ToString();
        NowExp.text = item.itemExp.ToString();

        int Acpect = 0;
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            Acpect = 1;
        }

        int ExpNum = MaxExp.text.Length;
        if (ExpNum > 0)
        {  
            // Each digit of MaxExp beyond the first shifts NowExp and the slash left by one font
            // width. For example, a vertical screen with MaxExp "1500" gives MiniOff 3×20=60,
            // which puts NowExp at x=27 and the slash at x=36.
            int MiniOff = (ExpNum - 1) * FontSize[Acpect];
            Vector3 Offset = NowExp.transform.localPosition;
            Offset.x = NowExpPos[Acpect] - MiniOff;
            NowExp.transform.localPosition = Offset;
            Offset = Slash.transform.localPosition;
            Offset.x = SlashPos[Acpect] - MiniOff;
            Slash.transform.localPosition = Offset;
        }

        // アイテムのアイコンの生成
        ItemIcon.Init(pInfo.princessItemId, false, false, item.itemLevel );
        ItemIcon.changeComit(false);

        // Param may be left unassigned, so it is cleared only when present.
        if( Param != null )
        {
            Param.text = string.Empty;
        }

        // プリンセスパラメータの表示
        GoeGenericFunction.Instance.SetDressParamater(
            pInfo.princessItemId, item.itemLevel, PrincessParam.MainIcon ,PrincessParam.SubIcon ,PrincessParam.MainLabel, PrincessParam.SubLabel);
    }
}
