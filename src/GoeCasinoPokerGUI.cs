/*
 * Thin view layer for the poker screen. Each method shows, hides, or writes text, colour or
 * numbers into widgets assigned in the Inspector, and the class holds no game state of its own.
 * Coin counts go through GoeNumberAnimationGUI, either animated or set at once depending on the
 * _isAnim flag.
 */
using UnityEngine;

/// <summary>
/// ポーカーGUI
/// </summary>
public class GoeCasinoPokerGUI : MonoBehaviour {



	public GoeBackButton						backButton;
	public BoxCollider							backButtonCollider;
	/// <summary>
	/// EnableChangeButton toggles only these colliders, so the exchange areas stay visible but stop
	/// taking taps.
	/// </summary>
	public BoxCollider[]						boxChangeButtons;			// 交換対象
	public UILabel[]							labelChanges;				// 交換
	public GoeNumberAnimationGUI				labelCoin;					// 総枚数
	public GoeNumberAnimationGUI				labelPlusCoin;				// 増減枚数
	public UILabel								labelSign;					// 増減記号
	public GameObject[]							betArrowButtons;			// 賭ける枚数
	public GoeNumberAnimationGUI				labelBetCoin;				// 賭けた枚数
	public GameObject							objMainButton;				// メインボタンオブジェクト
	public UILabel								labelMainButton;			// メインボタンラベル
	public UILabel								labelResult;				// 結果
	public UILabel								labelBonusGame;				// ボーナスゲーム中サイン

	#region メインボタン
	/// <summary>
	/// メインボタン有効無効
	/// </summary>
	public	void	EnableMainButton(bool _flag)
	{
		this.objMainButton.SetActive(_flag);
	}

	/// <summary>
	/// メインボタンラベルセット
	/// </summary>
	public	void	SetMainButtonLabel(string _text)
	{
		this.labelMainButton.text = _text;
	}
	#endregion

	#region 総枚数
	/// <summary>
	/// 総枚数ラベルセット
	/// </summary>
	public	void	SetCoinLabel(int _num,bool _isAnim)
	{
		// Counts up to _num when _isAnim is true; otherwise the label jumps straight to _num.
		if(_isAnim)
		{
			this.labelCoin.SetNumberAnime1(_num,true);
		}
		else
		{
			this.labelCoin.SetNumber(_num,true);
		}
	}
	#endregion

	#region 賭けた枚数
	/// <summary>
	/// 賭けた枚数ラベルセット
	/// </summary>
	public	void	SetBetCoinLabel(int _num,bool _isAnim)
	{
		if(_isAnim)
		{
			this.labelBetCoin.SetNumberAnime1(_num,true);
		}
		else
		{
			this.labelBetCoin.SetNumber(_num,true);
		}
	}

	/// <summary>
	/// 賭ける枚数矢印の有効無効
	/// </summary>
	public	void	EnableBetArrowButton(bool _flag)
	{
		for (int i = 0; i < this.betArrowButtons.Length; ++i)
		{
			this.betArrowButtons[i].SetActive(_flag);
		}
	}
	#endregion

	#region 増減枚数
	/// <summary>
	///  増減枚数の有効無効
	/// </summary>
	public	void	EnableCoinAddLabel(bool _flag)
	{
		// The sign and the amount are shown and hidden together, since the amount label carries no
		// sign of its own.
		this.labelPlusCoin.gameObject.SetActive(_flag);
		this.labelSign.gameObject.SetActive(_flag);
	}

	/// <summary>
	/// 増減枚数ラベルセット
	/// </summary>
	public	void	SetAddCoinLabel(int _num,bool _isAdd,bool _isAnim)
	{
		// _num is the size of the change and _isAdd picks its sign: a loss of 50 is passed as 50
		// with _isAdd false and shows "-" beside 50.
		if(_isAnim)
		{
			this.labelPlusCoin.SetNumberAnime1(_num,true);
		}
		else
		{
			this.labelPlusCoin.SetNumber(_num,true);
		}
		//	SetLabel
		if ( _isAdd == true ) {
			this.labelSign.text = "+";
		}
		else{
			this.labelSign.text = "-";
		}
	}
	#endregion

	#region 交換カード
	/// <summary>
	/// 交換カードボタンの有効無効
	/// </summary>
	public	void	EnableChangeButton(bool _flag)
	{
		for (int i = 0; i < this.boxChangeButtons.Length; ++i) 
		{
			this.boxChangeButtons[i].enabled = _flag;
		}
	}

	/// <summary>
	/// 交換カードラベルセット(全部)
	/// </summary>
	public	void	SetChangeLabel(string _text)
	{
		for (int i = 0; i < this.labelChanges.Length; ++i) 
		{
			this.labelChanges[i].text = _text;
		}
	}

	/// <summary>
	/// 交換カードラベルセット(インデックス指定)
	/// </summary>
	public	void	SetChangeLabel(int _index, string _text)
	{
		// _index must be a valid index into labelChanges; an out-of-range value throws
		// IndexOutOfRangeException. The indexed SetChangeLabelColor overload has the same
		// precondition.
		this.labelChanges[_index].text = _text;
	}

	/// <summary>
	/// 交換カードラベルの色を指定(テキスト)
	/// </summary>
	public	void	SetChangeLabelColor(Color _color)
	{
		for (int i = 0; i < this.labelChanges.Length; ++i) 
		{
			this.labelChanges[i].color = _color;
		}
	}

	/// <summary>
	/// 交換カードラベルの色を指定(テキスト)
	/// </summary>
	public	void	SetChangeLabelColor(int _index, Color _color)
	{
		this.labelChanges[_index].color = _color;
	}

	/// <summary>
	/// 交換カードラベルの有効無効(全部)
	/// </summary>
	public	void	EnableChangeLabel(bool _flag)
	{
		for (int i = 0; i < this.labelChanges.Length; ++i) 
		{
			// Hides the label objects themselves, unlike EnableChangeButton, which only turns
			// colliders off.
			this.labelChanges[i].gameObject.SetActive(_flag);
		}
	}
	#endregion

	#region 結果ラベル
	/// <summary>
	/// 結果ラベルセット
	/// </summary>
	public	void	SetResultLabel(string _str)
	{
		this.labelResult.text = _str;
	}

	/// <summary>
	/// 結果ラベルの有効無効
	/// </summary>
	public	void	EnableResultLabel(bool _flag)
	{
		// Toggles the whole label object; text set by SetResultLabel is kept while the label is
		// hidden.
		this.labelResult.gameObject.SetActive(_flag);
	}
	#endregion

	#region ボーナスゲーム中サイン
	/// <summary>
	/// ボーナスゲーム中サインの有効無効
	/// </summary>
	public	void	EnableBonusGameLabel(bool _flag)
	{
		this.labelBonusGame.gameObject.SetActive(_flag);
	}
	#endregion
}
