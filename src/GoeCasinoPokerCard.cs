/*
 * Drives one playing card's animations. Init points both sprites at an atlas, sets the back face
 * and hides the card. The coroutines StartCard, ChangeCardTarget, ChangeCard, ChangeCardOpen and
 * EndCard then deal, raise or lower, replace, flip and remove the card. Each coroutine
 * reconfigures the shared tweenPos or tweenRot component, plays it and waits for it to finish, so
 * a caller should not start a second coroutine on the same card while IsAnimation is true.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// カード
/// </summary>
public class GoeCasinoPokerCard : MonoBehaviour
{
	/// <summary>
	/// カード絵柄のスプライト名プレフィックス(POKER_CARD_MARKと同じ順にする)
	/// </summary>
	public readonly string[]	POKER_CARD_SPRITE_NAME_PREFIX =
	{
		"-",
		"c",
		"d",
		"h",
		"s",
		"j",
		"b",
	};

	public UISprite spriteFront;
	public UISprite spriteBack;

	public TweenPosition tweenPos;
	public TweenRotation tweenRot;

	/// <summary>
	/// アニメーション中である
	/// </summary>
	public	bool	IsAnimation{get;set;}

	/// <summary>
	/// 初期化
	/// </summary>
	public	void	Init(UIAtlas _atlas)
	{
		this.spriteFront.atlas		= _atlas;
		this.spriteBack.atlas		= _atlas;

		this.IsAnimation			= false;
		this.spriteBack.spriteName	= GetCardSpriteName(POKER_CARD_MARK.PCM_BACK, 1);

		this.ResetCard();
	}

	/// <summary>
	/// Hides the card; StartCard activates it again once its slide tween is set up.
	/// </summary>
	public	void	ResetCard()
	{
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// カード開始
	/// </summary>
	public IEnumerator	StartCard(GoeCasinoPokerCardData _data, int _count)
	{
		this.IsAnimation				= true;
		// Staggers cards by deal order: with _count 2 the slide starts after 0.6 s, and the
		// coroutine waits 0.6 + 0.3 = 0.9 s before flipping.
		float dealDelay					= 0.3f * _count;
		float dealDuration				= 0.3f;

		this.spriteFront.spriteName		= GetCardSpriteName(_data.CardMark, _data.Number);

		Vector3 pos						= this.transform.localPosition;
		pos.x							= 1100;	// MEMO GUIカメラを中心に右端からカードが開始するように(X座標1100 = 1280 - 180)
		this.transform.localPosition	= pos;

		Quaternion rot					= this.transform.localRotation;
		rot.y							= 180.0f;
		this.transform.localRotation	= rot;

		this.tweenPos.method			= UITweener.Method.EaseIn;
		this.tweenPos.delay				= dealDelay;
		this.tweenPos.duration			= dealDuration;
		this.tweenPos.ignoreTimeScale	= false;
		this.tweenPos.from				= new Vector3(0, 500, 0);
		this.tweenPos.to				= new Vector3(0, 0, 0);
		this.tweenPos.Play(true);
		// Reset follows Play so the tween runs again from its from value even if it has already
		// played.
		this.tweenPos.Reset();
		this.gameObject.SetActive(true);
		yield return new WaitForSeconds(dealDelay + dealDuration);

		// The flip starts only after the slide has ended, because the wait above covers both its
		// delay and its duration.
		this.tweenRot.method			= UITweener.Method.EaseIn;
		this.tweenRot.duration			= 0.4f;
		this.tweenRot.ignoreTimeScale	= false;
		this.tweenRot.from				= new Vector3(0, 180, 0);
		this.tweenRot.to				= new Vector3(0, 0, 0);
		this.tweenRot.Play(true);
		this.tweenRot.Reset();
		yield return new WaitForSeconds(this.tweenRot.duration + this.tweenRot.delay);

		this.IsAnimation				= false;
	}

	/// <summary>
	/// Raises a selected card to y 30 or lowers it to 0 over 0.06 s, starting from the card's
	/// current y, so a toggle during a move continues from where the card is.
	/// </summary>
	public IEnumerator	ChangeCardTarget(bool _target)
	{
		this.IsAnimation				= true;
		this.tweenPos.method			= UITweener.Method.Linear;
		this.tweenPos.delay				= 0.0f;
		this.tweenPos.duration			= 0.06f;
		this.tweenPos.ignoreTimeScale	= false;
		if (_target)
		{
			this.tweenPos.from			= new Vector3(0, this.transform.localPosition.y, 0);
			this.tweenPos.to			= new Vector3(0, 30, 0);	// MEMO カードを少し上に移動させて選択されたことを表現
		}
		else
		{
			this.tweenPos.from			= new Vector3(0, this.transform.localPosition.y, 0);
			this.tweenPos.to			= new Vector3(0, 0, 0);
		}
		this.tweenPos.Play(true);
		this.tweenPos.Reset();
		yield return new WaitForSeconds(this.tweenPos.duration);

		this.IsAnimation				= false;
	}

	public IEnumerator	ChangeCard(GoeCasinoPokerCardData _data, int _count)
	{
		this.IsAnimation				= true;
		float moveDuration				= 0.3f;

		// カードを右に移動する
		this.tweenPos.method			= UITweener.Method.EaseIn;
		// Cards leave one after another. With _count 3 the exit starts after 0.6 s, and the whole
		// replacement takes that delay plus 0.3 + 0.5 + 0.3 + 1.0 + 0.4 = 2.5 s more.
		this.tweenPos.delay				= 0.2f * _count;
		this.tweenPos.duration			= moveDuration;
		this.tweenPos.ignoreTimeScale	= false;
		this.tweenPos.from				= new Vector3(0, this.transform.localPosition.y, 0);
		this.tweenPos.to				= new Vector3(0, 500, 0);
		this.tweenPos.Play(true);
		this.tweenPos.Reset();
		yield return new WaitForSeconds(this.tweenPos.delay + this.tweenPos.duration);

		// スプライトを新しいカードに切り替えて
		this.spriteFront.spriteName		= GetCardSpriteName(_data.CardMark, _data.Number);
		Quaternion rot					= this.transform.localRotation;
		rot.y							= 180.0f;
		this.transform.localRotation	= rot;
		yield return new WaitForSeconds(0.5f);

		// 右から左にカードを移動する
		this.tweenPos.method			= UITweener.Method.EaseIn;
		this.tweenPos.delay				= 0.0f;
		this.tweenPos.duration			= moveDuration;
		this.tweenPos.ignoreTimeScale	= false;
		this.tweenPos.from				= new Vector3(0, 500, 0);
		this.tweenPos.to				= new Vector3(0, 0, 0);
		this.tweenPos.Play(true);
		this.tweenPos.Reset();
		yield return new WaitForSeconds(moveDuration);
		yield return new WaitForSeconds(1.0f);

		// 裏を表にする
		float rotDuration				= 0.4f;
		this.tweenRot.method			= UITweener.Method.EaseOut;
		this.tweenRot.duration			= rotDuration;
		this.tweenRot.ignoreTimeScale	= false;
		this.tweenRot.from				= new Vector3(0, 180, 0);
		this.tweenRot.to				= new Vector3(0, 0, 0);
		this.tweenRot.Play(true);
		this.tweenRot.Reset();
		yield return new WaitForSeconds(rotDuration);

		this.IsAnimation				= false;
	}

	/// <summary>
	/// カード -> 結果判定の時
	/// </summary>
	public IEnumerator	ChangeCardOpen()
	{
		this.IsAnimation				= true;
		float rotDuration				= 0.7f;
		
		// 裏を表にする
		this.tweenRot.method			= UITweener.Method.EaseOut;
		this.tweenRot.duration			= rotDuration;
		this.tweenRot.ignoreTimeScale	= false;
		this.tweenRot.from				= new Vector3(0, 180, 0);
		this.tweenRot.to				= new Vector3(0, 0, 0);
		this.tweenRot.Play(true);
		this.tweenRot.Reset();
		yield return new WaitForSeconds(rotDuration);

		this.IsAnimation				= false;
	}

	/// <summary>
	/// カード終了
	/// </summary>
	public IEnumerator EndCard(int _count)
	{
		this.IsAnimation				= true;
		float moveDuration				= 0.2f;

		// カードを右に移動する
		this.tweenPos.method			= UITweener.Method.EaseIn;
		this.tweenPos.delay				= 0.2f * _count;
		this.tweenPos.duration			= moveDuration;
		this.tweenPos.ignoreTimeScale	= false;
		this.tweenPos.from				= new Vector3(0, this.transform.localPosition.y, 0);
		this.tweenPos.to				= new Vector3(0, 500, 0);
		this.tweenPos.Play(true);
		this.tweenPos.Reset();
		yield return new WaitForSeconds(this.tweenPos.delay + this.tweenPos.duration);

		this.IsAnimation				= false;
	}
	#region 個別処理
	/// <summary>
	/// カードテクスチャ名を取得
	/// </summary>
	private string GetCardSpriteName(POKER_CARD_MARK _mark, int _number)
	{
		// The name is the prefix plus the number padded to two digits. A mark value of 3 with
		// number 7 gives "h07", while a number of 100 or more keeps all its digits.
		string prefix	= this.POKER_CARD_SPRITE_NAME_PREFIX[(int)_mark];
		string num		= string.Format("{0:D2}", _number);
		return (prefix + num);
	}
	#endregion
}

/// <summary>
/// カードデータ
/// </summary>
public class GoeCasinoPokerCardData
{
	/// <summary>
	/// Its integer value selects the sprite prefix.
	/// </summary>
	public POKER_CARD_MARK	CardMark{get;set;}
	public int				Number{get;set;}
}
