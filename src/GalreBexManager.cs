/*
 * Sends queued server requests one at a time and hands each outcome to its callback as an error
 * code. StartConnect starts a single ConnectQueue coroutine, guarded by NowConnect. ConnectQueue
 * reads the head of five parallel lists, stamps the session fields into the request and waits on
 * Post. Post uses Send for the HTTP round trip and Receive to parse, verify and store the reply. A
 * timeout or network error can lead to a retry dialog that resends the same entry, and a session
 * error leads to one relogin before the resend. StartConnectGetBanner reuses Send and Receive
 * outside the queue.
 */
using UnityEngine;
using System;
using System.Collections;
using GalreBex;
using NorvaLix;

/*
* GalreBexManagerクラス
* 通信管理: GalreBexAPI が積んだリクエストを順番に送信し、応答を保存してコールバックを呼ぶ
*/
public class GalreBexManager : GalreBexDataSave
{
    /// 応答待ちの最大時間(秒)
    public float MaxWaitTime = 20.0f;
    /// 通信エラー時、リトライダイアログを出す前に待つ時間(秒)
    public float networkErrorDummyWaitTime = 5.0f;
    /// HTTPS の接続先を使うか
    public bool useHTTPSNetWork = false;
    /// 接続先の定義 [0] が本番
    public string[] serverUrlDefine = new string[] { "http://203.0.113.10/api/", "http://game-server.example/app/current/" };
    public string[] serverUrlDefineHTTPS = new string[] { "https://203.0.113.10/api/", "https://game-server.example/app/current/" };

    /// サーバーから受け取ったサブバージョン
    private string subVersion = string.Empty;
    /// リトライダイアログの応答待ち
    private bool isRetryDialog = false;
    /// <summary>
    /// Set by RetryDialogCallBack to whether YES was chosen. ConnectQueue reads it right after
    /// RetryDialog finishes to decide whether to resend the head entry.
    /// </summary>
    private bool isRetry = false;

    /// <summary>
    /// 通信の初期化. タイトルからログインへ移る前に呼ばれる.
    /// </summary>
    public void Init()
    {
        // Resets the per-login state. The session key and last error start empty, so the first
        // request sends blank values for them. ReLoginFlg is cleared, so a later session error may
        // trigger a relogin again.
        Version = GoeUserStatusManager.Instance.AppVersion;
        SessionKey = string.Empty;
        LastErrorMsg = string.Empty;
        ReLoginFlg = false;
        NonDrawErrorDialog = false;
    }

    /// <summary>
    /// Returns the sub_version stored by the last successful reply that carried one, or an empty
    /// string before any such reply.
    /// </summary>
    public string GetSubVersion()
    {
        return subVersion;
    }

    /// <summary>
    /// 積まれたリクエストの送信を開始する. 送信中なら、積まれたものは今の送信に続けて送られる.
    /// </summary>
    public void StartConnect()
    {
        // A second call during a run does nothing. Requests added in the meantime are still sent,
        // because ConnectQueue loops until APIActionList is empty.
        if (NowConnect)
        {
            return;
        }
        NowConnect = true;
        StartCoroutine(ConnectQueue());
    }

