/*
 * Recovers save data on the title screen: each of three slots with a nonzero friend code is logged
 * in, its takeover view fetched, and a "friend code : pass code" line collected, and an OK dialog
 * then shows all lines. The coroutine and both network callbacks share isNetWork and isSuccess:
 * the coroutine sets isNetWork before each login and polls each frame until a callback clears it,
 * so slots run one at a time, in order.
 */
using UnityEngine;
using System.Collections;
using GalreBex;
using NorvaLix;

/*
* GoeDataRecoveryクラス
* タイトル画面のデータ復旧: フレンドコードのある各スロットにログインし、引き継ぎコードを取得して表示する
*/
public class GoeDataRecovery : MonoBehaviour
{
    /// 復旧結果を表示するテキストID (%p0 にフレンドコードと引き継ぎコードの一覧)
    public int RecoveryTextID = 20000200;

    private bool isNetWork = false;
    private bool isSuccess = false;

    public void StartDataRecovery()
    {
        // A recovery still waiting on the network is not started again.
        if (isNetWork)
        {
            return;
        }
        StartCoroutine(DataRecovery());
    }

    private IEnumerator DataRecovery()
    {
        GoePopUpManager.Instance.DrawWaitCircle(true);
        string codes = string.Empty;
        for (int slot = 0; slot < 3; slot++)
        {
            int friendCode = GoeUserStatusManager.Instance.GetFriendCode(slot);
            if (friendCode == 0)
            {
                continue;
            }
            isNetWork = true;
            GalreBexVariable.Instance.LoginForTitle(new CallBack.NetWorkCallBack(NetworkLogin), slot, friendCode);
            while (isNetWork)
            {
                yield return null;
            }
            // A failed login or takeover view leaves its slot out; with no success the dialog gets
            // an empty list.
            if (isSuccess)
            {
                codes += friendCode + " : " + GoeUserStatusManager.Instance.GetTempFriendPassCode() + "\n";
            }
        }
        GoePopUpManager.Instance.DrawWaitCircle(false);
        ArrayList param = new ArrayList();
        param.Add(codes);
        GoePopUpManager.Instance.CreateDialog(DialogType.OK, new CallBack.CallBack(DialogCallBack), RecoveryTextID, param);
    }

    private void NetworkLogin(ErrorCode eCode)
    {
        if (eCode == ErrorCode.s_OK)
        {
            // Only a good login goes on to the takeover view, whose callback then ends the wait.
            GalreBexVariable.Instance.TakeoverViewForTitle(new CallBack.NetWorkCallBack(NetworkTakeoverView));
        }
        else
        {
            isSuccess = false;
            isNetWork = false;
        }
    }

    private void NetworkTakeoverView(ErrorCode eCode)
    {
        isSuccess = (eCode == ErrorCode.s_OK);
        isNetWork = false;
    }

    private void DialogCallBack(CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
    }
}
