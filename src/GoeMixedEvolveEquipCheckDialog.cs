/*
 * Shows a confirmation dialog for equipping or evolving the item tapped on the mixing screen, and
 * routes an OK to the next scene. Awake builds one pooled item icon under ItemIconBase and hides
 * the object. SetItemEquipCheckDialog then fills the name, icon and category text from the tapped
 * item and current deck, plays the ease-in tween and enables colliders. TapOKButton checks items
 * in category 800–889 against an owned base item, its count and its level, showing an error popup
 * that leads to the cancel path on failure; otherwise it stores the category and next scene in
 * GoeDynamicStatusManager and asks the scene to go back to the top.
 */
using UnityEngine;
using System;

public class GoeMixedEvolveEquipCheckDialog : MonoBehaviour {
		public UILabel ItemName;
		public UILabel Text;

		public GameObject ItemIconBase;

		// 生成したアイテムIcon
		private GameObject ItemIcon;

		public TweenPosition DialogTween;	// ダイアログのイーズイン
		public TweenPosition DialogTweenEnd;	// ダイアログのイーズアウト

		// 生成したアイテムIconスクリプト
		private GoeItemIcon RecipeMixedResultItemIconScr;

		//選択しているアイテムID 
		private int SelectItemID;

		//選択しているアイテム情報
		private GoeInventoryInfo SelectItemInfo;

		//選択しているデッキの情報		
		public GoeDeckInfo SelectDeckInfo;

		/// <summary>
		/// Equipment of the current deck before the change, copied in SetItemEquipCheckDialog; -1
		/// until then.
		/// </summary>
		private int EquipWeaponID = -1;
		private int EquipAccseID = -1;
		private int EquipPrincessID = -1;
		/// <summary>
		/// Allocated in Awake only while the application is playing; SetItemEquipCheckDialog writes
		/// entries 0 and 1, so its length must be at least 2.
		/// </summary>
		private int[] EquipPrincessAccseID;

		//装備アイテムを切り替えるためのカテゴリー 
		private int nowid;

		/// <summary>
		/// Category as shown in the dialog, after values above 800 are lowered by 200; handed on as
		/// MixedItemCategory.
		/// </summary>
		private int SelectCategory;

		public bool DrawItemEquipCheckDialog;
		public GoeMixedScene goeMixedScene;
		public GoeUtilCollider goeUtilCollider;

    /// <summary>
    /// The icon is created once here and reinitialized for each tapped item in
    /// SetItemEquipCheckDialog; RecyclingIcon returns it to the pool.
    /// </summary>
    void Awake() {

		// Itemアイテムの子オブジェクトにパーツオブジェクトを生成する
		ItemIcon = GoeIconPoolManager.Instance.CreateItemIcon(10000, false, false, 0, -1, -1, false, ItemIconBase.transform);
		if (ItemIcon != null) {

			// 生成したアイテムアイコンのポジション調整
			ItemIcon.transform.localPosition = new Vector3(0, 0, 0);
			ItemIcon.transform.localScale = Vector3.one;
			RecipeMixedResultItemIconScr = ItemIcon.GetComponent<GoeItemIcon>();
		}

		if ( UnityEngine.Application.isPlaying ) {
			EquipPrincessAccseID = new int[ GoeDynamicStatusManager.Instance.MaxPrincessAcceNum ];
		}
		if (this.goeUtilCollider != null ){
			goeUtilCollider.SetAllEnabled(false);
		}
		// The dialog starts hidden with colliders off.
		this.SetActive(false);
    }
	// --------
	public void SetActive(bool sw) {
	    if(this.gameObject != null ) {	
			this.gameObject.SetActive(sw);
		}
	}
	// --------

    //装備変更確認ダイアログの表示設定
    public void SetItemEquipCheckDialog(int id) {

        DrawItemEquipCheckDialog = true;

        //装備アイテムの切り替え前の装備品のIDなど
        SelectDeckInfo = GoeUserStatusManager.Instance.GetDeckInfo((GoeDynamicStatusManager.Instance.SelectDeck - 1));

        EquipWeaponID = SelectDeckInfo.WeaponID;
        EquipAccseID = SelectDeckInfo.AccesID;
        EquipPrincessID = SelectDeckInfo.DressID;

        EquipPrincessAccseID[0] = SelectDeckInfo.PrincessAccesID[0];
        EquipPrincessAccseID[1] = SelectDeckInfo.PrincessAccesID[1];

        // タップしたアイテム
        SelectItemID = id;
        SelectItemInfo = GoeUserStatusManager.Instance.GetItemInfo(SelectItemID);

        // 装備するアイテムのidを入れ替える
        nowid = EquipWeaponID;


        // 装備するアイテム名
        ItemName.text = GoeDataTableManager.Instance.GetText(GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "text"));
        // A level above zero is appended in NGUI color markup, e.g. level 3 gives name +
        // "+[FCA400]3[-]", where [-] ends the color.
        if( SelectItemInfo.itemLevel > 0 ) {
	        ItemName.text += "+[FCA400]" + SelectItemInfo.itemLevel + "[-]";
        }	
		
		// The pooled icon is reinitialized with the tapped item and its level instead of being
		// created again.
		RecipeMixedResultItemIconScr.Init( SelectItemID, false, false, SelectItemInfo.itemLevel, -1, -1, false );
		RecipeMixedResultItemIconScr.changeComit(false);
		RecipeMixedResultItemIconScr.DisableZIcon();
        // 装備するアイテムカテゴリー
        int category = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");
        // Values above 800 are lowered by 200 before use as a text id and as SelectCategory, e.g.
        // 850 becomes 650; 800 itself is kept.
        if (category > 800) category = category - 200;


