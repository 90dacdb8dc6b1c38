using UnityEngine;
using System.Collections;
using GalreBex;
using NorvaLix;
using CallBack;

/// <summary>
/// 汎用館システム
/// </summary>
public sealed class GoeMagicpotSystem
{
	/// <summary>
	/// Only ItemToPoint is passed by the public overload; ItemToCoin is never selected here.
	/// </summary>
	private enum ConvertTypes
	{
		ItemToCoin, // アイテムから G
		ItemToPoint, // アイテムから ポイント
	}
	
    /// <summary>
    /// Text resource IDs for the conversion screens' labels and prompts.
    /// </summary>
    public enum TextIds
    {
        ConvertToPoint = 2002193,
        Convert = 2002194,
        PointTitle = 2002195,
        UnitPrice = 2002196,
        ManyDoYouConvert = 2002197,
        PointSum = 2002198,
        PointSumIs = 2002199,
        DoYouWantToConvertReally = 2002200,
    }

	/// <summary>
	/// ポイントを取得する。
	/// </summary>
	public long GetPoint()
	{
		return GoeUserStatusManager.Instance.GetMaterialPoint();
	}

	/// <summary>
	/// アイテムからポイントに変換する
	/// </summary>
	/// <param name='convertPoint'>
	/// 変換ポイント.
	/// </param>
	/// <param name='afterPoint'>
	/// 変換後のポイント
	/// </param>
	/// <param name='convertItems'>
	/// 変換アイテム.
	/// </param>
	/// <param name='method'>
	/// 変換結果を受け取るコールバック 
	/// </param>
	public void ConvertItemToPoint(long convertPoint, long afterPoint, Hashtable convertItems, NetWorkCallBack method)
	{
		ConvertItemToPoint(convertPoint, afterPoint, convertItems, ConvertTypes.ItemToPoint, method);
	}

	/// <summary>
	/// アイテムからコインか素材ポイントに変換する
	/// </summary>
	/// <param name='convertPoint'>
	/// 変換ポイント.
	/// </param>
	/// <param name='afterPoint'>
	/// 変換後のポイント
	/// </param>
	/// <param name='convertItems'>
	/// 変換アイテム情報
	/// </param>
	/// <param name='convertType'>
	/// 変換フラグ
	/// </param>
	/// <param name='method'>
	/// メソッド
	/// </param>
	private void ConvertItemToPoint(long convertPoint, long afterPoint, Hashtable convertItems, ConvertTypes convertType, NetWorkCallBack method)
	{
		// do nothing.
	}
}
