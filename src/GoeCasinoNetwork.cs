/// <summary>
/// Sends the casino info, slot planning and slot result requests for the shared GoeCasinoInfo,
/// allowing one request of each kind at a time. Each Send method returns early while its in-flight
/// flag is set, then sets the flag and hands a callback to SendCasinoMessege. The matching Recv
/// callback clears the flag and, on success, resets the execution count and slot data. An abort
/// uses the result path with isAbort set; token or no-data errors on a normal result delete the
/// snapshot and restart from the title.
/// </summary>
public class GoeCasinoNetwork {

    /// <summary>
    /// Looked up on every access, so it always uses the GoeCasinoInfo the status manager holds at
    /// that moment.
    /// </summary>
    private GoeCasinoInfo CInfo { get { return GoeDynamicStatusManager.Instance.casinoInfo; } }

    private bool isSendCasinoInfo;
    private bool isSendCasinoSlotPlanning;
    private bool isSendSlotResult;
    /// <summary>
    /// Set by SendCasinoSlotResult so RecvResultMessage can tell an abort from a normal result.
    /// </summary>
    private bool isAbort;

    public GoeCasinoNetwork()
    {

    }
    // ------------------------------------------------------

    // --------------------------------------------------------------------
    /// <summary>
    /// CasinoInfo通信中か
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsSendCasinoInfo()
    {
        return isSendCasinoInfo;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// CasinoSlotPlanning通信中か
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsSendCasinoSlotPlanning()
    {
        return isSendCasinoSlotPlanning;
    }
    
    // --------------------------------------------------------------------
    /// <summary>
    /// CasinoSlotResult通信中か
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsSendCasinoSlotResult()
    {
        return isSendSlotResult;
    }

    // --------------------------------------------------------------------
    /// <summary>
    /// CasinoSlotResult中断通信中か
    /// </summary>
    // --------------------------------------------------------------------
    public bool IsSendCasinoAbort()
    {
        return isSendSlotResult;
    }

    // カジノ中断リクエスト
    public void SendCasinoAbort()
    {
        // Sends an abort only for a snapshot that passed LoadAndConsistency and has a non-zero
        // token; game types other than Slot send nothing.
        if ( !CInfo.IsLoadResumeData() ||
            !CInfo.IsCasinoToken() )
        {
            return;
        }

        if ( CInfo.GemeType == NorvaLix.CasinoGameType.Slot )
        {
            // The slot data is updated and its result calculated with the abort flag before the
            // result request goes out.
            CInfo.casinoSlotData.UpdateDefeatInfo();
            CInfo.casinoSlotData.PostCalcResult(true);

            SendCasinoSlotResult( true );
        }
    }

    // カジノ情報取得リクエスト
    public void SendCasinoInfo()
    {
        // A request already in flight drops the new call instead of queueing it.
        if ( isSendCasinoInfo )
        {
            return;
        }

        isSendCasinoInfo = true;
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack( RecvCasinoInfo );
        SendCasinoMessege( GalreBex.ConnectType.CasinoInfo, cb );
    }
    /// <summary>
    /// Only clears the in-flight flag; nothing else changes on success or error.
    /// </summary>
    private void RecvCasinoInfo( GalreBex.ErrorCode eCode )
    {

        isSendCasinoInfo = false;
        // エラー
        if ( eCode != GalreBex.ErrorCode.s_OK )
        {
            return;
        }
    }

    // カジノ計画リクエスト
    public void SendCasinoSlotPlanning()
    {
        if ( isSendCasinoSlotPlanning )
        {
            return;
        }

        isSendCasinoSlotPlanning = true;
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack( RecvCasinoSlotPlanning );
        SendCasinoMessege( GalreBex.ConnectType.CasinoSlotPlanning, cb );
    }
    private void RecvCasinoSlotPlanning( GalreBex.ErrorCode eCode )
    {

        isSendCasinoSlotPlanning = false;
        // エラー
        if ( eCode != GalreBex.ErrorCode.s_OK )
        {
            return;
        }

        // After a successful plan, the execution count and the slot data's plan state are reset.
        CInfo.executionCount = 0;

        CInfo.casinoSlotData.PlanRecvClear();
    }

    // カジノ結果リクエスト
    public void SendCasinoSlotResult( bool _isAbort)
    {
        // A second call while a result request is pending is dropped, including an abort.
        if ( isSendSlotResult )
        {
            return;
        }

        // 中断か
        isAbort = _isAbort;

        // スタミナ調整
        CInfo.RecoveryStamina();

        // Stamina has been advanced to the current client time before the flag is set and the
        // request sent.
        isSendSlotResult = true;
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack( RecvResultMessage );
        SendCasinoMessege( GalreBex.ConnectType.CasinoSlotResult, cb );
    }
    private void RecvResultMessage( GalreBex.ErrorCode eCode )
    {

        isSendSlotResult = false;
        if ( eCode == GalreBex.ErrorCode.s_OK )
        {

            CInfo.executionCount = 0;

            CInfo.casinoSlotData.ResultRecvClear();
        }
        else if ( eCode == GalreBex.ErrorCode.e_CasinoTokenError ||
            eCode == GalreBex.ErrorCode.e_CasinoNoDataFound )
        {
            // On token or no-data errors, a normal result deletes the saved snapshot for the
            // selected slot and restarts at the title, while an abort ignores them. Other error
            // codes change nothing beyond the flag.
            if ( !isAbort )
            {
                CInfo.Delete( GoeUserStatusManager.Instance.SelectSlot );

                // タイトル画面から
                GoeSceneManager.Instance.GameRestart( false, GoeSceneManager.RestartType.Title );
                return;
            }
        }

    }
    

    // 通信実行
    public void SendCasinoMessege( GalreBex.ConnectType _connectType, CallBack.NetWorkCallBack _cb )
    {
        // Only these three connect types send a request; for any other, the callback is never
        // invoked.
        switch ( _connectType )
        {
            case GalreBex.ConnectType.CasinoInfo:
            // Every request sends the current game type as an int.
            GalreBexVariable.Instance.CasinoInfo( (int)CInfo.GemeType, _cb );
            break;

            case GalreBex.ConnectType.CasinoSlotPlanning:
            // モードはグローバルへ
            GalreBexVariable.Instance.CasinoSlotPlanning( (int)CInfo.GemeType, _cb );
            break;

            case GalreBex.ConnectType.CasinoSlotResult:
            // モードはグローバルへ
            GalreBexVariable.Instance.CasinoSlotResult( (int)CInfo.GemeType, _cb );
            break;
        }
    }
}
