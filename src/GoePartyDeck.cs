using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One deck of the party screen's deck list: its name, its four members' icons, the mark of the
/// deck in use, and the lock with its unlock button while the deck isn't open yet. Its buttons hand
/// the deck's index on to the party scene.
/// </summary>
public class GoePartyDeck : MonoBehaviour
{
	public GoePartyScene PartyScene;

	// ドラッグパネル
	public UIDragPanelContents DragPanelContents1;
	public UIDragPanelContents DragPanelContents2;
	public UIDragPanelContents DragPanelContents3;
	public UIDragPanelContents DragPanelContents4;
	public UIDragPanelContents DragPanelContents5;
	public UIDragPanelContents DragPanelContents6;

	public UILabel DeckName;
	// 使用中デッキのマーク
	public UISprite SelectMark;
	// メンバーアイコンの位置
	public Transform[] MemberIconRoot;
	// 未開放デッキの鍵
	public GameObject LockRoot;
	// デッキ開放ボタン
	public GameObject DeckUpdateButton;
	// デッキ名変更ダイアログ
	public GameObject DeckNameChangePrefab;

	private int DeckIndex;
	private List<GameObject> MemberIcons = new List<GameObject>();

	/// <summary>
	/// Shows deck index of the party scene's decks; select marks it as the deck in use.
	/// </summary>
	public void SetDeck(int index, bool select)
	{
		DeckIndex = index;
		DeckName.text = GetDeckName();
		SetSelectState(select);
		bool open = index < GoeDynamicStatusManager.Instance.OpenDeckNum;
		LockRoot.SetActive(!open);
		UpdateDeckUpdateButton();
		if (!open) {
			return;
		}
		GoeDeckInfo deck = PartyScene.DeckInfo[index];
		for (int i = 0; i < deck.NpcIDs.Length && i < MemberIconRoot.Length; i++) {
			if (deck.NpcIDs[i] <= 0) {
				continue;
			}
			GameObject icon = GoeCharaIconPoolManager.Instance.CreateCharaIcon();
			if (icon == null) {
				continue;
			}
			icon.transform.parent = MemberIconRoot[i];
			icon.transform.localScale = Vector3.one;
			icon.transform.localPosition = Vector3.zero;
			GoeInventoryInfo info = GoeUserStatusManager.Instance.GetItemInfo(deck.NpcIDs[i]);
			icon.GetComponent<BriterenCharaIcon>().SetCharaIcon(deck.NpcIDs[i], info != null ? info.itemLevel : 1, PartyScene.uiAnchor);
			MemberIcons.Add(icon);
		}
	}

	/// <summary>
	/// Gives the member icons back to their pool.
	/// </summary>
	public void RecycleItemIcon()
	{
		foreach (GameObject icon in MemberIcons) {
			GoeCharaIconPoolManager.Instance.RecycleCharaIcon(icon);
		}
		MemberIcons.Clear();
	}

	public void SetSelectState(bool select)
	{
		SelectMark.enabled = select;
	}

	/// <summary>
	/// The deck has just been unlocked: it opens with its members.
	/// </summary>
	public void OpenDeck()
	{
		RecycleItemIcon();
		SetDeck(DeckIndex, SelectMark.enabled);
	}

	/// <summary>
	/// The unlock button shows on the first deck that isn't open.
	/// </summary>
	public void UpdateDeckUpdateButton()
	{
		DeckUpdateButton.SetActive(DeckIndex == GoeDynamicStatusManager.Instance.OpenDeckNum);
	}

	public string GetDeckName()
	{
		return GoeUserStatusManager.Instance.LoadDeckNamePlayerPrefs(DeckIndex);
	}

	public void SetDeckName(string name)
	{
		GoeUserStatusManager.Instance.SetDeckNamePlayerPrefs(DeckIndex, name);
		DeckName.text = name;
	}

	// 編成ボタン
	private void TapDeckChangeButton()
	{
		PartyScene.TapDeckChange(DeckIndex);
	}

	// 装備ボタン
	private void TapEquipChangeButton()
	{
		PartyScene.TapEquipChange(DeckIndex);
	}

	// 使用デッキ選択ボタン
	private void TapSelectButton()
	{
		PartyScene.TapSelectDeck(DeckIndex);
	}

	// デッキ開放ボタン
	private void TapDeckUpdateButton()
	{
		PartyScene.TapDeckUpdateButton();
	}

	// デッキ名変更ボタン
	private void TapDeckNameButton()
	{
		if (PartyScene.nameChangeFlg) {
			return;
		}
		GameObject dialog = Instantiate(DeckNameChangePrefab);
		dialog.GetComponent<GoeDeckNameChange>().PartyDeck = this;
	}
}