        // 装備するアイテムカテゴリー名
        string tmp = GoeDataTableManager.Instance.GetText(4000230);
        // The template text has its %s replaced by the category name.
        tmp = tmp.Replace("%s", GoeDataTableManager.Instance.GetText(category));


        // 装備するアイテムの情報をラベルに入れる
        Text.text = tmp;
        this.SelectCategory = category;

        DrawItemEquipCheckDialog = true;

        if (null != DialogTween) {
            DialogTween.Reset();
            DialogTween.Play(true);
        }
        if (this.goeUtilCollider != null) {
            this.goeUtilCollider.SetAllEnabled(true);
        }
		
    }

    // 装備変更 進化条件をチェック
    private bool CheckLevelLimit(int Category) {
        // The owned item under the converted key must reach level 60, and its level band caps the
        // selected item's rank: 60–99 allows rank up to 3, 100–149 up to 4, 150–999 up to 5, and
        // 1000 or more fails. E.g. level 120 passes rank 4 but not rank 5. The key from
        // TapOKButton is converted a second time here.
        Category = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Category);
        var tmp_info = GoeUserStatusManager.Instance.GetItemInfo(Category);
        var level = tmp_info.itemLevel;
        if (level < 60) {
            return false;
        }
        if (level < 100) {
            if (GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "rank") > 3) {
                return false;
            }
            return true;
        }
        if (level < 150) {
            if (GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "rank") > 4) {
                return false;
            }
            return true;
        }
        if (level < 1000) {
            if (GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "rank") > 5) {
                return false;
            }
            return true;
        }
        return false;

    }

    // 装備変更 多重装備条件をチェック
    // 所持の数が重複する場合はtrueを返す
    private bool CheckDoubleLimit(int Category) {
        // Passes only when the owned count under the key, minus one, is at least rank + 1: a count
        // of 5 gives 4, so rank 3 passes and rank 4 fails; a count of 0 or 1 always fails.
        Category = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(Category);
        var tmp_num = GoeUserStatusManager.Instance.GetItemNumInfo(Category) - 1;
        if (tmp_num <= 0) {
            return false;
        }
        var tmp_rank = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "rank");
        if ((tmp_rank + 1) <= tmp_num) {
            return true;
        }
        return false;
    }

    //OKボタンをタップした時の処理
    public void TapOKButton() {
		// Colliders and back button are turned off first so no second tap arrives while the checks
		// or the popup run.
		if (this.goeUtilCollider != null) {
		    this.goeUtilCollider.SetAllEnabled(false);
		}
    	if (this.goeMixedScene != null) {
        	this.goeMixedScene.setMixedBackButtonState( GoeMixedBackButton.State.NONE );
    	}
		
        // The raw category is read again, so the 800–889 evolution range is tested on the value
        // before the 200 adjustment.
        int cat = GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", SelectItemID, "category");
        if (cat >= 800 && cat <= 889) {
            int key = GoeGenericFunction.Instance.ChangeTransJobIDtoNormalJobID(cat);
            var tmp_info = GoeUserStatusManager.Instance.GetItemInfo(key);
            // Checks run in order: missing base item, then count, then level; the first failure
            // shows its popup and stops.
            if (tmp_info == null) {  //進化元のアイテムがない
                // The popup's callback is ErrorDialog, which closes the popup and then runs the
                // cancel path.
                CallBack.CallBack f = new CallBack.CallBack(this.ErrorDialog);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, f, 20000093, null);
                return;
            }
            if (false == CheckDoubleLimit(key)) {
                CallBack.CallBack f = new CallBack.CallBack(this.ErrorDialog);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, f, 20000092, null);
                return;
            }
            if (false == CheckLevelLimit(key)) {
                CallBack.CallBack f = new CallBack.CallBack(this.ErrorDialog);
                GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, f, 20000091, null);
                return;
            }
            PostNPCquipChange();
        } else {
            PostEquipChange();
        }
    }

    //キャンセルボタンをタップした時の処理
    public void TapCancelButton() {
		if (this.goeMixedScene != null) {
        	this.goeMixedScene.setMixedBackButtonState( GoeMixedBackButton.State.NONE );
    	}
		if (this.goeUtilCollider != null) {
		    this.goeUtilCollider.SetAllEnabled(false);
		}
        // Cancel only plays the ease-out tween; nothing is written to GoeDynamicStatusManager.
        BackScene();
    }

    // 戻る
    private void ErrorDialog(NorvaLix.CallBackType Type) {
        GoePopUpManager.Instance.RemoveDialog();
        TapCancelButton();
    }
    // 戻る
    private void BackScene() {
        // Clears the shown flag before the ease-out tween starts.
        DrawItemEquipCheckDialog = false;

        if (null != DialogTweenEnd) {
            DialogTweenEnd.Reset();
            DialogTweenEnd.Play(true);
        }
    }
    /// <summary>
    /// アイテム破棄か使用のアイコン再利用
    /// </summary>
    public void RecyclingIcon() {
		
        // Hands the icon created in Awake back to the pool.
        if (null != ItemIcon) {
			GoeIconPoolManager.Instance.RecycleItemIcon(ItemIcon);
        }
    }
    private void PostNPCquipChange() {
        // Category and target scene are stored before TapBackTopButton so the scene change can
        // read them; evolution items go to MEMBER_UPGRADE, others to EQUIP in PostEquipChange.
        GoeDynamicStatusManager.Instance.MixedItemCategory = SelectCategory;
        GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.MEMBER_UPGRADE;
        goeMixedScene.TapBackTopButton();

    }
    private void PostEquipChange() {
        GoeDynamicStatusManager.Instance.MixedItemCategory = SelectCategory;
        GoeDynamicStatusManager.Instance.NextAddScene = GoeSceneManager.SCENE.EQUIP;
        goeMixedScene.TapBackTopButton();
    }

}