    /// <summary>
    /// キューの先頭から1件ずつ送信する. 5つのリストは同じインデックスで1件を表す.
    /// </summary>
    private IEnumerator ConnectQueue()
    {
        // Every pass reads index 0. A continue therefore resends the same entry, and an entry
        // leaves the lists only once its outcome is final.
        while (APIActionList.Count > 0)
        {
            CallBack.NetWorkCallBack callBack = (CallBack.NetWorkCallBack)CallBackList[0];
            ConnectType connectType = (ConnectType)ConnectTypelList[0];
            Hashtable hashtable = (Hashtable)HashtableList[0];
            string action = (string)APIActionList[0];
            string cKey = CkeyList[0];

            // These values are written on every attempt. A resend therefore carries the current
            // session key and the error text of the failed attempt.
            hashtable["skey"] = SessionKey;
            hashtable["ver"] = Version;
            hashtable["lasterr"] = LastErrorMsg;
            // Post leaves its result in ErrorCode rather than returning it. The checks below read
            // that field.
            yield return StartCoroutine(Post(action, hashtable, cKey, connectType));

            // 通信できなかった: 待ってからリトライを確認する
            if (ErrorCode == (int)GalreBex.ErrorCode.e_TimeOut || ErrorCode == (int)GalreBex.ErrorCode.e_NetWorkError)
            {
                // With NonDrawErrorDialog set, a timeout or network error is not retried. It falls
                // through to removal and the callback.
                if (!NonDrawErrorDialog)
                {
                    yield return StartCoroutine(RetryDialog(ErrorCode));
                    if (isRetry)
                    {
                        // YES resends the unchanged head entry. NO falls through, and the callback
                        // then receives the timeout or network code.
                        continue;
                    }
                }
            }
            // セッション切れ: 1度だけ再ログインしてから同じリクエストを送り直す
            else if ((ErrorCode == (int)GalreBex.ErrorCode.e_SessionError || ErrorCode == (int)GalreBex.ErrorCode.e_SessionFailed)
                     && !ReLoginFlg && action != "login")
            {
                // ReLoginFlg stays set until some request succeeds. A second session error in a
                // row is therefore passed to the callback instead of relogging forever; the login
                // action itself never takes this path.
                ReLoginFlg = true;
                ReLogin(null);
                continue;
            }

            // All five lists are trimmed together, so they keep sharing one index per request.
            CallBackList.RemoveAt(0);
            ConnectTypelList.RemoveAt(0);
            HashtableList.RemoveAt(0);
            APIActionList.RemoveAt(0);
            CkeyList.RemoveAt(0);

            if (ErrorCode == (int)GalreBex.ErrorCode.s_OK)
            {
                // A success re-arms the one-time relogin for later session errors.
                ReLoginFlg = false;
            }
            else if (!NonDrawErrorDialog && ErrorCode != (int)GalreBex.ErrorCode.e_TimeOut && ErrorCode != (int)GalreBex.ErrorCode.e_NetWorkError)
            {
                // Timeouts and network errors are excluded here because they already went through
                // the retry dialog or were suppressed. The dialog callback only removes the
                // dialog; the queue does not wait for it.
                CallBack.CallBack dialogCallBack = new CallBack.CallBack(ErrorDialogCallBack);
                GoePopUpManager.Instance.CreateDialog(DialogType.OK, dialogCallBack, ErrorCode, null);
            }
            // The suppression flag covers just the request that has finished, so it is cleared
            // before the next entry is sent.
            NonDrawErrorDialog = false;
            Call(callBack, ErrorCode);
        }
        NowConnect = false;
    }

    /// <summary>
    /// 1件を送信し、応答を確認して保存する. 結果は ErrorCode に入る.
    /// </summary>
    private IEnumerator Post(string action, Hashtable hashtable, string cKey, ConnectType connectType)
    {
        // The lambda runs inside Send before the WWW is disposed. It reads isDone, error and text
        // while they are still valid.
        yield return StartCoroutine(Send(action, hashtable, cKey, www =>
        {
            // isDone is still false only when Send stopped waiting at MaxWaitTime.
            if (!www.isDone)
            {
                ErrorCode = (int)GalreBex.ErrorCode.e_TimeOut;
                LastErrorMsg = action + " timeout";
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                ErrorCode = (int)GalreBex.ErrorCode.e_NetWorkError;
                LastErrorMsg = action + " " + www.error;
            }
            else
            {
                // Receive returns either the server's code or a local code for a parse, checksum
                // or save failure.
                ErrorCode = Receive(www.text, connectType);
            }
        }));
    }

    /// <summary>
    /// フォームを作って POST し、終わるか MaxWaitTime が過ぎるまで待つ. 待ち終えた WWW を done に渡す.
    /// </summary>
    private IEnumerator Send(string action, Hashtable hashtable, string cKey, Action<WWW> done)
    {
        string json;
        string csum;
        WWWForm form = CreateWWWForm(hashtable, cKey, out json, out csum);
        WWW www = new WWW(ServerURL + action, form);
        // The deadline uses real time, so Time.timeScale does not stretch it. For example,
        // MaxWaitTime 20 starting at 100.0 s stops waiting at 120.0 s even if the request is
        // unfinished.
        float timeOut = Time.realtimeSinceStartup + MaxWaitTime;
        while (!www.isDone && Time.realtimeSinceStartup < timeOut)
        {
            yield return null;
        }
        // done runs before Dispose, so the callback sees the response and never a disposed object.
        done(www);
        www.Dispose();
    }

