/*
 * Runs the paid red-ticket shop list shared by the slot and ticket screens: it builds one item per
 * entry of the slot data's ticket shop list, drives purchases, and rebuilds the list after each
 * server refresh. Data flows from RefreshTicketData's request through FinGetTicketData, a hash
 * check and AfterFinGetTicketDataFunction into ListClear and InitList, while getTicketDataFlag
 * holds the waiting coroutine until that chain ends. A purchase goes PushBuyButton, startBuy,
 * optional campaign check requests, the purchase manager, then successPurchase. BuyRequestFlag,
 * the tweens' enabled states and StopAllAction act as shared locks against overlapping taps,
 * requests and panel moves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GoeTicketShop
/// Slot画面とTicket画面で共通して使うコード
/// </summary>
public class GoeTicketShop : MonoBehaviour
{

	/// <summary>
	/// 赤チケットの個数表示用のオブジェクト
	/// </summary>
	public GameObject redTicketPrefab = null;
	/// <summary>
	/// Grid
	/// </summary>
	public Transform ticketGrid = null;
	/// <summary>
	/// Grid Script
	/// </summary>
	public UIGrid ticketGridScr = null;
	/// <summary>
	/// Scroll Panel
	/// </summary>
	public UIDraggablePanel scrollPanel = null;
	/// <summary>
	/// 赤チケット（課金する対象）が入るリスト
	/// </summary>
	public ArrayList redTicketItems = null;
	/// <summary>
	/// 選んだアイテムのインデックス
	/// </summary>
	private int selectItemIndex = 0;

	/// <summary>
	/// Text table ID looked up once per item in InitList; the resulting string is passed to every
	/// item's SetItemData beside its price.
	/// </summary>
	public int priceTextId = 4000094;
	/// <summary>
	/// 購入完了時に送るオブジェクト
	/// </summary>
	public GameObject purchaseSendObject = null;
	/// <summary>
	/// 購入完了時に送る関数名
	/// </summary>
	public string purchaseSendFunctionName = "";

	/// <summary>
	/// 購入リクエスト通信中のフラグ
	/// </summary>
	/// <value>フラグ</value>
	public bool BuyRequestFlag { get; set; }

	/// <summary>
	/// GUIPanel
	/// </summary>
	public UIPanel[] GUIPanel = null;
	/// <summary>
	/// スクロールボックス
	/// </summary>
	public BoxCollider ScrollBox = null;

	/// <summary>
	/// True after Init so that the first completed RefreshTicketData plays the age verification
	/// tween; RefreshTicketData then sets it false.
	/// </summary>
	private bool InitFlg = true;

	/// <summary>
	/// 保護者同意ダイアログ
	/// </summary>
	public TweenPosition OyurushiTween = null;

	/// <summary>
	/// 成人情報
	/// </summary>
	public TweenPosition AgeVerificationTween = null;
	/// <summary>
	/// 購入履歴情報
	/// </summary>
	public TweenPosition PurchaseHistoryTween = null;
	/// <summary>
	/// 購入履歴
	/// </summary>
	public UILabel PurchaseHistoryLabel = null;

	public UISprite Mask = null;

	/// <summary>
	/// Z used for the mask sprite in both positions UpdateMask sets, so only its X changes when it
	/// is shown or hidden.
	/// </summary>
	public int MaskZPos = -1400;

	/// <summary>
	/// Z kept for the age verification window whether Init puts it at the origin or
	/// UpdateScenePanel moves it to X 3000.
	/// </summary>
	public int AgeVerificationZPos = -1100;

	public BoxCollider MaskCollider = null;

	/// <summary>
	/// Age category sent with every GetTicketData request: reset to 0 by Init and by the parental
	/// consent NO button, set to 1 or 2 before the consent dialog, or 3 to refresh at once.
	/// </summary>
	private int AgeType = 0;
	/// <summary>
	/// 購入履歴
	/// </summary>
	public bool DrawPurchaseHistory = false;
	/// <summary>
	/// 保護者同意ダイアログ表示フラグ
	/// </summary>
	public bool DrawOyurushi = false;

	/// <summary>
	/// キャンペーンボタン
	/// </summary>
	public GameObject CampainWebButton = null;
	/// <summary>
	/// キャンペーンボタンのコライダー
	/// </summary>
	public BoxCollider CampainWebButtonCollider = null;
	/// <summary>
	/// 〇〇ジュエルがもらえる！ボタン
	/// </summary>
	public GameObject BuyTicketNumButton = null;

	/// <summary>
	/// キャンペーン項目のフラグ
	/// </summary>
	private bool isItemCampain = false;


	/// <summary>
	/// WebViewのプレファブ
	/// </summary>
	public GameObject WebViewerPrefab = null;

	/// <summary>
	/// Web画面のスクリプト
	/// </summary>
	public WebViewer WebViewerScr = null;


	/// <summary>
	/// When true, startBuy skips every network and purchase step and waits two seconds before
	/// running the success path.
	/// </summary>
	public bool noNetwork = false;

	/// <summary>
	/// getTicketData完了確認フラグ
	/// </summary>
	private bool getTicketDataFlag = false;



	/// <summary>
	/// マスクアニメーション
	/// </summary>
	public GoeMaskAnimation ma = null;

	/// <summary>
	/// Window回転 WindowBG
	/// </summary>
	public BriterenScreenRotationStretch windowBGStretch = null;
	/// <summary>
	/// Window回転 ScrollBar
	/// </summary>
	public BriterenScreenRotationStretch ScrollBarStretch;
	/// <summary>
	/// Window回転 ScrollBarBG
	/// </summary>
	public BriterenScreenRotationStretch ScrollBarBGStretch;	
	/// <summary>
	/// Window回転 box の上の方
	/// </summary>
	public BriterenScreenRotationStretch boxUpperStretch;
	/// <summary>
	/// Window回転 box の下の方
	/// </summary>
	public BriterenScreenRotationStretch boxLowerStretch;
	/// <summary>
	/// Window回転 スロットボタン小
	/// </summary>
	public BriterenScreenRotationStretch SlotButtonStretch;
	/// <summary>
	/// Window回転 購入ボタン
	/// </summary>
	public BriterenScreenRotationStretch PurchaseButtonStretch;
	/// <summary>
	/// Window回転 CampainBtn20160622
	/// </summary>
	public BriterenScreenRotationStretch CampainButtonStretch;
	/// <summary>
	/// Window回転 Ticket数ボタン
	/// </summary>
	public BriterenScreenRotationStretch BuyTicketNumButtonStretch;
	/// <summary>
	/// Window回転 年齢確認BG
	/// </summary>
	public BriterenScreenRotationStretch AgeCheckBGStretch;
	/// <summary>
	/// Window回転 年齢確認BGNA
	/// </summary>
	public BriterenScreenRotationStretch AgeCheckBGNAStretch;
	/// <summary>
	/// Window回転 Window呼び出し
	/// </summary>
	public BriterenScreenRotationStretch listGridStretch;
	/// <summary>
	/// Window回転 ListPanul
	/// </summary>
	public UIPanel listPanel;
	/// <summary>
	/// Its local Y is forced to 0 each time the clip range is resized, leaving X and Z as they
	/// were.
	/// </summary>
	public Transform listPanelTransform;
	/// <summary>
	/// Clip size used when the aspect is anything other than HORIZONTAL.
	/// </summary>
	public Vector2 hPanelSize;
	/// <summary>
	/// Clip size used when the aspect is HORIZONTAL.
	/// </summary>
	public Vector2 vPanelSize;

	/// <summary>
	/// 画面サイズ情報保持
	/// </summary>
	private GoeSceneManager.SCREEN_ACPECT ScreenAspect { get; set; }




	/// <summary>
	/// キャンペーン対象プロダクトID一覧
	/// </summary>
	public List<string> CampainProductID = new List<string>();

	/// <summary>
	/// チケットキャンペーン達成状態確認待ちフラグ
	/// </summary>
	private bool WaitCheckTicketBonusCampaign = false;

	/// <summary>
	/// unity初期ライフサイクル
	/// </summary>
	void Awake()
	{
		// Set on every Awake, before the list exists; Awake also needs CampainWebButton, its
		// collider, BuyTicketNumButton and PackageItemButton assigned, since it calls them without
		// null checks.
		GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.STAGE_SELECT;
		//赤チケットリスト初期化
		redTicketItems = new ArrayList();
		//画面サイズを取得
		ScreenAspect = GoeSceneManager.Instance.ScreenAcpect;
		//端末の画面の向きに従って各オブジェクトを変更
		ChangeScreenRotationStretchPanel(ScreenAspect);

		//キャンペーンボタンを設置
		SetCampainWindow(false);

		// パッケージアイテム表示ボタンを非表示
		PackageItemButton.SetActive(false);
	}

	/// <summary>
	/// ネットワーク確認タイマー
	/// </summary>
	private long ResumeTime;

	/// <summary>
	/// 時間差異の限界値
	/// </summary>
	public int OverResumeTime = 300;

	/// <summary>
	/// ポーズ中フラグ
	/// when true then ignore Event
	/// </summary>
	private bool NowApplicationPause = false;

	/// <summary>
	/// パッシエベントの確認
	/// アプリケーションが休止状態に入る際の処理、およびアプリケーションが休止状態から復帰する際の処理を行います。
	/// </summary>
	/// <param name='pause'>
	/// 休止/復帰した事を示す bool 型の値。 休止の場合は true。
	/// </param>
	void OnApplicationPause(bool pause)
	{
		// UnityEditを考慮
		if (!Application.isPlaying)
		{
			// Outside play mode no pause state is recorded, so a later resume also returns at the
			// NowApplicationPause check.
			return;
		}

		// Pause stores the time in whole Unix-epoch seconds; resume compares against it to decide
		// whether the game data must be checked again.
		if (pause)
		{
			// 停止するまで、無効状態を保つ
			NowApplicationPause = true;
			// Pause時の時間を取得
			ResumeTime = (DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;
		}
		else
		{
			// 無効状態ではない場合は、何もしない
			if (!NowApplicationPause)
			{
				// A resume without a recorded pause does nothing, so the comparison below never
				// uses an unset ResumeTime.
				return;
			}

			// Cleared before the later scene checks so any early return still leaves the pause
			// consumed.
			NowApplicationPause = false;
			// WebViewを強制終了
			if (WebViewerScr != null)
			{
				// An open web view is closed on every recorded resume, whichever scene is active.
				WebViewerScr.Close();
			}

			// SceneManager が 空の場合は、特に何もしない
			if (GoeSceneManager.Instance == null)
			{
				// The remaining checks need the scene manager, so a missing instance ends the
				// handling here.
				return;
			}
			// SceneがBattle以外で休止状態になった場合はなにもしない
			if (GoeSceneManager.Instance.GetNowScene() != GoeSceneManager.SCENE.BATTLE)
			{
				// Only the battle scene goes on, and only while its continue screen shows this
				// shop.
				return;
			}
			// ContinueGUIが表示状態の確認
			if (!NorvaLixManager.Instance.battleContinueGUI.ticketShop.IsShow)
			{
				// Reaching here means the battle continue shop is visible after a resume.
				return;
			}

			// Same epoch-second formula as at pause, so both values share one unit.
			long NowTime = (DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond;

			// Triggers when the clock moved more than OverResumeTime seconds either way. Example
			// with 300: paused at 1000, resumed at 1301 gives 1300 < 1301 and a hash check;
			// resumed at 1300 gives neither test true; a clock set back to 699 also triggers.
			if (ResumeTime + OverResumeTime < NowTime
			    || ResumeTime - OverResumeTime > NowTime)
			{
				//Hash値の判定を行う
				StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());
			}
		}
	}

	/// <summary>
	/// ポーズ状態からの復帰時に
	/// ファイルハッシュ値 判定時のコールバック
	/// </summary>
	/// <param name="type">Type.</param>
	private void ResumeUpdateDialogCallBack(NorvaLix.CallBackType type)
	{
		// Removes the dialog first, then restarts the game through the patch manager only when one
		// exists.
		GoePopUpManager.Instance.RemoveDialog();
		if (BriterenPatchManager.Instance != null)
		{
			BriterenPatchManager.Instance.restartGame();
		}
	}





	/// <summary>
	/// 購入終了後RefreshTicketShopData
	/// </summary>
	private IEnumerator RefreshTicketShopData()
	{
		// Marks a refresh in progress before waiting for RefreshTicketData, which clears the flag
		// itself when it finishes.
		refreshTicketDataFlag = true;
		yield return StartCoroutine(RefreshTicketData());
		//パッケージアイテムリストの消去
		if(DrawPackageFrame)
		{
			// Closes the open package frame without destroying it, so FinishTicketShopMoveBack
			// only deactivates the object.
			ClosePackageItemList(false);
		}
	}







	// Use this for initialization
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="_backButtonLabel">_back button label.</param>
	/// <param name="_id">_id.</param>
	public void Init(UILabel _backButtonLabel, int _id)
	{
		// Resets age type, first-refresh flag, action lock and mask together so a reused shop
		// starts like a new one.
		AgeType = 0;
		InitFlg = true;
		StopAllAction = false;
		// Hides the mask and moves its sprite to X 3000.
		UpdateMask(false);
		//キャンペーンボタンを非表示
		SetCampainWindow(false);
		// パッケージアイテム表示ボタンを非表示
		PackageItemButton.SetActive(false);

		//BackButtonに設定する文字情報を設定
		BackButtonLabel = _backButtonLabel;
		//BackButton押下時に戻る文字列の最初の文字情報を保持
		BackButtonDefaultTextID = _id;

		//年齢確認ウィンドウ表示位置復帰
		AgeVerificationTween.gameObject.transform.localPosition =
			new Vector3(0.0f, 0.0f, AgeVerificationZPos);
	}


	//リストを初期化
	/// <summary>
	/// リストを初期化
	/// </summary>
	private void InitList()
	{
		//キャンペーン対象IDを新規にリストに格納するため、一度クリアする
		CampainProductID.Clear();

		// Recomputed from scratch for this build; set below if any entry has a present item ID.
		isItemCampain = false;
		//最初購入ペーンの購入券購入情報
		bool isCampainButton = false;
		// Without a prefab nothing is built, but the campaign button and package button state are
		// still updated after the block.
		if (redTicketPrefab)
		{
			//GridのGameObjectからGridコンポーネントのUIGridスクリプトを取得し
			//端末の向きによって必要なWindowサイズを変更する
			ChangeScreenRotationStretchPanel(GoeSceneManager.Instance.ScreenAcpect);

			// Position of the entry in TicketShopList; it is handed to the item and comes back
			// through PushBuyButton as selectItemIndex.
			int index = 0;
			// One item per shop entry, in list order; an empty list builds no items and leaves
			// both campaign flags false.
			foreach (GoeTicketShopData data in GoeDynamicStatusManager.Instance.SlotData.TicketShopList)
			{
				// Each item is a fresh instance; old ones are destroyed beforehand by ListClear.
				GameObject itemGo = Instantiate(redTicketPrefab);
				GoeSlotRedTicketItem script = itemGo.GetComponent<GoeSlotRedTicketItem>();

				// Price and the priceTextId text are both passed to SetItemData for the item to
				// display.
				int price = data.GetPrice();
				string priceString = GoeDataTableManager.Instance.GetText(priceTextId);

				//自身をGoeSlotRedTicketItemに登録する
				script.SetParent(this);

				#region キャンペーンのフラグ
				//！キャンペーン表示をするか確認する（最初購入）
				//エラー回避で一応、IsEnableBuyPremiumTicketForFirstTime()も判定基準に
				bool brandNewCampainFlag = false;
				//最初購入キャンペーン表示フラグ
				bool firstSaleCampainFlag = false;
				if (GoeDynamicStatusManager.Instance.IsEnableBuyPremiumTicketForFirstTime())
				{
					// The first-purchase campaign wins when its flag is 1: only the entry whose
					// productId matches, and only while FirstPurchaseFlag is 0, is marked, and it
					// also turns the campaign button on.
					if (GoeDynamicStatusManager.Instance.FirstPurchaseCampaignFlag == 1)
					{
						//最初購入キャンペーン表示
						if (GoeDynamicStatusManager.Instance.
						    FirstPurchaseFlag == 0
						    && GoeDynamicStatusManager.
						    Instance.FirstPurchaseCampaignProductId.Equals(data.productId))
						{
							//最初購入キャンペーンのフラグを表示に変更
							firstSaleCampainFlag = true;
							//最初購入キャンペーンのボタンフラグを表示に変更
							isCampainButton = true;
						}
					}
					else if (GoeDynamicStatusManager.Instance.TicketCampaignID != 0)
					{
						//チケットキャンペーン
						brandNewCampainFlag = true;
					}
				}
				//チケットキャンペーン
				else if (GoeDynamicStatusManager.Instance.TicketCampaignID != 0
				         && data.PushedFlg == 0)
				{
					// Without first-purchase eligibility the ticket campaign marks only entries
					// whose PushedFlg is 0; with eligibility but no first-purchase flag, every
					// entry is marked while TicketCampaignID is nonzero.
					brandNewCampainFlag = true;
				}
				#endregion

				// Check package item campaign
				if (data.presentItemId > 0)
				{
					// Any entry with a present item turns on the package button, even when its
					// purchase limit is already reached.
					isItemCampain = true;
				}

				// パッケージアイテムを取得したか
				if (data.presentItemId > 0
				    && CheckRemainingNumberOfPurchases(data.productId))
				{
					// The package frame lists only entries still under their purchase limit and
					// marked buyable (BuyOKFlg 1); GetPackageItemListIndex searches this list.
					if (data.BuyOKFlg == 1)
					{
						CampainProductID.Add(data.productId);
					}

					// With package item
					script.SetItemData(index, data.ticketBaseCount, data.ticketBounsCount,
					                    price, priceString, data.presentItemId, data.BuyOKFlg, 
					                    brandNewCampainFlag, firstSaleCampainFlag);
				}
				else
				{
					// Without package item
					script.SetItemData(index, data.ticketBaseCount, data.ticketBounsCount,
					                    price, priceString, 0, data.BuyOKFlg,  
					                    brandNewCampainFlag, firstSaleCampainFlag);
				}

				// Kept so ChangeCollider and DisablesMaskCollider can reach every item later.
				redTicketItems.Add(script);

				Transform itemTransform = itemGo.transform;
				itemTransform.parent = ticketGrid;
				// Grid children are placed at the origin; the ticketGridScr.Reposition call in
				// RefreshTicketData lays them out.
				itemTransform.localPosition = Vector3.zero;
				itemTransform.localScale = Vector3.one;

				UIPanel panel = itemGo.GetComponent<UIPanel>();
				if (panel != null)
				{
					// Removes any panel component the prefab carries so the item is drawn by the
					// list's clipping panel.
					GameObject.Destroy(panel);
				}

				index++;
			}
				
			// Clears the lock only when items were built.
			BuyRequestFlag = false;

			// Reset DirectPackageItemList
			if(!isItemCampain)
			{
				// A pending request to open the package list is dropped when no entry has a
				// present item, so RefreshTicketData will not open it.
				GoeDynamicStatusManager.Instance.gotoDirectPackageItemList = false;
			}
		}

		//ボタンの状態を更新
		SetCampainWindow(isCampainButton, isItemCampain);

		// Visibility of the campaign web button follows the first-purchase result; the package
		// button is only ever switched on here, Awake and Init hide it.
		if(isItemCampain)
		{
			PackageItemButton.SetActive(true);
		}
	}

	/// <summary>
	/// 累計ショッピング残数チェック
	/// </summary>
	/// <param name="_pid">Pid.</param>
	private bool CheckRemainingNumberOfPurchases(string _pid)
	{
		// Returns false whenever any part of the lookup is missing: no c_data key, an empty list,
		// no master table, no matching pid, or no matching product row.
		if(!GoeDynamicStatusManager.Instance.TicketCampainData.
		   ContainsKey("c_data"))
		{
			return false;
		}

		// Each c_data element is a Hashtable holding a product ID under "pid" and a purchase count
		// under "pc".
		ArrayList array = (ArrayList)GoeDynamicStatusManager.Instance.
			TicketCampainData["c_data"];
		if(null == array || array.Count <= 0)
		{
			return false;
		}

		GoeTableData mstPackageTable = 
			GoeDataTableManager.Instance.GetTableData("mst_package_item_datas");
		if(null == mstPackageTable)
		{
			return false;
		}	

		// -1 marks "no record found", because any real count is zero or more.
		int buyCount = -1;
		for(int i = 0; i < array.Count; i++)
		{
			Hashtable content = (Hashtable)array[i];
			if(null == content)
			{
				continue;
			}

			string pid = (string)content["pid"];
			if(pid != _pid)
			{
				continue;
			}
				
			// The first record with a matching pid decides; later duplicates are ignored.
			buyCount = (int)content["pc"];
			break;
		}

		if(-1 == buyCount)
		{
			return false;
		}			

		// -1 marks "no master row found" for the product.
		int dataIndex = -1;
		if(mstPackageTable.ContainsKey("product_id"))
		{					
			for(int i = 0; i < mstPackageTable.GetDataCount(); i++)
			{
				string productId = 
					mstPackageTable.GetStringFromIndex(i, "product_id");
				if(_pid.Equals(productId))
				{
					dataIndex = i;
					break;
				}
			}
		}
		if(-1 == dataIndex)
		{
			return false;
		}

		int maxBuyCount = 
			mstPackageTable.GetIntFromIndex(dataIndex, "max_buy_count");
		// Purchases remain while the count is below the limit. Example: pc 2 with max_buy_count 3
		// returns true; pc 3 returns false.
		if(buyCount < maxBuyCount)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// キャンペーンボタンの設定
	/// </summary>
	/// <param name="state">キャンペーン表示フラグ</param>
	private void SetCampainWindow(bool state)
	{
		// Uses the same flag for both parameters.
		SetCampainWindow(state, state);
	}

	/// <summary>
	/// キャンペーンボタンの設定
	/// </summary>
	/// <param name="isFirstPurchaseCampaign">First campaign flag</param>
	/// <param name="isItemCampain">Package item flag</param>
	private void SetCampainWindow(bool isFirstPurchaseCampaign, bool isItemCampain)
	{
		// Only the first flag drives the campaign web button; its collider is switched with it so
		// a hidden button cannot take taps.
		if (isFirstPurchaseCampaign)
		{
			//ボタンを表示に変更
			CampainWebButton.SetActive(true);
			//ボタンのComponenを表示に変更
			CampainWebButtonCollider.enabled = true;
		}
		else
		{
			//ボタンを非表示に変更
			CampainWebButton.SetActive(false);
			//ボタンのComponenを非表示に変更
			CampainWebButtonCollider.enabled = false;
		}
		// チケットボタン横のボタンは非表示
		BuyTicketNumButton.SetActive(false);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// Polled every frame; the stretch objects are redone only when the aspect from the scene
		// manager differs from the cached one.
		if (ScreenAspect != GoeSceneManager.Instance.ScreenAcpect)
		{
			ScreenAspect = GoeSceneManager.Instance.ScreenAcpect;
			//GoeScreenRotationStretch のコンポーネントを張っているすべてのスプライトを
			//端末の向きによって変更する
			ChangeScreenRotation(ScreenAspect);
		}
	}

	/// <summary>
	/// 画面の向きを変更の作り直す
	/// </summary>
	/// <param name="sa">画面サイズ情報</param>
	private void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT sa)
	{
		// Each stretch reference is optional; null ones are skipped.
		if (windowBGStretch != null)
		{
			windowBGStretch.ChangeScreenRotationStretch();
		}
		if (ScrollBarStretch != null)
		{
			ScrollBarStretch.ChangeScreenRotationStretch();
		}
		if (ScrollBarBGStretch != null)
		{
			ScrollBarBGStretch.ChangeScreenRotationStretch();
		}
		if (listGridStretch != null)
		{
			listGridStretch.ChangeScreenRotationStretch();
		}
		if (boxUpperStretch != null)
		{
			boxUpperStretch.ChangeScreenRotationStretch();
		}
		if (boxLowerStretch != null)
		{
			boxLowerStretch.ChangeScreenRotationStretch();
		}
		if (SlotButtonStretch != null)
		{
			SlotButtonStretch.ChangeScreenRotationStretch();
		}
		if (PurchaseButtonStretch != null)
		{
			PurchaseButtonStretch.ChangeScreenRotationStretch();
		}
		if (CampainButtonStretch != null)
		{
			CampainButtonStretch.ChangeScreenRotationStretch();
		}
		if (BuyTicketNumButtonStretch != null)
		{
			BuyTicketNumButtonStretch.ChangeScreenRotationStretch();
		}
		if (AgeCheckBGStretch != null)
		{
			AgeCheckBGStretch.ChangeScreenRotationStretch();
		}
		if (AgeCheckBGNAStretch != null)
		{
			AgeCheckBGNAStretch.ChangeScreenRotationStretch();
		}
		// The list clip range is redone last, after the stretched sprites.
		ChangeScreenRotationStretchPanel(sa);
	}

	/// <summary>
	/// スクロールパネルの作り直し
	/// </summary>
	/// <param name="sa">画面サイズ情報</param>
	private void ChangeScreenRotationStretchPanel(GoeSceneManager.SCREEN_ACPECT sa)
	{
		// Without a list panel nothing is resized, including the scroll reset.
		if (null != listPanel)
		{
			if(scrollPanel)
			{
				// Stops spring and momentum so the old scroll movement does not carry on into the
				// resized panel.
				scrollPanel.DisableSpring();
				scrollPanel.currentMomentum = Vector3.zero;
			}

			//画面向きに応じてパネルのサイズ変更
			Vector4 size;
			// Size is chosen by aspect: HORIZONTAL takes vPanelSize, any other value takes
			// hPanelSize; the first two components are zero.
			if (GoeSceneManager.SCREEN_ACPECT.HORIZONTAL == sa)
			{
				size = new Vector4(0, 0, vPanelSize.x, vPanelSize.y);
			}
			else
			{
				size = new Vector4(0.0f, 0.0f, hPanelSize.x, hPanelSize.y);
			}
			listPanel.clipRange = size;
			// Only Y of the panel's local position is reset to 0; X and Z stay.
			Vector3 scale = listPanelTransform.localPosition;
			scale.y = 0f;
			listPanelTransform.localPosition = scale; 
		}
	}

	/// <summary>
	/// UIPanelの表示/非表示 UIPanelのSwitch
	/// </summary>
	/// <param name="_state">表示フラグ</param>
	public void UpdateScenePanel(bool _state)
	{
		// Switches every listed UIPanel, then the item colliders and the scroll box, so a hidden
		// shop takes no input.
		for (int i = 0; i < GUIPanel.Length; i++)
		{
			GUIPanel[i].enabled = _state;
		}
		ChangeCollider(_state);
		ScrollBox.enabled = _state;

		//年齢確認入力表示位置を画面外へ
		if(!_state && AgeVerificationTween)
		{
			// When hiding, the age verification window is moved to X 3000; Init moves it back to
			// the origin.
			AgeVerificationTween.gameObject.transform.localPosition
				= new Vector3(3000.0f, 0.0f, AgeVerificationZPos);
		}
	}

	/// <summary>
	/// GoeSlotRedTicketItemコンポーネントのコライダーのスイッチ全て
	/// </summary>
	/// <param name="sw">表示フラグ</param>
	public void ChangeCollider(bool sw)
	{
		foreach (GoeSlotRedTicketItem item in redTicketItems)
		{
			// The Unity object check skips items already destroyed by ListClear but still held in
			// redTicketItems.
			if (item)
			{
				item.ChangeCollider(sw);
			}
		}
	}

	/// <summary>
	/// BUYボタンがおされた時の処理
	/// </summary>
	/// <param name="itemIndex">選択されたボタンのIndex</param>
	public void PushBuyButton(int itemIndex)
	{
		// Stores the index for startBuy, which reads it after the coroutine starts.
		selectItemIndex = itemIndex;
		// Started by name so that FinCheckTicketBonusCampaign and FinErrorCheckTicketBonusCampaign
		// can stop it with StopCoroutine("startBuy").
		StartCoroutine("startBuy");
	}

	//パッケージアイテムリストの表示
	/// <summary>
	/// Draws the package item list.
	/// </summary>
	public void DrawPackageItemList()
	{
		//パッケージアイテム表示中は開かない
		if(DrawPackageFrame)
		{
			// Every guard below returns silently, so a tap while open, while a request is running
			// or while either frame tween plays is ignored.
			return;
		}
		//Network処理は開かない
		if(BuyRequestFlag)
		{
			return;
		}
		//リストが拡縮している間もスルー
		if(TicketMainRootTween.enabled)
		{
			return;
		}
		//リストが縮小している間もスルー
		if(TicketMainRootTweenBack.enabled)
		{
			return;
		}

		//データ取得済みは通信なし
		if(TicketCampainDataAcquisitionCompletion)
		{
			// Campaign data fetched earlier is reused by calling the completion handler directly
			// with s_OK; no request is sent and BuyRequestFlag is not set.
			FinGetPurchaseCampain(GalreBex.ErrorCode.s_OK);
		}
		else
		{
			// Set before sending so a repeat open skips the request; DestroyPackageFrameObject
			// sets it false again.
			TicketCampainDataAcquisitionCompletion = true;

			//Network処理中
			BuyRequestFlag = true;

			// BuyRequestFlag stays set until FinishTicketShopMove or FinishTicketShopMoveBack
			// clears it.
			CallBack.NetWorkCallBack callBack =	new CallBack.NetWorkCallBack(FinGetPurchaseCampain);
			GalreBexVariable.Instance.GetPurchaseCampain(callBack);
		}
	}

	/// <summary>
	/// 通信後
	/// </summary>
	/// <param name="eCode">通信エラーコード</param>
	private void FinGetPurchaseCampain(GalreBex.ErrorCode eCode)
	{
		// On any other code nothing is shown.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			//生成済み
			if (PackageFrameManagerObject != null)
			{
				// The existing frame is reused: it is reactivated, scrolled to the start entry and
				// slid in by the forward tween.
				DrawPackageFrame = true;

				PackageFrameManagerObject.SetActive(true);

				//初期表示を合わせる
				int index = GetPackageItemListIndex();
				// Start entry comes from GetPackageItemListIndex, 0 when the product is not in
				// CampainProductID.
				PackageFrameManager.UpdateMainFrame(index);

				//枠の表示
				TicketMainRootTween.Reset();
				TicketMainRootTween.enabled = true;
				// The back button label switches to another text table entry while the frame is
				// open; ClosePackageItemList restores BackButtonDefaultTextID.
				BackButtonLabel.text = GoeDataTableManager.Instance.GetText(2015054);
			}
			//初回生成
			else
			{
				// First open creates the frame under this object with unit scale.
				PackageFrameManagerObject = Instantiate(PackageFrameManagerPrefab);
				if (PackageFrameManagerObject != null)
				{
					PackageFrameManagerObject.transform.parent = this.transform;
					PackageFrameManagerObject.transform.localScale = Vector3.one;

					//シーンごとの表示位置
					GoeSceneManager.SCENE Scene = GoeSceneManager.Instance.GetNowScene();
					if(Scene == GoeSceneManager.SCENE.SLOT)
					{
						// The start position is set per scene; any other scene keeps the position
						// the instance got when created.
						PackageFrameManagerObject.transform.localPosition = new Vector3(1500.0f, 50.0f, 0.0f);
					}
					else if(Scene == GoeSceneManager.SCENE.TICKET)
					{
						PackageFrameManagerObject.transform.localPosition = new Vector3(1500.0f, 50.0f, 0.0f);
					}
					else if(Scene == GoeSceneManager.SCENE.BATTLE)
					{
						PackageFrameManagerObject.transform.localPosition = new Vector3(1500.0f, 50.0f, 0.0f);
					}

					// DrawPackageFrame is set only if the frame component exists, though the tween
					// below starts either way.
					PackageFrameManager = PackageFrameManagerObject.GetComponent<BriterenPackageFrameManager>();
					if (PackageFrameManager != null)
					{
						DrawPackageFrame = true;

						//ティケットショップからの参照用
						PackageFrameManager.TicketShop = this;
						//タップ時の挙動で参照する
						PackageFrameManager.TapManager.TicketScene = this;

						//プレファブ生成時は描画しない
						PackageFrameManager.UpdatePackageItemList();

						//初期表示を合わせる
						int index = GetPackageItemListIndex();
						PackageFrameManager.UpdateMainFrame(index);
					}

					//枠の表示
					TicketMainRootTween.Reset();
					TicketMainRootTween.enabled = true;
					BackButtonLabel.text = GoeDataTableManager.Instance.GetText(2015054);
				}
			}

			//ヘルプボタンを非表示
			if(HelpButton)
			{
				// The help button is hidden while the frame is open and shown again by
				// FinishTicketShopMoveBack.
				HelpButton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// パッケージアイテムリスト表示時の先頭インデックス
	/// </summary>
	/// <returns>パッケージアイテムリスト表示時の先頭インデックス</returns>
	private int GetPackageItemListIndex()
	{
		// StartPackageListProductId selects the shop data; its product ID is then searched in
		// CampainProductID.
		GoeTicketShopData data =
			GoeDynamicStatusManager.Instance.SlotData.
				GetTicketPurchaseData(StartPackageListProductId);
		// Example: with CampainProductID A, B, C and product B this gives 1; a product missing
		// from the list gives -1, turned into 0.
		int index = CampainProductID.IndexOf(data.GetProductID());
		if(-1 == index)
		{
			index = 0;
		}
		return index;
	}

	/// <summary>
	/// 切り替え終了時
	/// </summary>
	private void FinishTicketShopMove()
	{
		//ネットワーク終了
		BuyRequestFlag = false;

		//パッケージアイテム表示更新
		if(null != PackageFrameManager
		   && PackageFrameManager.EndCreateFrame)
		{
			// Redraws the frame only after it has finished building.
			PackageFrameManager.UpdateFrameDraw(true, true);
		}
	}

	/// <summary>
	/// 切り替え終了時のイベント(戻る)
	/// </summary>
	private void FinishTicketShopMoveBack()
	{
		//ネットワーク終了
		BuyRequestFlag = false;

		//パッケージアイテム表示中は非表示
		DrawPackageFrame = false;

		//パッケージアイテム非表示
		if(null != PackageFrameManagerObject)
		{
			// DestroyPackageFrameManager was set by the last ClosePackageItemList call; true tears
			// the frame down, false only hides it for reuse.
			if(DestroyPackageFrameManager)
			{
				DestroyPackageFrameObject();
			}
			else
			{
				PackageFrameManagerObject.SetActive(false);
				
				if (null != PackageFrameManager)
				{
					PackageFrameManager.UpdateFrameDraw(false, true);
				}
			}
		}

		//ヘルプボタンを表示
		if(HelpButton)
		{
			HelpButton.SetActive(true);
		}
	}

	/// <summary>
	/// パッケージフレームマネージャー削除
	/// </summary>
	private void DestroyPackageFrameObject()
	{
		//値もリセット
		StartPackageListProductId = 0;
		// Clearing the fetch flag makes the next DrawPackageItemList request campaign data again.
		DestroyPackageFrameManager = false;
		TicketCampainDataAcquisitionCompletion = false;
		// Resets the tap index and lets the frame clean up before its object is destroyed.
		PackageFrameManager.TapManager.NowIndex = 0;
		PackageFrameManager.DestroyPackageFrameManager();
		DestroyObject(PackageFrameManagerObject);
		// Both references are nulled so DrawPackageItemList builds a fresh frame next time and
		// BuyOK does not destroy it twice.
		PackageFrameManagerObject = null;
		PackageFrameManager = null;
	}

	/// <summary>
	/// パッケージアイテムリスト表示中の取消処理
	/// </summary>
	/// <param name="destroy">インスタンスを削除するフラグ</param>
	public void ClosePackageItemList(bool destroy)
	{
		//Network処理は開かない
		if(BuyRequestFlag)
		{
			// Same guards as DrawPackageItemList: ignored during a request or while either frame
			// tween runs.
			return;
		}
		//リストが拡縮している間もスルー
		if(TicketMainRootTween.enabled)
		{
			return;
		}
		//リストが縮小している間もスルー
		if(TicketMainRootTweenBack.enabled)
		{
			return;
		}
		//説明文が表示されている間は説明文を閉じる
		if(null != PackageFrameManager && 
		   PackageFrameManager.DrawItemPreViewFlg)
		{
			// With an item preview open, the back action only closes the preview; the frame stays.
			if(PackageFrameManager.ItemPreViewScr)
			{
				PackageFrameManager.ItemPreViewScr.TapBackButton();
			}
			return;
		}

		// Read later by FinishTicketShopMoveBack to destroy or only hide the frame.
		DestroyPackageFrameManager = destroy;

		//Network処理中
		BuyRequestFlag = true;

		//初期スクロールに戻す
		if(null != PackageFrameManager)
		{
			//戻るタップ時の位置修正表示を防ぐため、最初に止める
			PackageFrameManager.StopScrollMainFrame();
			// Scrolling is stopped before the redraw so the back tween does not show a position
			// correction.
			PackageFrameManager.UpdateFrameDraw(false, false);
		}

		//枠の非表示
		TicketMainRootTweenBack.Reset();
		// Starts the reverse slide; FinishTicketShopMoveBack clears BuyRequestFlag, set just
		// above.
		TicketMainRootTweenBack.enabled = true;
		// Restores the label text given to Init.
		BackButtonLabel.text = GoeDataTableManager.Instance.GetText(BackButtonDefaultTextID);
	}

	/// <summary>
	/// 購入マネージャーを使用して購入処理を行い、
	/// 成功したらチケット情報を更新する
	/// </summary>
	private IEnumerator startBuy()
	{
		//購入リクエスト開始
		BuyRequestFlag = true;

		//ポップアップのマスク表示
		GoePopUpManager.Instance.DrawPopUpMask(true, false);

		//通信処理の開始
		if (noNetwork == false)
		{
			//課金前の状態を先に取得する
			GoeTicketShopData cdata = GoeDynamicStatusManager.Instance.SlotData.GetTicketPurchaseData(selectItemIndex);
			// Shop data is read before charging, so the campaign flags tested here and after the
			// purchase come from the same object.
			string productId = cdata.GetProductID();
			//チケットキャンペーン中で、かつ未達成の場合は
			//課金前にキャンペーン対象であることを送る
			if(	GoeDynamicStatusManager.Instance.TicketCampaignID != 0 &&
				cdata.PushedFlg == 0 && cdata.CompletedFlg == 0)
			{
				//ここでキャンペーンの判定がはいる
				GoeUserStatusManager.Instance.SetisBuyCampaignProductID(productId,
				                                                        GoeDynamicStatusManager.Instance.TicketCampaignID);

				//キャンペーン確認 送信前処理
				GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID = productId;
				// Waits for the campaign check reply; on failure its callback stops this
				// coroutine, so the purchase below never runs.
				yield return StartCoroutine("PostCheckTicketBonusCampaign", productId);
			}

			//課金処理
			yield return StartCoroutine(GoePurchaseManager.Instance.BuyRequest(productId));

			//課金失敗の場合は、判定済みの記録を消す
			if(GoePurchaseManager.Instance.ResultCodeVal != GoePurchaseManager.ResultCode.s_Ok &&
			    GoeDynamicStatusManager.Instance.TicketCampaignID != 0 && 
			    cdata.PushedFlg == 1 && cdata.CompletedFlg == 0)
			{
				// A failed purchase with the campaign still open sends the error check only if no
				// successful check was recorded for this product.
				if( GoeUserStatusManager.Instance.GetAccountingCommunication(productId) == false)
				{
					yield return StartCoroutine("PostErrorCheckTicketBonusCampaign", productId);
				}
			}
		}
		else
		{//No Network なら2秒待つ、その後処理を送る
			// Without network nothing is charged; after two seconds the success path runs as
			// usual.
			yield return new WaitForSeconds(2.0f);
		}

		//成功処理
		yield return StartCoroutine(successPurchase());

		// Reached once the purchase coroutine ends, whatever its result code, unless a campaign
		// callback stopped this coroutine earlier.
		GoePopUpManager.Instance.DrawPopUpMask(false, false);

		//購入リクエスト完了
		BuyRequestFlag = false;

		//パッケージアイテム表示中は押下時に一覧を閉じる
		if(DrawPackageFrame)
		{
			// Closes and destroys the package frame when the purchase came from it.
			ClosePackageItemList(true);
		}

		yield break;
	}

	/// <summary>
	/// ！キャンペーン確認送信
	/// </summary>
	/// <param name="productId">チケットプロダクトID</param>
	private IEnumerator PostCheckTicketBonusCampaign(string productId)
	{
		//処理待ちループ
		WaitCheckTicketBonusCampaign = true;

		// Stored so the callback, which gets only an error code, knows which product to record or
		// remove.
		GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID = productId;

		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(FinCheckTicketBonusCampaign);
		// Sends 1 as the mode argument; the error variant below sends 2.
		GalreBexVariable.Instance.CheckTicketBonusCampaign(callBack, 1, productId);

		// Polls once per frame until FinCheckTicketBonusCampaign clears the flag.
		while (WaitCheckTicketBonusCampaign)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// ！キャンペーン確認後処理
	/// </summary>
	/// <param name="eCode">通信エラーコード</param>
	private void FinCheckTicketBonusCampaign(GalreBex.ErrorCode eCode)
	{
		//ループ打ち切り
		WaitCheckTicketBonusCampaign = false;

		// Success records the product; startBuy reads this record after a failed purchase to
		// decide on the error check.
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			//送信した実績を記録する
			GoeUserStatusManager.Instance.SetAccountingCommunication(GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID);
		}
		else
		{
			//送信失敗なので管理IDを消す
			GoeUserStatusManager.Instance.RemoveisBuyCampaignProductID(GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID);

			//キャンペーン特典付与処理中止
			StopCoroutine("startBuy");
			// Stops the purchase flow and this waiting loop, then refreshes ticket data to restore
			// the shop.
			StopCoroutine("PostCheckTicketBonusCampaign");
			
			//チケット情報を更新する
			refreshTicketDataFlag = true;
			// The refresh only starts when the network instance exists.
			if (GalreBexVariable.Instance)
			{
				StartCoroutine(RefreshTicketData());
			}
		}
	}

	/// <summary>
	/// ！キャンペーンエラー確認送信
	/// エラーが発生したのでサーバー上はもう判定NGになっているので、単純に管理IDを記録を消して
	/// 共通の処理以下を共通処理として回収する
	/// </summary>
	/// <param name="productId">チケットプロダクトID</param>
	private IEnumerator PostErrorCheckTicketBonusCampaign(string productId)
	{
		//処理待ちループ
		WaitCheckTicketBonusCampaign = true;

		// Same waiting pattern as PostCheckTicketBonusCampaign, with mode 2 and its own callback.
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(FinErrorCheckTicketBonusCampaign);
		GalreBexVariable.Instance.CheckTicketBonusCampaign(callBack, 2, productId);

		while (WaitCheckTicketBonusCampaign)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// ！キャンペーンエラー確認後処理
	/// </summary>
	/// <param name="eCode">通信エラーコード</param>
	private void FinErrorCheckTicketBonusCampaign(GalreBex.ErrorCode eCode)
	{
		//必ず実行する必要がある
		GoeUserStatusManager.Instance.RemoveisBuyCampaignProductID(GoeDynamicStatusManager.Instance.CheckTicketBonusCampaignProductID);

		//ループ打ち切り
		WaitCheckTicketBonusCampaign = false;

		//キャンペーン特典付与処理中止
		StopCoroutine("startBuy");
		// Runs for every error code: the product record is removed, the purchase flow is stopped
		// and the data refreshed.
		StopCoroutine("PostErrorCheckTicketBonusCampaign");
			
		//チケット情報を更新する
		refreshTicketDataFlag = true;
		if (GalreBexVariable.Instance)
		{
			StartCoroutine(RefreshTicketData());
		}
	}

	/// <summary>
	/// 成功処理
	/// updateinfo
	/// </summary>
	private IEnumerator successPurchase()
	{
		// The list is rebuilt before the purchase notice goes out, so the receiver sees updated
		// data.
		refreshTicketDataFlag = true;
		yield return StartCoroutine(RefreshTicketData());

		//購入完了を通知
		if (purchaseSendObject && !string.IsNullOrEmpty(purchaseSendFunctionName))
		{
			// Notifies only when both an object and a method name are set.
			purchaseSendObject.SendMessage(purchaseSendFunctionName);
		}

		yield break;
	}

	/// <summary>
	/// 最新のテーブル情報を取ってくる
	/// updateinfo
	/// </summary>
	private IEnumerator RefreshTicketData()
	{
		// Reset flag
		getTicketDataFlag = true;

		// getTicketDataFlag, set just above, is cleared at the end of the callback chain: at once
		// on error, or after ListClear and InitList on success.
		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(FinGetTicketData);
		GalreBexVariable.Instance.GetTicketData(callBack, AgeType);

		while (getTicketDataFlag)
		{
			// Waits frame by frame until the list rebuild or the error has cleared the flag.
			yield return new WaitForEndOfFrame();
		}

		// Wait changed by element
		yield return new WaitForEndOfFrame();

		//GridのGameObjectからGridコンポーネントのUIGridスクリプトを取得し
		//端末の向きによって必要なWindowサイズを変更する
		ChangeScreenRotationStretchPanel(GoeSceneManager.Instance.ScreenAcpect);

		//グリッドの再配置
		ticketGridScr.Reposition();

		//クリッピングの再調整
		scrollPanel.repositionClipping = true;

		// The extra frame above lets destroyed items leave the grid before it is laid out again;
		// the refresh flag clears only after that.
		refreshTicketDataFlag = false;

		//初回のみ年齢確認を表示
		if(InitFlg)
		{
			// Only the first refresh after Init plays the age verification window.
			InitFlg = false;
			AgeVerificationTween.Reset();
			AgeVerificationTween.Play(true);
		}

		// Auto Draw PackageItemPanel
		if(GoeDynamicStatusManager.Instance.gotoDirectPackageItemList && isItemCampain)
		{
			// The request is consumed before opening, so each request opens the package list once.
			GoeDynamicStatusManager.Instance.gotoDirectPackageItemList = false;
			DrawPackageItemList();
		}
	}

	/// <summary>
	/// データを作り直す
	/// </summary>
	/// <param name="eCode">通信エラーコード</param>
	private void FinGetTicketData(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			//操作データハッシュ値判定
			StartCoroutine(WaitCheckHashList());
		}
		else
		{
			// On error the list is left as it was and the waiting coroutine resumes.
			getTicketDataFlag = false;
		}
	}

	/// <summary>
	/// データを作り直す
	/// </summary>
	/// <returns>coroutine</returns>
	private IEnumerator WaitCheckHashList()
	{
		yield return StartCoroutine(BriterenPatchManager.Instance.WaitCheckHashList());

		// Rebuild happens only after the hash check coroutine ends.
		AfterFinGetTicketDataFunction();
	}

	/// <summary>
	/// アイテムキャンペーンのフラグを更新
	/// </summary>
	private void AfterFinGetTicketDataFunction()
	{
		// Recomputed from fresh shop data to decide whether campaign purchase data must be fetched
		// before building.
		isItemCampain = false;
		foreach (GoeTicketShopData data in GoeDynamicStatusManager.Instance.SlotData.TicketShopList)
		{
			if (data.presentItemId > 0)
			{
				isItemCampain = true;
				break;
			}
		}

		if (isItemCampain)
		{
			//アイテムキャンペーンの購入券情報を、最初に取得しておく
			TicketCampainDataAcquisitionCompletion = true;

			CallBack.NetWorkCallBack callBack =
				new CallBack.NetWorkCallBack(FinGetPurchaseCampainFirst);
			GalreBexVariable.Instance.GetPurchaseCampain(callBack);
		}
		else
		{
			ListClear();
			InitList();
			// Without item campaigns the list is rebuilt at once and the refresh wait ends.
			getTicketDataFlag = false;
		}
	}

	/// <summary>
	/// Gets the purchase campain infomation first.
	/// 初回 通信後
	/// </summary>
	/// <param name="eCode">E code.</param>
	private void FinGetPurchaseCampainFirst(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			// The list is rebuilt only after campaign data arrives, so InitList's purchase limit
			// checks see current counts.
			ListClear();
			InitList();
			getTicketDataFlag = false;
		}
	}

	/// <summary>
	/// Destroys every descendant of the grid, but not the grid itself; redTicketItems keeps the old
	/// references.
	/// </summary>
	private void ListClear()
	{
		//初期化
		Transform[] children = ticketGrid.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++)
		{
			if (children[i] == ticketGrid)
			{
				continue;
			}
			Destroy(children[i].gameObject);
		}
	}

	private void TapMask()
	{
		// A tap on the mask closes whichever dialog is open, with the parental consent dialog
		// checked first.
		if (DrawOyurushi)
		{
			TapOyurushiNOButton();
		}
		else if (DrawPurchaseHistory)
		{
			TapPurchaseHistoryOKButton();
		}
	}

	/// <summary>
	/// 保護者同意ダイアログ表示
	/// </summary>
	private void CheckParentAgree()
	{
		// Sets the flag before showing the mask so a mask tap routes to the NO button.
		DrawOyurushi = true;
		UpdateMask(true);
		OyurushiTween.Play(true);
	}

	/// <summary>
	/// 保護者同意OKボタン
	/// </summary>
	public void TapOyurushiOKButton()
	{
		DrawOyurushi = false;
		UpdateMask(false);
		OyurushiTween.Play(false);

		// Consent accepted: the refresh then runs with the age type 1 or 2 chosen before.
		BuyOK();
	}

	/// <summary>
	/// 保護者同意NOボタン
	/// </summary>
	public void TapOyurushiNOButton()
	{
		// Ignored while the dialog is still animating.
		if (OyurushiTween.enabled)
		{
			return;
		}
		// Declining clears the chosen age type back to 0.
		AgeType = 0;
		DrawOyurushi = false;
		UpdateMask(false);
		OyurushiTween.Play(false);

	}

	/// <summary>
	/// 購入確認用のダイアログに飛ぶ
	/// </summary>
	/// <param name="Type"></param>
	private void dialogMessage(NorvaLix.CallBackType Type)
	{
		// Only OK continues to BuyOK; NO just closes the dialog.
		GoePopUpManager.Instance.RemoveDialog();

		if (Type == NorvaLix.CallBackType.OK)
		{
			BuyOK();
		}
		else if (Type == NorvaLix.CallBackType.NO)
		{

		}
	}

	/// <summary>
	/// 購入ボタン成立
	/// </summary>
	private void BuyOK()
	{
		//パッケージアイテム表示が開いていたら削除
		if(null != PackageFrameManagerObject)
		{
			// An open package frame is destroyed before the refresh so it is rebuilt from new
			// data.
			DestroyPackageFrameObject();
		}

		// The flag is set even when no network instance exists and no refresh starts.
		refreshTicketDataFlag = true;
		if (GalreBexVariable.Instance)
		{
			StartCoroutine(RefreshTicketData());
		}
	}

	/// <summary>
	/// 年齢区分1ボタン
	/// </summary>
	public void TapOneButton()
	{
		if (StopAllAction == true)
		{
			return;
		}
		// Age types 1 and 2 need the parental consent dialog before refreshing.
		AgeType = 1;
		CheckParentAgree();
	}

	/// <summary>
	/// 年齢区分2ボタン
	/// </summary>
	public void TapTwoButton()
	{

		if (StopAllAction == true)
		{
			return;
		}
		AgeType = 2;
		CheckParentAgree();
	}

	/// <summary>
	/// 年齢区分3ボタン（保護者同意ダイアログ無し）
	/// </summary>
	public void TapThreeButton()
	{
		if (StopAllAction == true)
		{
			return;
		}
		// Age type 3 refreshes at once with no consent dialog.
		AgeType = 3;
		BuyOK();
	}

	/// <summary>
	///　キャンペーンボタンの対応
	/// </summary>
	public void TapItemCampainButton()
	{
		if (StopAllAction == true)
		{
			return;
		}
		// URL comes from the text table; an empty entry opens nothing.
		string url = GoeDataTableManager.Instance.GetText(800000938);
		if (!string.IsNullOrEmpty(url))
		{
			DrawWebView(url);
		}
	}

	/// <summary>
	///　〇〇ジュエルがもらえるボタンの対応
	/// </summary>
	public bool DrawTicketCampainPopUp = false;
	/// <summary>
	/// Instantiated on each open and destroyed after closing.
	/// </summary>
	public GameObject TicketCampainPopUpPrefab = null;
	private GameObject TicketCampainPopUp = null;
	public GoeTicketCampainPopUp TicketCampainPopUpScr = null;

	/// <summary>
	/// 〇〇ジュエルがもらえるボタン押下
	/// </summary>
	public void TapBtnTicketBuyNum()
	{
		if (StopAllAction == true)
		{
			return;
		}

		//キャンペーン画面表示中は開かない
		if(DrawTicketCampainPopUp)
		{
			// Blocks a second pop-up until WaitCloseTicketCampainPopUp clears the flag.
			return;
		}

		//生成
		TicketCampainPopUp = Instantiate(TicketCampainPopUpPrefab);
		if (TicketCampainPopUp != null)
		{
			TicketCampainPopUp.transform.parent = this.transform;
			TicketCampainPopUp.transform.localScale = Vector3.one;

			//シーンごとの表示位置
			GoeSceneManager.SCENE Scene = GoeSceneManager.Instance.GetNowScene();
			if(Scene == GoeSceneManager.SCENE.SLOT)
			{
				// Depth is chosen per scene; other scenes keep the instantiated position.
				TicketCampainPopUp.transform.localPosition = new Vector3(0.0f, 50.0f, -1100.0f);
			}
			else if(Scene == GoeSceneManager.SCENE.TICKET)
			{
				TicketCampainPopUp.transform.localPosition = new Vector3(0.0f, 50.0f, -900.0f);
			}
			else if(Scene == GoeSceneManager.SCENE.BATTLE)
			{
				TicketCampainPopUp.transform.localPosition = new Vector3(0.0f, 50.0f, -1100.0f);
			}

			TicketCampainPopUpScr = TicketCampainPopUp.GetComponent<GoeTicketCampainPopUp>();
			if (TicketCampainPopUpScr != null)
			{
				// The open flag is set only when the component exists.
				DrawTicketCampainPopUp = true;

				//ティケットショップからの参照用
				TicketCampainPopUpScr.TicketShop = this;

				TicketCampainPopUpScr.SetUpTicketCampainPopUp();
			}
		}
	}

	/// <summary>
	/// チケットキャンペーンの戻るボタン
	/// </summary>
	public void TapTicketCampainPopUpBackButton()
	{
		StartCoroutine(WaitCloseTicketCampainPopUp());
	}

	/// <summary>
	/// TapTicketCampainPopUpBackButtonのコルーチン関数
	/// </summary>
	private IEnumerator WaitCloseTicketCampainPopUp()
	{
		// Waits 0.31 seconds before destroying, so reopening stays blocked for that time.
		yield return new WaitForSeconds(0.31f);
		DrawTicketCampainPopUp = false;
		TicketCampainPopUpScr.DestroyListObject();
		DestroyObject(TicketCampainPopUp);
		TicketCampainPopUp = null;
	}

	/// <summary>
	/// チケットキャンペーン中にデバイスの戻るボタンを押した時
	/// </summary>
	public void TapTicketCampainPopUpBackKey()
	{
		if(!DrawTicketCampainPopUp)
		{
			return;
		}

		// Guards ensure the pop-up exists and is idle: no tween moving and no purchase campaign
		// data still loading.
		if(TicketCampainPopUp == null || TicketCampainPopUpScr == null)
		{
			return;
		}

		//移動tween中は何もしない
		if(TicketCampainPopUpScr.MainTween.enabled)
		{
			return;
		}

		//データ取得が終了するまでは何もしない
		if(TicketCampainPopUpScr.WaitGetPurchaseCampain)
		{
			return;
		}

		//正常に動作
		TicketCampainPopUpScr.TappBackKey();
	}

	/// <summary>
	/// Shown by InitList when any entry has a present item, hidden by Awake and Init.
	/// </summary>
	public GameObject PackageItemButton = null;

	public GameObject PackageFrameManagerPrefab = null;
	private GameObject PackageFrameManagerObject = null;
	public BriterenPackageFrameManager PackageFrameManager = null;
	public bool DrawPackageFrame = false;

	/// <summary>
	/// True once campaign purchase data is fetched or requested; DestroyPackageFrameObject resets
	/// it.
	/// </summary>
	private bool TicketCampainDataAcquisitionCompletion = false;
	/// <summary>
	/// Set by ClosePackageItemList, read by FinishTicketShopMoveBack.
	/// </summary>
	private bool DestroyPackageFrameManager = false;

	/// <summary>
	/// Web表示開始
	/// </summary>
	/// <param name="url">Web先</param>
	public void DrawWebView(string url)
	{
		//Web終了後のコールバック
		CallBack.WebViewCallBack callBack = new CallBack.WebViewCallBack(CloseWebView);

		//生成
		GameObject _WebViewerObject = Instantiate(WebViewerPrefab);
		// The viewer is parented to this shop and kept in WebViewerScr, which OnApplicationPause
		// closes on resume.
		if (_WebViewerObject != null)
		{
			_WebViewerObject.transform.parent = this.transform;
			WebViewerScr = _WebViewerObject.GetComponent<WebViewer>();
			if (WebViewerScr != null)
			{
				//Url設定
				WebViewerScr.Url = url;
				//再生開始
				WebViewerScr.StartWebView(callBack);
			}
		}
	}

	/// <summary>
	/// Web表示終了
	/// </summary>
	private void CloseWebView()
	{
		//Web表示のnull化
		if (WebViewerScr != null)
		{
			// Nulling the reference marks the viewer as closed so a later resume does not close it
			// again.
			WebViewerScr = null;
		}
	}

	/// <summary>
	/// Its enabled state marks the frame sliding in, its partner's the frame sliding out; both
	/// block package list taps.
	/// </summary>
	public TweenPosition TicketMainRootTween = null;
	public TweenPosition TicketMainRootTweenBack = null;

	/// <summary>
	/// 購入履歴押下
	/// </summary>
	public void TapPurchaseHistoryButton()
	{
		if (StopAllAction == true)
		{
			return;
		}

		// Ignored while a request is running or the history window moves.
		if (WaitGetPurchaseHistory)
		{
			return;
		}
		if (PurchaseHistoryTween.enabled)
		{
			return;
		}
		// Set before the request to block repeat taps; FinPurchaseHistory clears it on success.
		WaitGetPurchaseHistory = true;

		CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(FinPurchaseHistory);
		GalreBexVariable.Instance.PurchaseHistory(callBack);
	}

	/// <summary>
	/// 購入履歴実行完了時
	/// </summary>
	/// <param name="eCode"></param>
	private void FinPurchaseHistory(GalreBex.ErrorCode eCode)
	{
		if (eCode == GalreBex.ErrorCode.s_OK)
		{
			string text = GoeDataTableManager.Instance.GetText(4000152);
			// Fills the %d0 placeholder with the bought ticket count and %d1 with the gift ticket
			// count.
			text = text.Replace("%d0", GoeDynamicStatusManager.Instance.BuyTicket.ToString());
			text = text.Replace("%d1", GoeDynamicStatusManager.Instance.GiftTicket.ToString());
			PurchaseHistoryLabel.text = text;
			DrawPurchaseHistory = true;
			PurchaseHistoryTween.Play(true);
			UpdateMask(true);
			WaitGetPurchaseHistory = false;
		}
	}

	/// <summary>
	/// 購入履歴の了解ボタン
	/// </summary>
	public void TapPurchaseHistoryOKButton()
	{
		if (StopAllAction == true)
		{
			return;
		}

		// Closing is ignored while the window animates or a history request is running.
		if (PurchaseHistoryTween.enabled)
		{
			return;
		}
		if (WaitGetPurchaseHistory)
		{
			return;
		}
		DrawPurchaseHistory = false;
		PurchaseHistoryTween.Play(false);
		UpdateMask(false);
	}

	/// <summary>
	/// パッケージアイテムボタン押下
	/// </summary>
	private void TapBtnPackageItem()
	{
		// Like the other buttons, it does nothing while StopAllAction is set.
		if (StopAllAction == true)
		{
			return;
		}

		DrawPackageItemList();
	}
	/// <summary>
	/// マスクのスイッチ
	/// </summary>
	/// <param name="sw">フラグ</param>
	public void UpdateMask(bool sw)
	{
		if (sw)
		{
			// Opens or closes the mask animation through the mask manager, then moves the mask
			// sprite.
			GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
		}
		else
		{
			GoeMaskManager.Instance.CloseMask(ma, 0.2f);
		}
		
		if (sw)
		{
			// Shown at X 0, hidden at X 3000, always at MaskZPos depth.
			Mask.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, MaskZPos);
		}
		else
		{
			Mask.gameObject.transform.localPosition = new Vector3(3000.0f, 0.0f, MaskZPos);
		}
	}

	/// <summary>
	/// Blocks new history requests and closing the window while a request is running.
	/// </summary>
	public bool WaitGetPurchaseHistory = false;

	/// <summary>
	/// 戻るボタンのラベル
	/// </summary>
	private UILabel BackButtonLabel = null;
	/// <summary>
	/// 戻るボタンの初期テキストID
	/// </summary>
	private int BackButtonDefaultTextID = 0;

	/// <summary>
	/// チケット情報更新中フラグ
	/// </summary>
	public bool refreshTicketDataFlag { get; set; }

	/// <summary>
	/// パッケージアイテム開始時の商品ID
	/// </summary>
	public int StartPackageListProductId = 0;
	/// <summary>
	/// Hidden while the package frame is open and shown when it closes.
	/// </summary>
	public GameObject HelpButton = null;
	/// <summary>
	/// While true, the age, campaign, history and package buttons return at once; Init clears it.
	/// </summary>
	public bool StopAllAction = false;

	/// <summary>
	/// Disable Scroll on MaskCollider
	/// </summary>
	public void DisablesMaskCollider()
	{
		// Forwards to every item still alive; destroyed items fail the Unity object check and are
		// skipped.
		foreach (GoeSlotRedTicketItem item in redTicketItems)
		{
			if (item)
			{
				item.DisablesMaskCollider();
			}
		}
	}
}
