/*
 * A single row of the odds dialog, set up as a symbol and payout row, a defeat reward row, or a
 * heading. Each Init sets its texts and then calls EnableObjectFromType so that only that type's
 * child objects are active, which lets one reused row change type between opens.
 */
using UnityEngine;



public class GoeCasinoSlotDialogOddsContents : MonoBehaviour {

	public enum SLOT_ODDS_CONTENTS_TYPE {
		SOCT_ODDS,
		SOCT_DEFEAT,
		SOCT_LABEL,
	};

	public GameObject objSymbole;
	public GameObject objLine;
	public GameObject objInfo;
	public GameObject objDefeat;
	public GameObject objLabel;

	public UISprite bgListSprite;
	public UISprite[] spriteSymbols = null;

	public UILabel labelBetTitle;
	public UILabel labelBetNum;
	public UILabel labelTitle;

	/**  「配当」をセットする */
	public void InitOdds(SLOT_SYMBOL _slotSymbol, int _odds) {
		// Every symbol sprite in the row shows the same symbol.
		for (int i = 0; i < spriteSymbols.Length; i++) {
			spriteSymbols[i].spriteName = GoeCasinoSlotSymbol.GetSymbolSpriteName(_slotSymbol, false);
		}
		labelBetTitle.text = GoeDataTableManager.Instance.GetText(2021209);		// 賭けメダル
		labelBetNum.text = _odds.ToString();
		// The color is set on every call because a reused row may have been given a different
		// color last time.
		labelBetNum.color = Color.white;

		EnableObjectFromType(SLOT_ODDS_CONTENTS_TYPE.SOCT_ODDS);
		bgListSprite.spriteName = "casino_dialog_frame";
	}


	/** 「討伐時報酬」をセットする */
	public void InitDefeat(int _rewardMedal, int _nameTextId) {
		labelBetTitle.text = GoeDataTableManager.Instance.GetText(_nameTextId);	// 敵討伐
		labelBetNum.text = _rewardMedal.ToString();
		labelBetNum.color = Color.yellow;

		EnableObjectFromType(SLOT_ODDS_CONTENTS_TYPE.SOCT_DEFEAT);
		bgListSprite.spriteName = "bg_defeat_reward_label";
	}


	/** 「今回の報酬」「配当」のセットする */
	public void InitLabel(int _textId) {
		labelTitle.text = GoeDataTableManager.Instance.GetText(_textId);
		// The background sprite is not changed for headings.
		EnableObjectFromType(SLOT_ODDS_CONTENTS_TYPE.SOCT_LABEL);
	}


	/** 指定種別のメンバーを有効にする */
	private void EnableObjectFromType(SLOT_ODDS_CONTENTS_TYPE _type) {

		// The active children per type are: odds shows symbol, line and info; defeat shows info
		// and defeat; label shows only the label.
		switch (_type) {

		case SLOT_ODDS_CONTENTS_TYPE.SOCT_ODDS:
			objSymbole.SetActive(true);
			objLine.SetActive(true);
			objInfo.SetActive(true);
			objDefeat.SetActive(false);
			objLabel.SetActive(false);
			break;

		case SLOT_ODDS_CONTENTS_TYPE.SOCT_DEFEAT:
			objSymbole.SetActive(false);
			objLine.SetActive(false);
			objInfo.SetActive(true);
			objDefeat.SetActive(true);
			objLabel.SetActive(false);
			break;

		case SLOT_ODDS_CONTENTS_TYPE.SOCT_LABEL:
			objSymbole.SetActive(false);
			objLine.SetActive(false);
			objInfo.SetActive(false);
			objDefeat.SetActive(false);
			objLabel.SetActive(true);
			break;

		}
	}
}