    /// <summary>
    /// 応答を解析し、チェックサムを確認して保存する.
    /// </summary>
    private int Receive(string text, ConnectType connectType)
    {
        // A reply that is not a JSON object is reported as a network error, so in the queue it can
        // go through the retry dialog.
        Hashtable ht = GoeJsonDecoder.JsonDecode(text) as Hashtable;
        if (ht == null)
        {
            LastErrorMsg = "reply is not json";
            return (int)GalreBex.ErrorCode.e_NetWorkError;
        }
        // keyChk compares the reply text with its decoded table. When it fails, nothing from the
        // reply is stored.
        if (!keyChk(text, ht))
        {
            LastErrorMsg = "reply checksum";
            return (int)GalreBex.ErrorCode.e_CheckSumError;
        }
        int code = (int)GalreBex.ErrorCode.s_OK;
        // errcode wins over vchk. A reply with only vchk counts as a version error.
        if (ht.ContainsKey("errcode"))
        {
            code = Convert.ToInt32(ht["errcode"]);
        }
        else if (ht.ContainsKey("vchk"))
        {
            code = (int)GalreBex.ErrorCode.e_VersionError;
        }
        // 相棒の削除注意はログインの成功として扱い、SaveLogin がフラグを立てる
        if (code == (int)GalreBex.ErrorCode.e_RequireResetTutorialData && connectType == ConnectType.Login)
        {
            code = (int)GalreBex.ErrorCode.s_OK;
        }
        // On any non-OK code, nothing is stored. The checksum key, session key, sub-version and
        // game data change only for successful replies.
        if (code != (int)GalreBex.ErrorCode.s_OK)
        {
            return code;
        }

        if (ht.ContainsKey("ckey"))
        {
            s_cKey = (string)ht["ckey"];
        }
        if (ht.ContainsKey("skey"))
        {
            SessionKey = (string)ht["skey"];
        }
        if (ht.ContainsKey("sub_version"))
        {
            subVersion = (string)ht["sub_version"];
        }
        // A failing save routine is logged and turned into e_NetException. The request then still
        // ends with a code, and the exception does not escape into the coroutine.
        try
        {
            SaveData(connectType, ht);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            LastErrorMsg = connectType + " " + e.Message;
            return (int)GalreBex.ErrorCode.e_NetException;
        }
        return code;
    }

    /// <summary>
    /// バナー・ティッカー・課金エラーログ. キューを通さず、リトライもダイアログもなしで送る.
    /// </summary>
    public void StartConnectGetBanner(Hashtable hashtable, string action, CallBack.NetWorkCallBack callBack, bool useSession, ConnectType connectType, string cKey)
    {
        // This runs as its own coroutine and ignores NowConnect, so it can overlap with the queue.
        StartCoroutine(ConnectGetBanner(hashtable, action, callBack, useSession, connectType, cKey));
    }

    private IEnumerator ConnectGetBanner(Hashtable hashtable, string action, CallBack.NetWorkCallBack callBack, bool useSession, ConnectType connectType, string cKey)
    {
        // skey is added only on request. lasterr is never sent on this path.
        if (useSession)
        {
            hashtable["skey"] = SessionKey;
        }
        hashtable["ver"] = Version;
        // code starts as the timeout value and keeps it when the WWW did not finish within
        // MaxWaitTime.
        int code = (int)GalreBex.ErrorCode.e_TimeOut;
        yield return StartCoroutine(Send(action, hashtable, cKey, www =>
        {
            if (www.isDone)
            {
                code = string.IsNullOrEmpty(www.error) ? Receive(www.text, connectType) : (int)GalreBex.ErrorCode.e_NetWorkError;
            }
        }));
        Call(callBack, code);
    }

