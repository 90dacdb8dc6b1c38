/*
 * Fills the item mix check panel for one recipe and runs the mix. SetMixedScene stores the recipe,
 * shows the coins and lays out pooled material icons. TapCheck checks coins and materials against
 * the current gold, then either shows a shortage dialog or opens goeMixedDialog, whose OK reaches
 * DialogClose. PostMixed sends the mix and waits until FinPostMixed sets postState. On success it
 * applies the result, plays the movie and item-get perform, recycles the icons and hides the
 * check. MaterialItemIconList and MaterialItemIconScript are filled and cleared together, and
 * MixedCheckPosting blocks a second mix while one is in flight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The item mix check panel: it shows the chosen recipe's materials and cost, and on the player's
/// OK (through goeMixedDialog) sends the mix (GetMixedResultData), applies the result, plays the mix
/// movie and the new-item perform, then slides back to the recipe list.
/// </summary>
public class GoeMixedCheck : GoeMixedCheckParamater
{
	/// <summary>
	/// Index of the panel's help button among the scene's help buttons.
	/// </summary>
	public const int help_button_index = 1;

	/// <summary>
	/// PostMixed sets POSTING, and FinPostMixed sets SUCCESS or ERROR; NONE is only the starting
	/// value.
	/// </summary>
	private enum PostState
	{
		NONE,
		POSTING,
		SUCCESS,
		ERROR,
	}
	private PostState postState = PostState.NONE;

	public void SceneInit()
	{
		// GUIType is 1 for a vertical screen and 0 otherwise, and it indexes IconStartPos and
		// ItemListPanelClipRange.
		GUIType = (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) ? 1 : 0;
		UpdateSecondMask(false);
		UpdateThirdMask(false);
	}

	/// <summary>
	/// Fills the panel for the recipe chosen on the list.
	/// </summary>
	public void SetMixedScene(GoeMixedCheckParamater.GoeMixedCheckParam _param)
	{
		param = _param;
		SelectItemID = param.select_item_id;
		// With no recipe data the result id is 0.
		SelectItemResultID = (param.unionData != null) ? param.unionData.rid : 0;
		IsBackWorldMap = param.isBackWorldMap;
		TapBackButtonFlag = false;
		mixResult = 0;

		// This also runs setCoinActive, so need_coin_active matches the gold shown.
		SetUpdateParamaterHaveCoin(GoeUserStatusManager.Instance.GetGold());
		if (TotalCoin != null && param.unionData != null)
		{
			TotalCoin.text = param.unionData.need_coin.ToString();
		}

		// Recycling first keeps the icons of a previous recipe from staying on the panel.
		RecyclingIcon();
		CreateMaterialIcon();
	}

	/// <summary>
	/// One icon per active material, showing held and needed counts.
	/// </summary>
	private void CreateMaterialIcon()
	{
		if (param == null || param.unionData == null || param.unionData.material == null) return;

		Transform root = (ListOffset != null) ? ListOffset.transform : transform;
		// count grows only for icons actually placed, so skipped materials leave no gap: if
		// material[1] is inactive, material[2] gets count 1 and sits one MaterialIconXOffset right
		// of the start.
		int count = 0;
		for (int i = 0; i < param.unionData.material.Length; i++)
		{
			GoeMixedMaterial material = param.unionData.material[i];
			if (material == null || !material.isActive()) continue;

			GameObject icon = GoeIconPoolManager.Instance.CreateItemIcon(material.mid, false, false, 0, material.playerHaveNum, material.mnum, false, root);
			if (icon == null) continue;

			icon.transform.localScale = Vector3.one;
			icon.transform.localPosition = IconStartPos[GUIType] + new Vector3(MaterialIconXOffset * count, 0f, 0f);
			MaterialItemIconList.Add(icon);
			// Keyed by material id, so a repeated id keeps only the later icon here while both
			// stay in the list.
			MaterialItemIconScript[material.mid] = icon.GetComponent<GoeItemIcon>();
			count++;
		}
	}

	/// <summary>
	/// Held counts of the materials, again (after a material was set).
	/// </summary>
	public void UpdateMaterialTargetIcon()
	{
		if (param == null || param.unionData == null || param.unionData.material == null) return;

		for (int i = 0; i < param.unionData.material.Length; i++)
		{
			GoeMixedMaterial material = param.unionData.material[i];
			if (material == null || !material.isActive()) continue;

			GoeItemIcon icon;
			if (MaterialItemIconScript.TryGetValue(material.mid, out icon) && icon != null)
			{
				icon.SetHaveNum(material.playerHaveNum);
				icon.SetUseNum(material.mnum);
			}
		}
	}

	public void RecyclingIcon()
	{
		for (int i = 0; i < MaterialItemIconList.Count; i++)
		{
			GoeIconPoolManager.Instance.RecycleItemIcon(MaterialItemIconList[i]);
		}
		MaterialItemIconList.Clear();
		MaterialItemIconScript.Clear();
	}

	public void SetUpdateParamaterHaveCoin(long coin)
	{
		if (HaveCoin != null) HaveCoin.text = coin.ToString();
		if (param != null && param.unionData != null) param.unionData.setCoinActive(coin);
	}

	/// <summary>
	/// 錬成ボタン: asks for the OK, or tells what is short.
	/// </summary>
	public void TapCheck()
	{
		if (MixedCheckPosting || param == null || param.unionData == null) return;

		// Gold is read again because it may have changed since the panel was filled.
		param.unionData.setCoinActive(GoeUserStatusManager.Instance.GetGold());
		if (!param.unionData.isGouseiActive())
		{
			// 素材またはコインが足りない
			GoeMixedScene.MixedTextID textId = param.unionData.need_coin_active ? GoeMixedScene.MixedTextID.TEXTID_ERROR_NEED_MATERIAL : GoeMixedScene.MixedTextID.TEXTID_ERROR_NEED_COIN;
			GoePopUpManager.Instance.CreateDialog(NorvaLix.DialogType.OK, new CallBack.CallBack(ShortDialogCallBack), goeMixedScene.getTextID(textId), null);
			return;
		}

		// Without a dialog the mix is sent at once, as if OK were tapped.
		if (goeMixedDialog == null)
		{
			DialogClose(true);
			return;
		}
		goeMixedDialog.type = GoeMixedDialog.Type.MIXED_CHECK;
		goeMixedDialog.goeMixedCheck = this;
		goeMixedDialog.goeMixedScene = goeMixedScene;
		goeMixedDialog.setTween(true);
	}

	private void ShortDialogCallBack(NorvaLix.CallBackType type)
	{
		GoePopUpManager.Instance.RemoveDialog();
	}

	/// <summary>
	/// End of the OK dialog: OK sends the mix.
	/// </summary>
	public void DialogClose(bool ok)
	{
		if (!ok) return;

		StartCoroutine(PostMixed());
	}

	private IEnumerator PostMixed()
	{
		// Set before anything else so TapCheck returns early while this coroutine runs.
		MixedCheckPosting = true;
		SetAllCollider(false);
		GoePopUpManager.Instance.DrawWaitCircle(true);

		goeMixedCheckPostParam = new GoeMixedCheckPostParam();
		goeMixedCheckPostParam.need_gold = param.unionData.need_coin;
		goeMixedCheckPostParam.comp_up_id = SelectCompUpItemID;
		goeMixedCheckPostParam.cb = new CallBack.NetWorkCallBack(FinPostMixed);
		// POSTING is set before Post, so a callback that fires inside Post is not overwritten by
		// it.
		postState = PostState.POSTING;
		goeMixedCheckPostParam.Post(GoeUserStatusManager.Instance.GetGold(), param);

		while (postState == PostState.POSTING) yield return null;

		GoePopUpManager.Instance.DrawWaitCircle(false);
		MixedCheckPosting = false;

		// On an error only the colliders come back; the icons and panel stay as they were.
		if (postState != PostState.SUCCESS)
		{
			SetAllCollider(true);
			yield break;
		}

		GoeMixedResultData result = GoeDynamicStatusManager.Instance.mixedResultData;
		// The result is applied on the client before the movie starts.
		if (result != null) result.SaveMixedResultDataClientUpdate(this);
		isItemMixed = true;

		yield return StartCoroutine(PlayMixedResult());

		RecyclingIcon();
		goeMixedScene.setRecipeCheckActive(false);
	}

	private void FinPostMixed(GalreBex.ErrorCode eCode)
	{
		postState = (eCode == GalreBex.ErrorCode.s_OK) ? PostState.SUCCESS : PostState.ERROR;
	}

	/// <summary>
	/// The mix movie, then the item got.
	/// </summary>
	private IEnumerator PlayMixedResult()
	{
		int resultItemId = getMixedResultItem();

		if (MixMoviePrefab != null)
		{
			GameObject movieObj = Instantiate(MixMoviePrefab);
			GoeMixedMovie movie = movieObj.GetComponent<GoeMixedMovie>();
			if (movie != null)
			{
				setMixedResultMovie(movie);
				// The source ids come from the icons still shown, which is why RecyclingIcon runs
				// only after this coroutine ends.
				List<int> sourceIds = new List<int>(MaterialItemIconScript.Keys);
				yield return StartCoroutine(movie.StartMixMove(resultItemId, param.unionData.union_id, sourceIds));
			}
			// The movie object is destroyed even when it has no GoeMixedMovie.
			Destroy(movieObj);
		}

		if (NewGetPrefab != null)
		{
			GameObject getObj = Instantiate(NewGetPrefab);
			getObj.transform.parent = transform;
			getObj.transform.localPosition = new Vector3(0f, 0f, ItemGetRootZ);
			GoeNewItemGet itemGet = getObj.GetComponent<GoeNewItemGet>();
			if (itemGet != null)
			{
				// The perform calls ItemGetPerformEnd on this object when it finishes, which
				// clears itemGetWaiting.
				itemGet.SetFinishEventReceiver(gameObject, "ItemGetPerformEnd");
				itemGetWaiting = true;
				List<GoeItemGetInfo> list = new List<GoeItemGetInfo>();
				list.Add(new GoeItemGetInfo(resultItemId, SelectItemResultNewFlag));
				itemGet.Rank6OverEfcPosZH = ItemGetRank6OverEfcPosZH;
				// The loop waits only if Init returned true, and then until the finish message
				// arrives.
				bool waiting = itemGet.Init(list, true, true, true);
				while (waiting && itemGetWaiting) yield return null;
			}
		}
	}

	private bool itemGetWaiting = false;

	private void ItemGetPerformEnd()
	{
		itemGetWaiting = false;
	}

	/// <summary>
	/// 戻る: back to the recipe list, nothing changed.
	/// </summary>
	public void TapBackButton()
	{
		// The flag is set and the icons are returned to the pool, with no post.
		TapBackButtonFlag = true;
		RecyclingIcon();
	}

	public void UpdateSecondMask(bool sw)
	{
		if (SecondMask != null) SecondMask.enabled = sw;
		if (SecondMaskCollider != null) SecondMaskCollider.enabled = sw;
	}

	public void UpdateThirdMask(bool sw)
	{
		UpdateThirdMask(sw, false);
	}

	/// <summary>
	/// The mask behind the dialogs; with tween it fades instead of switching.
	/// </summary>
	public void UpdateThirdMask(bool sw, bool tween)
	{
		// With a tween the sprite stays enabled even when closing, so the fade-out can be seen,
		// while the collider follows sw and releases taps at once.
		if (ThirdMask != null) ThirdMask.enabled = sw || tween;
		if (ThirdMaskCollider != null) ThirdMaskCollider.enabled = sw;
		if (tween && ThirdMaskTweener != null) ThirdMaskTweener.Play(sw);
	}

	public void SetAllCollider(bool sw)
	{
		if (goeUtilCollider != null) goeUtilCollider.SetAllEnabled(sw);
	}

	public void SetMaterialIconListCollider(bool sw)
	{
		foreach (GoeItemIcon icon in MaterialItemIconScript.Values)
		{
			if (icon != null && icon.bCollider != null) icon.bCollider.enabled = sw;
		}
	}

	public void ChangeScreenRotation()
	{
		GUIType = (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.VERTICAL) ? 1 : 0;
		// The list's clip range is switched with the orientation as well.
		if (ListParentPanel != null) ListParentPanel.clipRange = ItemListPanelClipRange[GUIType];

		for (int i = 0; i < MaterialItemIconList.Count; i++)
		{
			// Position by list index matches the count used at creation, because only placed icons
			// were added to the list.
			MaterialItemIconList[i].transform.localPosition = IconStartPos[GUIType] + new Vector3(MaterialIconXOffset * i, 0f, 0f);
		}
	}
}
