/*
 * Opens and closes the rate selection window as timed coroutines. Open slides the window in, opens
 * the mask and enables the medal colliders. Close disables the colliders first, then reverses the
 * icon and window motion. IsOpen turns true at the start of Open and false only at the end of
 * Close, and IsOpenClose reports whether either sequence is still running.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// レートウィンドウ
/// </summary>
public class GoeCasinoWindowRate : MonoBehaviour {

	#region Public部

	public TweenPosition mainTween;
	public GoeMaskAnimation maskObject;
	public BoxCollider[]  boxRateMedals;
	public GoeCasinoFrameAnimation[]
						  animIconRateMedals;
	public UILabel[]	  labelRateNums;


	#endregion

	#region Private部
	private bool			isOpenPerform	= false;
	private bool			isClosePerform	= false;
	#endregion

	#region プロパティ
	/// <summary>
	/// ウィンドウ開閉
	/// </summary>
	public	bool IsOpen{ get; set;}
	#endregion

	/// <summary>
	/// ウィンドウを開く
	/// </summary>
	public	IEnumerator Open()
	{
		IsOpen 			= true;
		isOpenPerform	= true;

		// ウィンドウ移動
		this.mainTween.Play(true);
		this.mainTween.Reset();
		// マスクアニメ
		GoeMaskManager.Instance.OpenMask(this.maskObject, 0.2f, 0.75f);
		// アイコン移動
		this.StartIconMoveAnimation(1);
		// ボタン有効化
		this.EnableIconMedalButton(true);
		// Open counts as finished after 0.4 s, whatever the tween's own duration is.
		yield return new WaitForSeconds(0.4f);

		isOpenPerform	= false;
	}

	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	public	IEnumerator Close()
	{
		isClosePerform	= true;
		// ボタン無効化
		this.EnableIconMedalButton(false);
		// Taps are blocked before anything moves; the three waits make Close last 0.4 s in all.
		yield return new WaitForSeconds(0.1f);
		// アイコン移動
		this.StartIconMoveAnimation(2);
		yield return new WaitForSeconds(0.1f);
		// ウィンドウ移動
		this.mainTween.Play(false);
		// マスクアニメ
		GoeMaskManager.Instance.CloseMask(this.maskObject, 0.2f);
		yield return new WaitForSeconds(0.2f);

		isClosePerform	= false;
		IsOpen			= false;
	}

	/// <summary>
	/// ウィンドウの開閉演出中かどうか
	/// </summary>
	public bool	IsOpenClose()
	{
		return (isOpenPerform || isClosePerform == true);
	}

	#region 個別処理

	/// <summary>
	/// アイコン移動アニメーション
	/// </summary>
	/// <param name="_animId">アニメID</param>
	public void	StartIconMoveAnimation(int _animId)
	{
		for (int i = 0; i < this.animIconRateMedals.Length; ++i)
		{
			// Animation ID 1 is played on opening and 2 on closing.
			this.animIconRateMedals[i].Play(_animId);
			}
	}

	/// <summary>
	/// アイコンボタン有効無効
	/// </summary>
	/// <param name="_flag">有効フラグ</param>
	public void EnableIconMedalButton(bool _flag)
	{
		for (int i = 0; i < this.boxRateMedals.Length; ++i)
		{
			this.boxRateMedals[i].enabled = _flag;
		}
	}

	/// <summary>
	/// レートラベルセット
	/// </summary>
	/// <param name="_index">表示IDX</param>
	/// <param name="_num">設定枚数</param>
	public void	SetLabelRateNum(int _index, int _num)
	{
		// _index must be a valid index into labelRateNums.
		this.labelRateNums[_index].text = _num.ToString();
	}

	#endregion
}