    /// <summary>
    /// 接続種別ごとに応答を保存する.
    /// </summary>
    private void SaveData(ConnectType connectType, Hashtable ht)
    {
        // Chooses the store routine by connect type. A type without a case is still parsed and
        // checked but stores nothing and reports s_OK; two or four types share one routine where
        // the replies are stored alike.
        switch (connectType)
        {
        case ConnectType.SlotCheck:                      SaveSlotData(ht); break;
        case ConnectType.Login:                          SaveLogin(ht); break;
        case ConnectType.GetStartGameData:               SaveStartGameData(ht); break;
        case ConnectType.ReGetStartGameData:             SaveReStartGameData(ht); break;
        case ConnectType.GetStageInfo:                   SaveStageInfo(ht); break;
        case ConnectType.GetStageDetail:                 SaveStageDetail(ht); break;
        case ConnectType.PostMutualFollower:
        case ConnectType.PostFaceBookFriend:             SaveFriendData(ht); break;
        case ConnectType.GetMutualFollower:              SaveMutualFollower(ht); break;
        case ConnectType.GetFaceBookFriend:              SaveFaceBookFriend(ht); break;
        case ConnectType.SearchFriendcd:                 SaveSearchFriendcd(ht); break;
        case ConnectType.FriendRequest:                  SaveFriendRequest(ht); break;
        case ConnectType.GetHelperList:                  SaveHelperList(ht); break;
        case ConnectType.BattlePlanning:                 SaveBattlePlanning(ht); break;
        case ConnectType.BattleRecovery:                 SaveBattleRecovery(ht); break;
        case ConnectType.BattleResult:                   SaveBattleResult(ht); break;
        case ConnectType.BattleAbort:                    SaveBattleAbort(ht); break;
        case ConnectType.GetNewsList:                    SaveNewsList(ht); break;
        case ConnectType.ApprovalFriendRequest:          SaveApprovalFriendRequest(ht); break;
        case ConnectType.ChangeUserEquip:                SaveChangeUserEquip(ht); break;
        case ConnectType.HireNPC:
        case ConnectType.LevelUPNPC:                     SaveHireNPC(ht); break;
        case ConnectType.LearnSkill:                     SaveLearnSkill(ht); break;
        case ConnectType.GetRankingOverAll:
        case ConnectType.GetRankingOverAllFriendList:
        case ConnectType.GetRankingMVP:
        case ConnectType.GetRankingMVPFriendList:        SaveRankingListData(ht, connectType); break;
        case ConnectType.GetLimitRankingDataAll:
        case ConnectType.GetLimitRankingDataFriend:      SaveLimitRankingListData(ht, connectType); break;
        case ConnectType.GetUserStatus:                  SaveUserStatus(ht); break;
        case ConnectType.SellItem:                       SaveSellItem(ht); break;
        case ConnectType.GetFriendList:                  SaveFriendList(ht); break;
        case ConnectType.GetUpgradeResult:               SaveUpgradeResultData(ht); break;
        case ConnectType.GetQuestList:                   SaveQuestListData(ht); break;
        case ConnectType.SlotView:                       SaveSlotView(ht); break;
        case ConnectType.SlotRun:                        SaveSlotRun(ht); break;
        case ConnectType.BuyItemForAndroid:              BuyItemForAndroid(ht); break;
        case ConnectType.BuyItemForIos:                  BuyItemForIos(ht); break;
        case ConnectType.NameChange:                     SaveNameChange(ht); break;
        case ConnectType.AdminPopup:                     SaveAdminPopup(ht); break;
        case ConnectType.UserPopup:                      SaveUserPopup(ht); break;
        case ConnectType.TakeoverView:                   SaveTakeoverView(ht); break;
        case ConnectType.TakeoverViewForTitle:           SaveTakeoverViewForTitle(ht); break;
        case ConnectType.TakeoverRun:                    SaveTakeoverRun(ht); break;
        case ConnectType.PostFriendGift:                 SavePostFriendGift(ht); break;
        case ConnectType.SNSPopup:                       SaveSNSPopUp(ht); break;
        case ConnectType.GetBanner:                      SaveGetBanner(ht); break;
        case ConnectType.ReViewWrote:                    StageReViewWrote(ht); break;
        case ConnectType.WorldMap:                       SaveWorldMap(ht); break;
        case ConnectType.GetTicketData:                  SaveTicketData(ht); break;
        case ConnectType.UrlSchemePresent:               SaveUrlSchemePresent(ht); break;
        case ConnectType.PurchaseHistory:                SavePurchaseHistory(ht); break;
        case ConnectType.Ticker:                         SaveTicker(ht); break;
        case ConnectType.Tips:                           SaveTips(ht); break;
        case ConnectType.GetUserDeck:                    SaveUserDeck(ht); break;
        case ConnectType.ChangeCurrentDeck:              SaveChangeCurrentDeck(ht); break;
        case ConnectType.ChangeNPCFormation:             SaveChangeNPCFormation(ht); break;
        case ConnectType.CheckTicketBonusCampaign:       SaveCheckTicketBonusCampaign(ht); break;
        case ConnectType.CharacterMovie:                 SaveCharacterMovie(ht); break;
        case ConnectType.GetAchievementList:             SaveGetAchievementList(ht); break;
        case ConnectType.GetMixedResult:                 SaveMixedResultData(ht); break;
        case ConnectType.AchievementClear:               SaveAchievementClear(ht); break;
        case ConnectType.GetEventStageLocalNotification: SaveGetEventStageLocalNotification(ht); break;
        case ConnectType.GetPurchaseCampain:             SaveGetPurchaseCampain(ht); break;
        case ConnectType.ExtensionDeck:                  SaveExtensionDeck(ht); break;
        case ConnectType.StartSearch:                    SaveStartSearch(ht); break;
        case ConnectType.ResultSearch:                   SaveResultSearch(ht); break;
        case ConnectType.GetSearchInfo:                  SaveGetSearchInfo(ht); break;
        case ConnectType.EvolutionSupporter:             SaveGEvolutionSupporter(ht); break;
        case ConnectType.CasinoInfo:                     SaveCasinoInfo(ht); break;
        case ConnectType.CasinoSlotPlanning:             SaveCasinoSlotPlanning(ht); break;
        case ConnectType.CasinoSlotResult:               SaveCasinoSlotResult(ht); break;
        case ConnectType.CasinoPurchase:                 SaveCasinoPurchase(ht); break;
        case ConnectType.CasinoPurchaseInfo:             SaveCasinoPurchaseInfo(ht); break;
        case ConnectType.CasinoPrizeExchange:            SaveCasinoPrizeExchange(ht); break;
        case ConnectType.CasinoPrizeExchangeInfo:        SaveCasinoPrizeExchangeInfo(ht); break;
        case ConnectType.GetNumberOfAchievement:         SaveGetNumberOfAchievement(ht); break;
        case ConnectType.MemberPlusOne:                  SaveMemberPlusOne(ht); break;
        case ConnectType.GetServerTime:                  SaveGetServerTime(ht); break;
        }
    }

