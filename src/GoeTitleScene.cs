/*
 * Runs the title screen. On scene init it lays out the title image, buttons and banner for the
 * current orientation, then requests banner data. Through FinGetBanner and UpdateBanner it draws
 * one banner by weight, and the LoadBannerImage coroutine downloads its image or falls back to
 * bundled textures. A screen tap starts startGame, which waits for the AID library, runs the
 * one-time startLoadPatch data load, requires both rule agreements stored in PlayerPrefs, copies
 * tuning values from the text table into shared managers and moves to the login scene. GUIType (0
 * horizontal, 1 vertical) selects the layout and is refreshed on rotation, which also reloads the
 * selected banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using jp.co.dorbevan.GNKCA;

/// <summary>
/// タイトルシーン
/// </summary>
public class GoeTitleScene : BriterenSceneBase
{
    //バナー情報保持レンダラー(横画面時)
    public Renderer mBannerRenderer_H;
    //バナー情報保持レンダラー(縦時)
    public Renderer mBannerRenderer_V;
    //スタートボタン
    public GameObject StartImage;
    //詳しくはボタン
    public GameObject MoreButton;
    //GooglePlus ログインボタン
    public GameObject GooglePlusButton;
    // TAPから始める画像
    public GameObject[] BannerIamge;
    // バナー背景
    public UISprite[] BannerBG;
    //TWEEN
    public TweenPosition MoreTween;

    //ユーザIDの確認のクラス
    public GoeIDCheck IDCheck;

    //タップクリック後の遷移先
    string URL;

    //配信しているバナーの情報
    Hashtable SelectHT;

    //画面のタイプ
    int GUIType;

    //スタートしたか
    bool StartGame;

    //スタートボタン座標(横画面時, 縦時)
    public Vector3[] StartImagePos;
    //詳しくはボタン座標(横画面時, 縦時)
    public Vector3[] MoreImagePos;

    //スタートボタンTween座標(横画面時, 縦時)
    public Vector3[] StartImageTweenPos;
    //詳しくはボタンTween座標(横画面時, 縦時)
    public Vector3[] MoreImageTweenPos;

    //GooglePlusボタン座標
    public Vector3[] GooglePlusPos;

    //確認ダイアログで使うサウンド
    public AudioClip seClip;

    //広告バナーが取得できなかった場合に表示するバナー(横画面時)
    public Texture2D WidthTex;
    //広告バナーが取得できなかった場合に表示するバナー(縦時)
    public Texture2D HeightTex;

    //メンテナンスバナー（横）
    public Texture2D mWidthTex;
    //メンテナンスバナー（縦）
    public Texture2D mHeightTex;

    //タイトル表示用レンダラー
    public Renderer mTitleRenderer;
    //タイトル表示用画像
    public GameObject mTitleTexImage;
    //タイトルの横向き用（横１７７７：縦１００程度）
    public Texture2D mTitleTexH;
    //タイトルの横向き用オリジナルサイズ格納
    public Vector2[] mTitleTexHOrgSize;
    //タイトルの縦向き用（横５６２５：縦１００程度）
    public Texture2D mTitleTexV;
    //タイトルの縦向き用オリジナルサイズ格納
    public Vector2[] mTitleTexVOrgSize;

    //フェードのアルファ値用
    public UITweener maskTween;
    //フェードの当たり判定用
    Collider maskCollider = null;
    //メモリ不足ポップアップの開放待ちフラグ
    bool memoryWarningDialogFlag = false;

    //ロードするExcelTable
    public string[] loadDataTables;

    // ロードするアセットバンドル
    public string[] preloadAssetBundles;

    //規約への同意ポップアップ用のスクリプト
    public GoeRulePopup scrRulePopup;

    //データ復旧ポップのスクリプト
    public GoeDataRecovery scrDataRecovery;

    // テキスト制御用コントローラ一覧
    private GoeTextController[] textControllers;

    //一回だけ処理させるためのフラグ
    private bool tapScreenFlag = false;
    /// <summary>
    /// Set only after every startLoadPatch step has finished; later calls then return at once. A
    /// call made while an earlier run is still in progress is not blocked by it.
    /// </summary>
    private bool loadPatchFlag = false;

    //ウエブビューアのプレファブ
    public GameObject WebViewerPrefab;
    //ウエブビューアのスクリプト
    public WebViewer WebViewerScr;

    /// <summary>
    /// True while a web viewer opened from TapMore is up. TapBanner, TapMore and TapGooglePlusLogin
    /// return early while it is set, and CloseWebView clears it.
    /// </summary>
    private bool openWebViewer = false;

    //使用ブラウザ種別
    private int UseBrowser = -1;

    //バージョン文字列表示ラベル
    public UILabel VersionLabel;

    //ユーザIDの確認ボタン位置Root
    public GameObject IDCheckButtonRoot;
    //ユーザIDの確認ボタン
    public GameObject IDCheckButton;

    //デバック用情報表示
    public UIPanel DebugInfoPanel;
    /// <summary>
    /// These labels are enabled and filled by InitDebugInfo only when the game server is not the
    /// first entry of either server URL table. LoginID holds three labels, for login slots 0 to 2.
    /// </summary>
    public UILabel AppVersion;
    public UILabel SubVersion;
    public UILabel BuildVersion;
    public UILabel GameServer;
    public UILabel PatchServer;
    public UILabel[] LoginID;

    /// <summary>
    /// Banner download now in progress. LoadBannerImage sets it and CancelLoadBannerImage disposes
    /// it, so it must be null whenever no download is active.
    /// </summary>
    private WWW nowLoadingWWW = null;
    /// <summary>
    /// Banner entry handed to LoadBannerImage; null makes that coroutine show the maintenance or
    /// default texture instead of downloading.
    /// </summary>
    private Hashtable loadingData;
    /// <summary>
    /// Set when the app is paused, so OnApplicationPause acts only on a resume that follows a
    /// recorded pause.
    /// </summary>
    private bool NowApplicationPause;

    //音量
    public float volume = 1.0f;
    //ピッチ
    public float pitch = 1.0f;

    /// <summary>
    /// Jump URL paired with the default banner texture, used when there is no banner data or the
    /// download fails.
    /// </summary>
    public string DefaultURL = string.Empty;
    /// <summary>
    /// Jump URL paired with the maintenance banner textures.
    /// </summary>
    public string mDefaultURL = string.Empty;

    // 初期化時にタイトルバナー横向き幅
    public float mTitleBannerSizeH = 307f;
    // タイトルバナー調整用 縦横1777(16:9)フルスクリーン時のテクスチャ拡縮
    public float TitleTexH1777Scale = 0.9f;
    /// <summary>
    /// Same factor for the vertical title, reached as the height-to-width ratio falls from 0.75 to
    /// 0.5625.
    /// </summary>
    public float TitleTexV1777Scale = 0.9f;

    //IDチェックメニュー用フレンドコード
    List<int> FriednCodeList = new List<int>();

    /// <summary>
    /// PlayerPrefs keys; startGame proceeds only when each holds 1, and it shows the popup for the
    /// first key that does not.
    /// </summary>
    public string AgreeRule = "AgreeRule_2";
    public string AgreeRule2 = "AgreeRule2_2";

    public bool ForceLocalNotificationDeleteFlg = true;


    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {

        //ネットワーク情報をデバックパネルに表示する
        InitDebugInfo();

        // Both branches move the ID-check button root to the origin; only the Google Play Games
        // button hiding differs. LateUpdate may still hide it later, once sign-in succeeds.
        if (!GoeUserStatusManager.Instance.UseGooglePlayGameService)
        {
            //流通インストールだったらGoogleログインボタンを削除する
            GooglePlusButton.SetActiveRecursively(false);

            //IDチェック画面ボタンをずらす
            IDCheckButtonRoot.transform.localPosition = Vector3.zero;
        }
        else
        {
            //IDチェック画面ボタンをずらす
            IDCheckButtonRoot.transform.localPosition = Vector3.zero;
        }
    }

    void OnDestroy()
    {
        // Stops the banner coroutine and disposes any pending download so neither outlives the
        // scene.
        CancelLoadBannerImage();
    }

    void OnApplicationPause(bool pause)
    {
        // Pause callbacks outside play mode are ignored.
        if (!Application.isPlaying)
        {
            return;
        }

        if (pause == true)
        {
            this.NowApplicationPause = true;
        }
        else
        {
            if (this.NowApplicationPause == false)
            {
                return;
            }
            this.NowApplicationPause = false;

            // On a resume that follows a recorded pause, any open web viewer is closed.
            if (WebViewerScr != null)
            {
                WebViewerScr.Close();
            }
        }
    }

    /// <summary>
    /// LateUpdate
    /// </summary>
    void LateUpdate()
    {
        // Polled every frame: once sign-in succeeds the login button is hidden, and the activeSelf
        // check keeps this from repeating.
        if (GooglePlusButton.activeSelf
            && PlayGameServices.isSignedIn()
            )
        {
            GooglePlusButton.SetActive(false);

            //IDチェック画面ボタンをずらす
            IDCheckButtonRoot.transform.localPosition = Vector3.zero;
        }
    }

    //シーン活性化時に呼ばれます。
    void OnEnable()
    {
        //バックキー(ESCキー)の取得開始
        BriterenInputManager.inputBackButtonEvent += inputBackButtonEvent;
    }

    //シーン非活性化時に呼ばれます。
    void OnDisable()
    {
        //バックキー(ESCキー)の取得終了
        BriterenInputManager.inputBackButtonEvent -= inputBackButtonEvent;
    }

    #region シーンステートから引用した初期化処理

    //シーンの初期化
    public override void SceneInit()
    {
        //マルチタッチを禁止する
        Input.multiTouchEnabled = false;

        // GUIType 0 is horizontal and 1 vertical; it indexes BannerIamge and is passed along with
        // banner tap counts.
        GUIType = 0;

        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;
        }

        //フェードイン
        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);

        // タイトルBGM ロゴが絡むのでボリューム変更
        GoeSoundManager2.Instance.PlayAssetBgm("P_BGM_Title", 0.5f);

        // テキストコントローラを一覧取得
        this.textControllers = GetComponentsInChildren<GoeTextController>();

        //使用端末の確認(iPhone or Android or NaCl or WebPlayer)
        CheckTerminalType();


        UpdatePanel();

        // The mask starts fully transparent and hidden, with its collider off, until a load shows
        // it.
        if (maskTween)
        {
            UIWidget maskWidget = maskTween.GetComponent<UIWidget>();
            if (maskWidget)
            {
                maskWidget.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            }
            DispMask(false);
        }

        // Banner data arrives asynchronously; FinGetBanner runs UpdateBanner whatever error code
        // is passed.
        CallBack.NetWorkCallBack cb = new CallBack.NetWorkCallBack(this.FinGetBanner);
        GalreBexVariable.Instance.GetBanner(cb);

        // After a fixed 0.51 s delay the rotation setting for game start is applied.
        StartCoroutine(this.WaitFadeIn());

        //バージョン文字列を出す。
        VersionLabel.text = GoeDataTableManager.Instance.GetText(Constants_Define.GUI_Text_Base_ID + 102) + GoeUserStatusManager.Instance.ViewAppVersion;

        //IDチェック画面ボタンの表示チェック
        CheckIDCheckButtonDraw();
    }


    /// <summary>
    /// Finishes at once when no asset bundle is loading; otherwise it waits only to the end of one
    /// frame, not until the loads finish.
    /// </summary>
    System.Collections.IEnumerator WaitLoadFont()
    {
        if (BriterenPatchManager.Instance.GetLoadingAssetBundleCount() == 0)
        {// ロードすべき物がなければ終了
            yield break;
        }

        yield return new WaitForEndOfFrame();

    }

    void FinGetBanner(GalreBex.ErrorCode eCode)
    {
        UpdateBanner();
    }

    IEnumerator WaitFadeIn()
    {
        yield return new WaitForSeconds(0.51f);

        GoeOptionSettings.Instance.GameStartScreenRotation();
    }

    //シーンの開放
    public override void SceneRelease()
    {
        // Only reports release completion to the scene manager.
        GoeSceneManager.Instance.FinSceneRelease();
    }

    //画面回転中にアクティブになっているスクリプトにSendMessageが呼ばれる。
    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        //カメラにアタッチされているスクリプトを回転させたいので
        //カメラにメッセージを送る。
        BroadcastMessage("ChangeScreenRotationStretch", null, SendMessageOptions.DontRequireReceiver);

        // GUIType is recomputed before UpdatePanel and the banner reload, which both depend on the
        // new orientation.
        GUIType = 0;

        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            GUIType = 1;
        }

        UpdatePanel();

        //バナー再ロード
        CancelLoadBannerImage();
        // The banner already drawn (SelectHT) is reloaded rather than drawn again, so the same
        // entry's image for the new orientation is fetched. If none was drawn, the fallback
        // texture is shown.
        loadingData = SelectHT;

        // Started by name so that StopCoroutine("LoadBannerImage") in CancelLoadBannerImage can
        // stop it; Unity stops only string-started coroutines that way.
        StartCoroutine("LoadBannerImage");

        //同意書を表示しているかチェックし、画面昨転を行う
        scrRulePopup.ChangeScreenRotation();

        if (WebViewerScr != null)
        {
            WebViewerScr.UpdateinlineWebView();
        }
    }
    #endregion

    /// <summary>
    /// 使用端末を確認する
    /// </summary>
    private void CheckTerminalType()
    {
        // Runs only while no terminal type is stored, so the first detection sticks. The Windows
        // editor maps to Android, the macOS editor to iPhone, and unlisted platforms to WebPlayer.
        if (GoeUserStatusManager.Instance.getTerminalType() == NorvaLix.TerminalType.NONE)
        {
            Debug.Log("CheckTerminalType()");

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.iPhone);
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.Android);
            }
            else if (Application.platform == RuntimePlatform.NaCl)
            {
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.NaCl);
            }
            else if (Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.WebPlayer);
            }
            else if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                //端末情報取得できないのでAndroidにしておく
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.Android);
            }
            else if (Application.platform == RuntimePlatform.OSXEditor)
            {
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.iPhone);
            }
            else
            {
                GoeUserStatusManager.Instance.setTerminalType(NorvaLix.TerminalType.WebPlayer);
            }
        }
    }

    public void UpdatePanel()
    {
        //一旦、画像を消す
        BannerIamge[0].active = false;
        BannerIamge[1].active = false;

        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            StartImage.transform.localPosition = StartImagePos[0];
            MoreButton.transform.localPosition = MoreImagePos[0];
            MoreTween.from = MoreImagePos[0];
            MoreTween.to = MoreImageTweenPos[0];
            BannerBG[0].enabled = true;
            BannerBG[1].enabled = false;

            GooglePlusButton.transform.localPosition = GooglePlusPos[0];

            // The title is scaled so its original height matches the horizontal manual height,
            // then shrunk by aspect. InverseLerp gives 0 at 4:3 and 1 at 16:9, so with
            // TitleTexH1777Scale 0.9 a 1920x1080 screen multiplies the scale by about 0.9 and a
            // 1024x768 one by 1.0. Ratios outside that range clamp.
            mTitleRenderer.material.mainTexture = mTitleTexH;
            float tmp_base_h = GoeSceneManager.Instance.GetHorizonManualHeight();
            float tmp_scale = tmp_base_h / mTitleTexHOrgSize[0].y;

            float tmp_ratio = (GoeGenericFunction.Instance.Width / (float)GoeGenericFunction.Instance.Height);

            float tmp_lerp_ratio = Mathf.InverseLerp(1.3333f, 1.7777f, tmp_ratio);

            tmp_scale *= Mathf.Lerp(1.0f, this.TitleTexH1777Scale, tmp_lerp_ratio);

            // y moves the image down by half its scaled original height. x is then replaced by
            // minus half of mTitleBannerSizeH, giving -153.5 with the default 307. The local scale
            // uses a tenth of the original size on x and z.
            Vector3 tmp_pos = new Vector3(mTitleTexHOrgSize[0].x * 0.5f, -(mTitleTexHOrgSize[0].y * 0.5f), 0.0f) * tmp_scale;

            float tmp_pos_offset = 0.0f;

            tmp_pos_offset -= mTitleBannerSizeH * 0.5f;

            tmp_pos.x = tmp_pos_offset;

            mTitleTexImage.transform.localPosition = tmp_pos;
            mTitleTexImage.transform.localScale = new Vector3(mTitleTexHOrgSize[0].x * 0.1f, 1.0f, mTitleTexHOrgSize[0].y * 0.1f) * tmp_scale;
        }
        else
        {
            StartImage.transform.localPosition = StartImagePos[1];
            MoreButton.transform.localPosition = MoreImagePos[1];
            MoreTween.from = MoreImagePos[1];
            MoreTween.to = MoreImageTweenPos[1];
            BannerBG[0].enabled = false;
            BannerBG[1].enabled = true;

            GooglePlusButton.transform.localPosition = GooglePlusPos[1];

            // Here the scale uses the original width: manual height times height/width, divided by
            // mTitleTexVOrgSize[0].x. The extra factor is 1.0 at a ratio of 0.75 or more and
            // TitleTexV1777Scale at 0.5625 or less, and x of the position is fixed at 0.
            mTitleRenderer.material.mainTexture = mTitleTexV;
            float tmp_base_w = 1.0f;
            float tmp_ratio = (GoeGenericFunction.Instance.Height / (float)GoeGenericFunction.Instance.Width);
            float tmp_base_h = GoeSceneManager.Instance.GetVerticalManualHeight();
            float tmp_scale = (tmp_base_h * tmp_ratio / mTitleTexVOrgSize[0].x) * tmp_base_w;

            float tmp_lerp_ratio = Mathf.InverseLerp(0.75f, 0.5625f, tmp_ratio);

            tmp_scale *= Mathf.Lerp(1.0f, this.TitleTexV1777Scale, tmp_lerp_ratio);

            Vector3 tmp_pos = new Vector3(mTitleTexVOrgSize[0].x * 0.5f, -(mTitleTexVOrgSize[0].y * 0.5f) , 0.0f) * tmp_scale;

            tmp_pos.x = 0.0f;

            mTitleTexImage.transform.localPosition = tmp_pos;
            mTitleTexImage.transform.localScale = new Vector3(mTitleTexVOrgSize[0].x * 0.1f, 1.0f, mTitleTexVOrgSize[0].y * 0.1f) * tmp_scale;
        }
    }

    /// <summary>
    /// アドネットワークからバナー画像を取得する
    /// </summary>
    private void UpdateBanner()
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a banner
        // callback arriving after the scene is gone only clears the maintenance flag.
        if (this == null)
        {
            GoeDynamicStatusManager.Instance.MaintenanceBanner = false;
            return;
        }

        BannerIamge[GUIType].active = false;
        ArrayList tmp_array_list = GoeDynamicStatusManager.Instance.BannerData;

        // With no banner data the coroutine runs with null loadingData and shows the maintenance
        // or default texture; SelectHT keeps whatever it held before.
        if (tmp_array_list == null || 0 >= tmp_array_list.Count)
        {// 広告バナー失敗時
            this.CancelLoadBannerImage();
            this.loadingData = null;
            this.StartCoroutine("LoadBannerImage");

            return;
        }

        //最大表示ＩＤを得る
        int BannerMaxNum = 0;
        // Only entries with banner_id count toward the maximum. If it exceeds the stored newest
        // ID, the new maximum is recorded and the information mark flag is set.
        for (int i = 0; i < tmp_array_list.Count; i++)
        {
            Hashtable HT = (Hashtable)tmp_array_list[i];

            if (HT.ContainsKey("banner_id"))
            {
                if (BannerMaxNum < (int)HT["banner_id"])
                {
                    BannerMaxNum = (int)HT["banner_id"];
                }
            }
        }

        if (GoeUserStatusManager.Instance.GetNewBannerID() < BannerMaxNum)
        {
            GoeDynamicStatusManager.Instance.MaxNewBannerID = BannerMaxNum;
            GoeDynamicStatusManager.Instance.DrawCaptureInformationMark = true;
        }


        // Orders the list by ascending banner_id: each later entry with a smaller ID is swapped
        // into slot i. This builds the cumulative weights below in a fixed ID order.
        for (int i = 0; i < tmp_array_list.Count; i++)
        {
            for (int j = i; j < tmp_array_list.Count; j++)
            {
                Hashtable HT = (Hashtable)tmp_array_list[i];
                Hashtable HT2 = (Hashtable)tmp_array_list[j];

                if ((int)HT["banner_id"] > (int)HT2["banner_id"])
                {
                    Hashtable HT3 = (Hashtable)tmp_array_list[i];
                    tmp_array_list[i] = (Hashtable)tmp_array_list[j];
                    tmp_array_list[j] = HT3;
                }
            }
        }

        int sum = 0;

        ArrayList aryProbList = new ArrayList();

        //比率合計値を作る
        for (int i = 0; i < tmp_array_list.Count; i++)
        {
            // Negative weights count as 0. aryProbList holds running totals, so weights 10, 0, 30
            // give 10, 10, 40.
            int SelProb = 0;

            Hashtable HT = (Hashtable)tmp_array_list[i];

            SelProb = (int)HT["prob"];

            if (SelProb < 0)
            {
                SelProb = 0;
            }

            sum += SelProb;
            aryProbList.Add(sum);
        }

        // 抽選
        int target_rate = UnityEngine.Random.Range(0, sum + 1);

        int nextIndex = 0;
        // どの範囲に属しているかを特定
        for (int i = 0; i < aryProbList.Count; i++)
        {
            if ((int)aryProbList[i] >= target_rate)
            {
                nextIndex = i;
                break;
            }
        }

        Hashtable tmp_Hashtable = (Hashtable)tmp_array_list[nextIndex];

        // URL and UseBrowser keep their earlier values when the chosen entry lacks these keys.
        if (tmp_Hashtable.ContainsKey("jump_url"))
        {
            URL = (string)tmp_Hashtable["jump_url"];
        }

        if (tmp_Hashtable.ContainsKey("use_browser"))
        {
            UseBrowser = (int)tmp_Hashtable["use_browser"];
        }

        //タップクリック時にメッセージを投げるために確保
        SelectHT = tmp_Hashtable;

        // Any earlier download is cancelled before the new one starts, because the coroutine and
        // nowLoadingWWW are shared.
        this.CancelLoadBannerImage();
        this.loadingData = tmp_Hashtable;
        StartCoroutine("LoadBannerImage");
    }

	private void CancelLoadBannerImage()
	{
		// Stops the coroutine first so it cannot use nowLoadingWWW after disposal. loadingData is
		// cleared too, so callers set it only after calling this.
		this.StopCoroutine("LoadBannerImage");

		this.loadingData = null;

		try
		{
			if (this.nowLoadingWWW != null)
			{
				this.nowLoadingWWW.Dispose();
			}
		}
		catch
		{
			GoeLogManager.Instance.LogWarning("CancelLoadBannerImage() catch.");
		}

		this.nowLoadingWWW = null;
	}

    private IEnumerator LoadBannerImage()
    {
        // Null loadingData skips the download. When MaintenanceBanner is set, the maintenance
        // textures and mDefaultURL are used; otherwise the default textures and DefaultURL.
        if (this.loadingData == null)
        {
            if (GoeDynamicStatusManager.Instance.MaintenanceBanner)
            {
                //メンテナンスバナー表示フラグが立っていたら
                if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
                {
                    mBannerRenderer_H.material.mainTexture = mWidthTex;
                }
                else
                {
                    mBannerRenderer_V.material.mainTexture = mHeightTex;
                }
                URL = mDefaultURL;
            }
            else
            {
                //デフォルトテクスチャを設定する
                if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
                {
                    mBannerRenderer_H.material.mainTexture = WidthTex;
                }
                else
                {
                    mBannerRenderer_V.material.mainTexture = HeightTex;
                }
                URL = DefaultURL;
            }
            BannerIamge[GUIType].active = true;
            yield break;
        }

        // Both renderers are blanked while the download runs, so no earlier banner stays visible.
        mBannerRenderer_H.material.mainTexture = null;
        mBannerRenderer_V.material.mainTexture = null;

        this.nowLoadingWWW = null;
        bool error = false;

        try
        {
            // img1_url is used in horizontal layout and img2_url in vertical. If the constructor
            // throws, the coroutine ends without showing the banner image.
            if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
            {
                this.nowLoadingWWW = new WWW((string)this.loadingData["img1_url"]);
            }
            else
            {
                this.nowLoadingWWW = new WWW((string)this.loadingData["img2_url"]);
            }

            error = false;
        }
        catch
        {
            GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(1).");
            error = true;
        }

        if (error == true)
        {
            try
            {
                if (this.nowLoadingWWW != null)
                {
                    this.nowLoadingWWW.Dispose();
                }
            }
            catch
            {
                GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(2).");
            }

            this.nowLoadingWWW = null;

            yield break;
        }

        // Yielding a WWW resumes the coroutine when the download finishes or fails.
        yield return this.nowLoadingWWW;

        try
        {
            if (this.nowLoadingWWW.error != null)
            {
                error = true;
            }
        }
        catch
        {
            GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(3).");
            error = true;
        }

        // On success the texture goes to the renderer for the current orientation and URL keeps
        // the banner's jump URL. On error the default texture and DefaultURL replace them.
        if (error == false)
        {
            if (this.nowLoadingWWW.texture != null)
            {
                Texture2D tmp_tex = this.nowLoadingWWW.texture;

                if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
                {
                    mBannerRenderer_H.material.mainTexture = tmp_tex;
                }
                else
                {
                    mBannerRenderer_V.material.mainTexture = tmp_tex;
                }
            }
        }
        else
        {
            //取得できなかった場合はデフォルト画像を設定
            GoeLogManager.Instance.LogWarning("LoadBannerImage() error.");

            if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
            {
                mBannerRenderer_H.material.mainTexture = WidthTex;
            }
            else
            {
                mBannerRenderer_V.material.mainTexture = HeightTex;
            }
            URL = DefaultURL;
        }

        // In vertical layout the banner width follows the height-to-width ratio divided by the UI
        // root x scale, and its height is a fifth of the width. A ratio of 0.5625 with root scale
        // 1 gives x 1.129 and y 0.2258.
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL)
        {
            float Diff = (GoeGenericFunction.Instance.Height / (float)GoeGenericFunction.Instance.Width);

            Vector3 S = BannerIamge[GUIType].transform.localScale;
            S.x = ((Diff + 0.002f) * 2.0f) / GoeSceneManager.Instance.uiRoot.transform.localScale.x;
            S.y = S.x / 5.0f;
            BannerIamge[GUIType].transform.localScale = S;
        }

        BannerIamge[GUIType].active = true;

        // The finished download is disposed and the field cleared, so CancelLoadBannerImage has
        // nothing left to dispose.
        try
        {
            if (this.nowLoadingWWW != null)
            {
                this.nowLoadingWWW.Dispose();
            }
        }
        catch
        {
            GoeLogManager.Instance.LogWarning("LoadBannerImage() catch(4).");
        }

        this.nowLoadingWWW = null;
    }

    /// <summary>
    /// ウエブビューアを描画する
    /// </summary>
    public void DrawWebView(string url)
    {
        //ビューアのコールバックを用意
        CallBack.WebViewCallBack cb = new CallBack.WebViewCallBack(CloseWebView);


        // The viewer is parented to this scene object. CloseWebView, passed as its callback,
        // clears the reference and the open flag and hides the mask.
        GameObject tmp_dummy_object = Instantiate(WebViewerPrefab);

        if (tmp_dummy_object != null)
        {
            tmp_dummy_object.transform.parent = this.transform;

            this.WebViewerScr = tmp_dummy_object.GetComponent<WebViewer>();

            if (WebViewerScr != null)
            {
                WebViewerScr.Url = url;
                WebViewerScr.StartWebView(cb);
            }
        }
    }

    //ウエブビューアを閉じる事が出来る状態になったときに呼ばれるコールバック
    private void CloseWebView()
    {
        if (WebViewerScr != null)
        {
            WebViewerScr = null;
        }

        this.openWebViewer = false;
        DispMask(false);
        return;
    }

    public void TapBanner()
    {
        if (StartGame == true)
        {
            return;
        }

        if (openWebViewer == true)
        {
            return;
        }

        // Ignored after the start was tapped or while a TapMore viewer is open. The tap is
        // recorded with the banner ID, or 99999 for the maintenance banner and 99998 for the
        // default one, together with GUIType.
        if (SelectHT != null)
        {
            GoeUserStatusManager.Instance.SetTapTitleBannerNum((int)SelectHT["banner_id"], GUIType);
        }
        else if (GoeDynamicStatusManager.Instance.MaintenanceBanner)
        {
            GoeUserStatusManager.Instance.SetTapTitleBannerNum(99999, GUIType);
        }
        else
        {
            GoeUserStatusManager.Instance.SetTapTitleBannerNum(99998, GUIType);
        }

        //新しいネットワークと古いのとでは開きかたが違う
        //旧ハイパースの方はUnity側でWeb開く。
        if (UseBrowser == 0)
        {
            // UseBrowser 0 opens the in-app viewer after the one-time patch load. Any other value,
            // including the initial -1, opens the system browser and hides the mask.
            StartCoroutine(this.WaitDrawWebView(URL));
        }
        else
        {
            Application.OpenURL(URL);
            DispMask(false);
        }
    }

    private IEnumerator WaitDrawWebView(string _url)
    {
        // startLoadPatch(true) shows the mask on its first run and leaves it on; the viewer's
        // close callback hides it.
        yield return StartCoroutine(this.startLoadPatch(true));

        DrawWebView(_url);
    }



    //画面がタッチされた時に呼び出し検出される
    public void TapScreen()
    {
        // Without network reachability a notice dialog is shown. Its QuitGame callback only
        // removes the dialog, so the player can tap again.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            CallBack.CallBack cb = new CallBack.CallBack(QuitGame);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, Constants_Define.GUI_Text_Base_ID + 3, Constants_Define.GUI_Text_Base_ID + 4);

            return;
        }


        if (tapScreenFlag == true)
        {
            //処理済みならスキップする
            return;
        }
        // Blocks repeated taps while startGame runs. startGame resets the flag when it stops for a
        // rule popup or SceneMove, so a later tap can retry.
        tapScreenFlag = true;

        //スタートしたフラグ
        StartGame = true;

        StartCoroutine(this.startGame());
    }

    /// <summary>
    /// Load order matters. The hash list is checked before query-string mode and table loading, and
    /// the tables load before the icon, event icon and tutorial setup that read them. Language and
    /// fonts settle before the text controllers refresh.
    /// </summary>
    public IEnumerator startLoadPatch(bool startMaskOn, bool endMaskOff = false)
    {
        if (loadPatchFlag != true)
        {
            // 最初且つ必須のパッチＤＬを行う
            if (startMaskOn == true)
            {
                DispMask(true);
            }

            // The wait circle stays up across all loads and is hidden before the optional mask
            // removal.
            GoePopUpManager.Instance.DrawWaitCircleNonText(true);
            yield return new WaitForSeconds(0.31f);

            yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
            BriterenPatchManager.Instance.SetupQueryStringMode();

            //ExcelTableセット＆ロード
            GoeDataTableManager.Instance.LoadAllTable();
            yield return StartCoroutine(GoeDataTableManager.Instance.WaitAllLoading());

            // スキルアイコン用アトラステーブルを初期化
            GoeIconManager2.Instance.Init();

            // イベントガチャアイコン用アトラステーブルを初期化
            GoeEventStageIconManager.Instance.Init();

            // チュートリアルで表示する情報を構築
            NorvaLixManager.Instance.InitTutorialData();

            // 指定のバンドルを予めロードしておく
            if (this.preloadAssetBundles != null)
            {
                // Null or empty entries are skipped; each bundle finishes loading before the next
                // starts.
                foreach (string assetPath in this.preloadAssetBundles)
                {
                    if (!string.IsNullOrEmpty(assetPath))
                    {
                        yield return StartCoroutine(BriterenPatchManager.Instance.WaitLoadAssetBundle(assetPath));
                    }
                }
            }

            yield return new WaitForEndOfFrame();
            // 設定の更新
            GoeOptionSettings.Instance.GameStartSettingLanguage();

            yield return new WaitForEndOfFrame();

            // Waits frame by frame until the font asset is loaded, then reapplies every text
            // controller found in SceneInit so labels use the new language.
            while (GoeOptionSettings.Instance.LodingFontAsset)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();

            if (this.textControllers != null)
            {
                foreach (GoeTextController tc in this.textControllers)
                {
                    if (tc)
                    {
                        tc.UpdateText();
                    }
                }
            }

            yield return new WaitForSeconds(0.05f);

            GoeStageAdjuster.Instance.initialize();

            GoePopUpManager.Instance.DrawWaitCircleNonText(false);

            // endMaskOff hides the mask and waits 0.3 s for its fade; otherwise the mask stays for
            // the caller to remove.
            if (endMaskOff == true)
            {
                DispMask(false);

                yield return new WaitForSeconds(0.3f);
            }

            loadPatchFlag = true;
        }
    }

    private IEnumerator startGame()
    {
		// AIDライブラリの初期化
		yield return StartCoroutine(this.ReadyAID());

        // AID readiness is awaited first (bounded by ReadyAID). The tables must be loaded before
        // the rule checks and the GetText reads below.
        yield return StartCoroutine(this.startLoadPatch(true));

        // Each agreement key must hold exactly 1, and the rules popup comes before the privacy
        // one. The tap flag is reset, so a tap after agreeing reruns this method, and its patch
        // load then returns at once.
        if (PlayerPrefs.GetInt(AgreeRule, 0) != 1)
        {//キレくれ文言表示

            scrRulePopup.ShowRulePopup(GoeRulePopup.POPUP_TYPE.RULES);

            tapScreenFlag = false;
            yield break;
        }
        else if (PlayerPrefs.GetInt(AgreeRule2, 0) != 1)
        {//プライバシー文言表示

            scrRulePopup.ShowRulePopup(GoeRulePopup.POPUP_TYPE.PRIVACYPOLICY);

            tapScreenFlag = false;
            yield break;
        }

        //同意書出して決断下すまで次のシーンに移行しない
        if (SceneMove == true)
        {
            // This method sets SceneMove true further down, so a run after that point stops here,
            // clears the tap flag and hides the mask.
            tapScreenFlag = false;
            DispMask(false);
            yield break;
        }

        //接続エラー時のダミーウエイトを行う
        // Excelからの取得 
        try
        {
            // Each try block below stands alone, so a bad value skips only the rest of its own
            // block. A wait text of "2.5" sets 2.5 s on both network managers, "90" is clamped to
            // 60, and a non-number throws and is logged.
            string dummyWaitStr = GoeDataTableManager.Instance.GetText(800000002);
            if (!string.IsNullOrEmpty(dummyWaitStr))
            {
                float dummyWaitTime = Mathf.Clamp(float.Parse(dummyWaitStr), 0.0f, 60.0f);

                GoeLogManager.Instance.Log("Network Error DummyWaitTime ->" + dummyWaitTime);

                GalreBexVariable.Instance.networkErrorDummyWaitTime = dummyWaitTime;

                BriterenPatchManager.Instance.networkErrorDummyWaitTime = dummyWaitTime;
            }
        }
        catch (System.Exception ex) { GoeLogManager.Instance.Log("ネットワークダミーウエイトタイム設定例外発生 ->" + ex); }

        // クリティカル、ブロック直値設定
        try
        {
            string criticalRituStr = GoeDataTableManager.Instance.GetText(800000921);
            string criticalRateStr = GoeDataTableManager.Instance.GetText(800000922);

            // The base critical rate is stored as read, while the critical damage value is divided
            // by 100, so "150" becomes 1.5. A parse failure here also skips the over-critical and
            // finishing-blow values below.
            if (!string.IsNullOrEmpty(criticalRituStr))
            {
                int criticalRitu = int.Parse(criticalRituStr);

                GoeDynamicStatusManager.Instance.battleBaseCriticalRate = criticalRitu;
            }

            if (!string.IsNullOrEmpty(criticalRateStr))
            {
                int criticalRate = int.Parse(criticalRateStr);

                GoeDynamicStatusManager.Instance.battleCriticalDamageRitu = criticalRate / 100f;
            }

            string overCriticalPower = GoeDataTableManager.Instance.GetText(800001701);
            if (!string.IsNullOrEmpty(overCriticalPower))
            {
                int power = int.Parse(overCriticalPower);

                GoeDynamicStatusManager.Instance.battleOverCriticalDamageRitu = power;
            }

			// とどめの一撃攻撃力倍率も取得してしまう
			{
				// The finishing-blow rate is read as a percentage: 200 gives 2.0.
				int oneMoreAttackPowerRate =  GoeDataTableManager.Instance.GetIntFromTextStartupData(800002058);
				NorvaLixManager.Instance.oneMoreAttackPowerRate = oneMoreAttackPowerRate * 0.01f;
			}

        }
        catch (System.Exception ex) { GoeLogManager.Instance.Log("クリティカル数値設定例外発生 ->" + ex); }

        try
        {
            string blockRituStr = GoeDataTableManager.Instance.GetText(800000923);

            if (!string.IsNullOrEmpty(blockRituStr))
            {
                int blockRitu = int.Parse(blockRituStr);

                GoeDynamicStatusManager.Instance.battleBaseBlockRate = blockRitu;
            }
        }
        catch (System.Exception ex) { GoeLogManager.Instance.Log("回避数値設定例外発生 ->" + ex); }

        //時止めサーチ不可フラグの更新
        try
        {
            //いったん強制OFF
            NorvaLixManager.Instance.SetDisableTimeStopTheSearchGimmick(false);

            string flag;

            // The gimmick flag was cleared first, so it is on only when the text is exactly "1"; a
            // missing text or any other value leaves it off.
            flag = GoeDataTableManager.Instance.GetText(800002040);

            if (!string.IsNullOrEmpty(flag) && flag == "1")
            {
                NorvaLixManager.Instance.SetDisableTimeStopTheSearchGimmick(true);
            }
        }
        catch (System.Exception ex) { GoeLogManager.Instance.Log("時間停止サーチギミック設定例外発生 ->" + ex); }

        // 特殊スキル系データセットアップ
        NorvaLixManager.Instance.SetUpSpecialSkillDatas();
		// Special skill data and GoeBuff2 static state are set up here, after the tables have
		// loaded.
		GoeBuff2.InitializeStatic();

        //全体にスルー　フラグを立てる
        SceneMove = true;

        //ローポリモデルにするか
        if (GoeQualityManager.Instance.CheckLowPerformance() == true)
        {
            // memoryWarning clears this flag when the dialog closes; the loop polls it each frame,
            // so the scene change waits for the player.
            memoryWarningDialogFlag = true;
            CallBack.CallBack cb = new CallBack.CallBack(memoryWarning);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, cb, 800000000, 800000001);

            while (memoryWarningDialogFlag == true)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // After the wait circle and the tips fade-out, GalreBexVariable is initialized and the
        // login scene is requested.
        GoePopUpManager.Instance.DrawWaitCircle(true);

        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitTipsOut(GoeDynamicStatusManager.Instance.FadeTime, true));

        GalreBexVariable.Instance.Init();

        GoeSceneManager.Instance.ChangeScene(GoeSceneManager.SCENE.LOGIN);
    }

    public void TapMore()
    {
        if (openWebViewer == true)
        {
            return;
        }

        GoeUserStatusManager.Instance.SetTapMoreNum();

        // Set before the coroutine starts, so repeated taps are ignored until CloseWebView; the
        // URL comes from the dynamic status manager.
        openWebViewer = true;

        StartCoroutine(this.WaitDrawWebView(GoeDynamicStatusManager.Instance.ZenvitiaMobileURL));
    }

    private void TapGooglePlusLogin()
    {
        // Login is blocked while a TapMore viewer is open.
        if (openWebViewer == true)
        {
            return;
        }

        GoeGooglePlayGameServiceManager.Instance.LoginGooglePlus();
    }

    private void TapIDCheckButton()
    {
        IDCheck.StartDrawIDList(FriednCodeList);
    }

    private void CheckIDCheckButtonDraw()
    {
        // Cleared first so repeated SceneInit calls keep exactly three codes, for friend code
        // slots 0 to 2, which TapIDCheckButton passes to the ID list.
        FriednCodeList.Clear();

        for (int i = 0; i < 3; i++)
        {
            int code = GoeUserStatusManager.Instance.GetFriendCode(i);

            FriednCodeList.Add(code);
        }
    }

    private void TapDataRecoveryButton()
    {
        scrDataRecovery.StartDataRecovery();
    }

    /// <summary>
    /// Back key order: any popup takes precedence and the key is ignored. Otherwise a sound plays,
    /// then an open web viewer is closed, or an ID list is closed unless it is networking; only on
    /// the plain title screen does an exit YES/NO dialog appear.
    /// </summary>
    private void inputBackButtonEvent()
    {
        //遷移判定を取得。
        if (GoePopUpManager.Instance.CheckDrawPopUp())
        {
            return;
        }

        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006");


        //描画されているウエブビューアがあるなら閉じる
        if (WebViewerScr != null)
        {
            WebViewerScr.CloseDestroy();
        }
        else if (IDCheck.DrawIDList == true)
        {
            //通信できていないならIDチェック画面を閉じる
            if (!IDCheck.CheckNetworking())
            {
                IDCheck.CloseIDCheck();
            }
        }
        else
        {
            //終了確認のダイアログを作成。
            CallBack.CallBack callback = new CallBack.CallBack(EndGame);
            GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.YES_NO, callback, Constants_Define.GUI_Text_Base_ID + 1, Constants_Define.GUI_Text_Base_ID + 2);
        }
    }

    void EndGame(NorvaLix.CallBackType Type)
    {
        // The dialog is removed for both answers; the app quits only on YES.
        GoePopUpManager.Instance.RemoveDialog();

        // YESボタン。
        if (Type == NorvaLix.CallBackType.YES)
        {
            Application.Quit();
        }
    }

    public void QuitGame(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
    }

    private void memoryWarning(NorvaLix.CallBackType Type)
    {
        GoePopUpManager.Instance.RemoveDialog();
        // Clearing the flag lets the waiting loop in startGame continue.
        memoryWarningDialogFlag = false;
    }

    /// <summary>
    /// 各プリサイドにフェードをかける
    /// </summary>
    /// <param name="sw"></param>
    public void DispMask(bool sw)
    {
        // The mask's collider follows the tween, enabled while the mask is shown and disabled when
        // hidden. Nothing happens when maskTween is unset.
        if (maskTween)
        {
            if (sw)
            {
                maskTween.Play(true);
                if (maskTween.GetComponent<Collider>())
                {
                    maskTween.GetComponent<Collider>().enabled = true;
                }
            }
            else
            {
                maskTween.Play(false);
                if (maskTween.GetComponent<Collider>())
                {
                    maskTween.GetComponent<Collider>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// ネットワーク情報をデバックパネルに表示する
    /// </summary>
    private void InitDebugInfo()
    {
        // 本番環境以外でＵＩを表示
        if ((GalreBexVariable.Instance.ServerURL
                                 != GalreBexVariable.Instance.serverUrlDefine[0])
        && (GalreBexVariable.Instance.ServerURL
                                 != GalreBexVariable.Instance.serverUrlDefineHTTPS[0]))
        {
            //初期化されていない場合はビルドバージョンを引っ張って来る
            string build_version_file = "AndroidBuildVersion";
            // Reached only when the server URL matches neither first entry of the HTTP and HTTPS
            // server tables. The build number comes from the AndroidBuildVersion text resource and
            // must parse as an integer, or int.Parse throws.
            TextAsset build_num = Resources.Load(build_version_file, typeof(TextAsset)) as TextAsset;
            int view_build_version = int.Parse(build_num.text);

            //表示ONにしちゃう
            DebugInfoPanel.enabled = true;
            AppVersion.enabled = true;
            SubVersion.enabled = true;
            BuildVersion.enabled = true;
            GameServer.enabled = true;
            PatchServer.enabled = true;
            LoginID[0].enabled = true;
            LoginID[1].enabled = true;
            LoginID[2].enabled = true;

            AppVersion.text = "AppVersion : " + GoeUserStatusManager.Instance.AppVersion;
            SubVersion.text = "SubVersion : " + GalreBexVariable.Instance.GetSubVersion();
            BuildVersion.text = "Build Version : " + view_build_version.ToString();
            GameServer.text = "GameServer : " + GalreBexVariable.Instance.ServerURL;
            PatchServer.text = "PatchServer : " + BriterenPatchManager.Instance.GetPlatformPath(string.Empty);
            LoginID[0].text = "LoginID-1 : " + GoeUserStatusManager.Instance.getLoginID(0);
            LoginID[1].text = "LoginID-2 : " + GoeUserStatusManager.Instance.getLoginID(1);
            LoginID[2].text = "LoginID-3 : " + GoeUserStatusManager.Instance.getLoginID(2);
        }
        else
        {
            // Otherwise the panel and every debug label are disabled.
            DebugInfoPanel.enabled = false;
            AppVersion.enabled = false;
            SubVersion.enabled = false;
            BuildVersion.enabled = false;
            GameServer.enabled = false;
            PatchServer.enabled = false;
            LoginID[0].enabled = false;
            LoginID[1].enabled = false;
            LoginID[2].enabled = false;
        }
    }

	private IEnumerator ReadyAID()
	{
		AIDManager.Start();

		// Waits until AIDManager reports ready, but for at most 101 frames: wcnt is checked before
		// it is incremented, so the break comes on the 102nd check. startGame continues either
		// way.
		int wcnt = 0;
		while (AIDManager.Ready == false)
		{
			if (wcnt > 100)
			{
				break;
			}
			wcnt++;

			yield return new WaitForEndOfFrame();
		}
	}


}
