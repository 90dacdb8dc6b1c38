using UnityEngine;

/// <summary>
/// チケット未入手だった時のポップアップ.
/// </summary>
public class GoeOtherHowToPlayPopUp : MonoBehaviour
{
	public enum INFO_TYPE
	{
		NONE,       // 何も出さない.
		TICKET,     // チケットポップアップ出す.
	}

	/// <summary>
	/// タイトルラベル.
	/// </summary>
	public UILabel TitleLabel;

	/// <summary>
	/// メインラベル.
	/// </summary>
	public UILabel MainLabel;

	public Renderer Image;

	//マスク登場オブジェクト
	public UISprite Mask;

	//クリック範囲制御
	public BoxCollider MaskCollider;

	//TweenPosition
	public TweenPosition PopUpTween;

	//おためにに対する
	public GoeOtherHowToPlay OtherHowToPlay;

	//ポップアップのアニメーション
	public GoeMaskAnimation ma;

	/// <summary>
	/// The image textuer.
	/// </summary>
	public Texture2D[] ImageTexture;

	// 現在ポップアップを表示しているか.
	private bool DrawMask = false;

	// バトル画像のz座標
	public float BattleZpos = 0;

	/// <summary>
	/// Starts as TICKET, so the first OK or back press closes even if SetUp was never called.
	/// </summary>
	private INFO_TYPE infoType = INFO_TYPE.TICKET;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		//ポップアップ終了
		UpdateMask(false);
		// DrawMask is set after UpdateMask so OnEnable re-applies the closed state.
		DrawMask = false;
	}

	/// <summary>
	/// OnEnable this instance.
	/// </summary>
	private void OnEnable()
	{
		//mask開閉
		UpdateMask(DrawMask);

		//ESC判定イベント
		BriterenInputManager.inputBackButtonEvent += TapBackButton;
	}

	/// <summary>
	/// OnDisable this instance.
	/// </summary>
	private void OnDisable()
	{
		//ESC判定イベント
		BriterenInputManager.inputBackButtonEvent -= TapBackButton;
	}
	/// <summary>
	/// ポップアップの表示.
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetUp(INFO_TYPE type)
	{
		infoType = type;
		if (type == INFO_TYPE.TICKET)
		{
			//TITLEテキスト
			TitleLabel.text = GoeDataTableManager.Instance.GetText(750000002); // お得な裏技
			//メインテキスト
			MainLabel.text = GoeDataTableManager.Instance.GetText(750000003);  // 実は、
			MainLabel.transform.localScale = new Vector3(28f, 28f, 1f);
			// Requires at least one element in ImageTexture.
			Image.material.mainTexture = ImageTexture[0];
		}

		//ポップ開く
		OpenClosePopUp(true);

	}

	//pvBattle
	public void QuickSetUp(INFO_TYPE type)
	{
		infoType = type;
		if (type == INFO_TYPE.TICKET)
		{
			//TITLEテキスト
			TitleLabel.text = GoeDataTableManager.Instance.GetText(750000002); // お得な裏技
			//メインテキスト
			MainLabel.text = GoeDataTableManager.Instance.GetText(750000003);  // 実は、
			MainLabel.transform.localScale = new Vector3(28f, 28f, 1f);
			Image.material.mainTexture = ImageTexture[0];
		}
		QuickOpenClosePopUp(true);
	}

	/// <summary>
	/// ポップアップの開閉.
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	private void OpenClosePopUp(bool _state)
	{
		//TWEENを再生・逆再生（開閉してくれる）
		PopUpTween.Play(_state);

		DrawMask = _state;
		//ポップアップマスク
		UpdateMask(DrawMask);
	}

	/// <summary>
	/// ポップアップの開閉(クイック).
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	public void QuickOpenClosePopUp(bool _state)
	{
		// 画像の座標
		float zpos = -1800;

		if (OtherHowToPlay != null)
		{
			if (OtherHowToPlay.isBattle)
			{
				zpos = BattleZpos;
			}
		}

		if (_state)
		{
			// The quick variant moves the popup into place instead of tweening; battle uses
			// BattleZpos for depth, otherwise -1800.
			PopUpTween.gameObject.transform.localPosition = new Vector3(0, 0, zpos); // 表示
		}
		else
		{
			// Hidden by shifting 1000 units up rather than deactivating the object.
			PopUpTween.gameObject.transform.localPosition = new Vector3(0, 1000, zpos); // 非表示
		}

		DrawMask = _state;
		UpdateMask(DrawMask);
	}

	/// <summary>
	/// マスクの更新.
	/// </summary>
	/// <param name="_state">If set to <c>true</c> state.</param>
	private void UpdateMask(bool _state)
	{
		// Falls back to toggling the sprite and collider directly when no mask animation or
		// manager exists.
		if (ma != null && GoeMaskManager.Instance != null)
		{
			if (_state)
			{
				GoeMaskManager.Instance.OpenMask(ma, 0.2f, 0.75f);
			}
			else
			{
				GoeMaskManager.Instance.CloseMask(ma, 0.2f);
			}
		}
		else
		{
			Mask.enabled = _state;
			MaskCollider.enabled = _state;
		}
	}

	/// <summary>
	/// ポップアップの終了.
	/// </summary>
	public void TapOKButton()
	{
		// Guards repeated presses: after the first close infoType is NONE, so later taps do
		// nothing.
		if (infoType == INFO_TYPE.NONE)
		{
			return;
		}

		OpenClosePopUp(false);

		infoType = INFO_TYPE.NONE;

		// The 0.3 second delay lets the close tween and mask play before the owner is told the
		// popup is gone.
		Invoke("WaitClosePopUp", 0.3f);
	}

	/// <summary>
	/// 終了後処理.
	/// </summary>
	private void WaitClosePopUp()
	{
		if (OtherHowToPlay != null)
		{
			// Resetting to NONE re-enables the owner screen's back button.
			OtherHowToPlay.SetUp(INFO_TYPE.NONE);
		}
	}

	/// <summary>
	/// ESCボタン処理.
	/// </summary>
	public void TapBackButton()
	{
		TapOKButton();
	}
}
