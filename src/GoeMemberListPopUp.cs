/*
 * Fills a popup with pooled character help items for the characters the owning scene supplies,
 * under a title taken from the item data table. SetMemberListPopUp returns the previous items to
 * the pool, sets and fits the title, then starts a coroutine that lays out the new items on a
 * three-column grid. Closing the popup returns the scene to SELECT_SCENE and, after a 0.31 s wait,
 * turns the tap colliders of the GoeMemberListMove menus back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoeMemberListPopUp : MonoBehaviour
{
	public UILabel             TitleLabel;
	public UIPanel             ListPanel;
	public GoeMemberPlusOneScene MemberPlusOne;
	public UIDraggablePanel    DraggablePanel;
	public UIScrollBar         ScrollBar;
	public GameObject          ListRoot;

	/// <summary>
	/// Four or more items, which is more than one row of three, make the list draggable and show
	/// the scroll bar.
	/// </summary>
	private int ListMoveIconCount       = 4;
	private int ListXnum                = 3;

	private int xInterval               = 190;
	private int yInterval               = 190;

	/// <summary>
	/// This is the top-left grid cell; columns step right by xInterval and rows step down by
	/// yInterval.
	/// </summary>
	private Vector3   StartPos          = new Vector3(-190, 110, 0);

	private Vector3   DefaultListPos    = new Vector3(0, -10, -100);
	private Vector4 PanelDefaultPos   = new Vector4(0, 20, 590, 370);

	/// <summary>
	/// Holds every item taken from the pool so that RecycleHelpItem can return them all.
	/// </summary>
	private List<GameObject>     CharaHelpItemList   = new List<GameObject>();	// 各アイコンオブジェクト

	/// <summary>
	/// メンバーリストポップアッププレートの系統名称テキスト表示
	/// </summary>
	/// <param name="_id">表示させたい名称ID</param>
	public void SetMemberListPopUp(int _id)
	{
		// 使用中のメニューを回収する
		RecycleHelpItem();

		// 文字列変更
		int StrID		= GoeDataTableManager.Instance.GetIntFromLabel("itemdatas", _id, "text");
		TitleLabel.text	= GoeDataTableManager.Instance.GetText(StrID) + " " + GoeDataTableManager.Instance.GetText(2022006);
		
		// 文字調整
		GoeGenericFunction.Instance.AdjustmentTextFontSize( TitleLabel, 23, 590, 15 );

		// メニュー作成開始
		StartCoroutine( CreateCharaIconList() );
	}

	/// <summary>
	/// 系統に属するキャラのヘルプアイテムを一覧として作成する
	/// </summary>
	/// <returns>コルーチン用インターフェース</returns>
	IEnumerator CreateCharaIconList()
	{
		// The position and clip range are reset on every build, so a reopened popup always starts
		// from its default scroll position.
		ListRoot.transform.localPosition	= DefaultListPos;
		ListPanel.clipRange					= PanelDefaultPos;

		List<GoeCharacterHelp.CharacterData>	CharacterDataList = MemberPlusOne.GetCharacterDataList();

		for (int i = 0; i < CharacterDataList.Count; ++i)
		{
			GoeCharacterHelp.CharacterData character = CharacterDataList[i];

			GameObject	helpItem = GoeCharacterHelpItemPoolManager.Instance.CreateHelpItem();
			// A missing pool item is skipped, but its index i still chooses the grid cell, so that
			// cell stays empty.
			if (helpItem == null)
				{
					continue;
				}

			{
				CharaHelpItemList.Add(helpItem);

				// 表示するキャラのアイコンを配置開始
				GoeCharacterHelpItem script		= helpItem.GetComponent<GoeCharacterHelpItem>();
				script.SetCharacter( character.ItemId, null, character.btnTextId);
				
				Transform helpTransform			= helpItem.transform;
				helpTransform.parent			= ListRoot.transform;
				helpTransform.localPosition		= CreatePosition(i);
				helpTransform.localScale		= Vector3.one;
				
				script.DragPanelContents.draggablePanel = DraggablePanel;
				// Items here are display-only: the tap collider and NewSpr are turned off and the
				// layer is set to 10.
				script.bCollider.enabled		= false;
				script.NewSpr.enabled			= false;

				script.SetLayer( 10 );

				// UIPanel消し
				UIPanel	panel = helpItem.GetComponent<UIPanel>();
				if (panel != null)
				{
					// Unity's Destroy is deferred until the end of the current frame, so the panel
					// is still attached during the rest of this loop.
					Destroy(panel);
				}

			}
		}

		if (CharacterDataList.Count < ListMoveIconCount)		// 4
		{
			DraggablePanel.enabled	= false;
		}
		else
		{
			DraggablePanel.enabled	= true;
		}

		if (CharacterDataList.Count < ListMoveIconCount)		// 4
		{
			ScrollBar.alpha			= 0;
		}
		else
		{
			ScrollBar.alpha			= 1;
		}

		// ListRoot is turned off and turned back on only after the frame ends, by which time the
		// deferred Destroy calls on the item panels have run.
		ListRoot.SetActive(false);
		yield return new WaitForEndOfFrame();
		ListRoot.SetActive(true);
	}

	/// <summary>
	/// 各NPC情報アイコン座標設定
	/// </summary>
	/// <param name="index">メニュー上の番号</param>
	/// <returns>座標を返す</returns>
	Vector3 CreatePosition(int index)
	{
		Vector3 workList    = StartPos;						// メンバーリストの基礎座標

		// With three items per row, index 4 gives row 1 and column 1, so x = -190 + 190 = 0 and y
		// = 110 - 190 = -80.
		int ydiv            = index / ListXnum;
		int xdiv            = index % ListXnum;

		workList.x			= workList.x + (xdiv * xInterval);
		workList.y			= workList.y - (ydiv * yInterval);

		return workList;
	}

	/// <summary>
	/// ポップアップを閉じる処理
	/// </summary>
	public void TapCloseButton()
	{
		if (MemberPlusOne.CheckTapOK() == false)
		{
			return;
		}

		// The 0.31 s tap wait is the same as the delay in WaitAllUpdateMenuColliderState.
		MemberPlusOne.StartWaitTapBack(0.31f);

		{	//　ボタンメニューを再度タップできるようにする。

			MemberPlusOne.SetSceneState(GoeMemberPlusOneScene.SCENE_STATE.SELECT_SCENE);
			MemberPlusOne.UpdateMask(false);

			MemberPlusOne.MemberListPopupTween.Play(false);

			StartCoroutine(WaitAllUpdateMenuColliderState());
		}
	}

	/// <summary>
	/// Waits 0.31 s, the same as the tap block, then makes the list menus tappable again, which
	/// undoes the lock set in GoeMemberListMove.TapListButton.
	/// </summary>
	IEnumerator WaitAllUpdateMenuColliderState()
	{
		yield return new WaitForSeconds(0.31f);
		MemberPlusOne.MemberListMove.AllUpdateMenuColliderState(true);
		yield break;
	}

	/// <summary>
	/// ヘルプ用のアイテムプールクラスにヘルプアイテムを回収する
	/// </summary>
	public void RecycleHelpItem()
	{
		for (int i = 0; i < CharaHelpItemList.Count; ++i)
		{
			GoeCharacterHelpItemPoolManager.Instance.RecycleHelpItem(CharaHelpItemList[i]);
		}
		CharaHelpItemList.Clear();
	}
}