    /// <summary>
    /// 通信エラーのリトライ確認. YES で isRetry が立つ.
    /// </summary>
    private IEnumerator RetryDialog(int code)
    {
        // Waits shorter than 0.01 seconds are skipped, which lets the delay be switched off by
        // setting it near zero.
        if (networkErrorDummyWaitTime >= 0.01f)
        {
            yield return new WaitForSeconds(networkErrorDummyWaitTime);
        }
        isRetry = false;
        // isRetryDialog is cleared only by RetryDialogCallBack. The loop below holds the queue
        // until the player answers.
        isRetryDialog = true;
        CallBack.CallBack dialogCallBack = new CallBack.CallBack(RetryDialogCallBack);
        GoePopUpManager.Instance.CreateDialog(DialogType.YES_NO, dialogCallBack, code, null);
        while (isRetryDialog)
        {
            yield return null;
        }
    }

    private void RetryDialogCallBack(CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        // Any answer other than YES, including a dialog closed some other way, counts as no retry.
        isRetry = (Type == CallBackType.YES);
        isRetryDialog = false;
    }

    private void ErrorDialogCallBack(CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
    }

    /// <summary>
    /// A null callback is skipped. A throwing callback is logged, so one failing caller cannot stop
    /// the queue or leave NowConnect set.
    /// </summary>
    private void Call(CallBack.NetWorkCallBack callBack, int code)
    {
        if (callBack == null)
        {
            return;
        }
        try
        {
            callBack((GalreBex.ErrorCode)code);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
