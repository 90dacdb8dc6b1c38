/*
 * BuyRequest sets ResultCodeVal to a cancel unless SetPaidForTest queued that product id first. In
 * that case it builds a JSON receipt with a fresh GUID order id, sends it through
 * GalreBexVariable, and waits for FinBuyItem to set the result. Callers read ResultCodeVal after
 * the coroutine ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
* GoePurchaseManagerクラス
* 課金の窓口. ストア (Google Play / App Store) は使えないため、これは課金の代役 (stand-in) である:
* 購入は常に未払い (キャンセル) で返る. テスト自身が SetPaidForTest を呼んだ商品だけが支払い済みになり、
* そのレシートをサーバーへ送ってチケットを受け取る.
*/
public class GoePurchaseManager : MonoBehaviour
{
    public enum ResultCode
    {
        s_Ok,
        e_Cancel,
        e_Error,
    }

    private static GoePurchaseManager instance;

    /// ログイン済みで、購入の受け取りができる
    public bool EndLoginAccount = false;
    /// 通常チケットの購入 (パッケージでない)
    public bool BuyNormalTicket = false;
    /// 直前の購入結果
    public ResultCode ResultCodeVal = ResultCode.e_Cancel;

    private List<string> productIdList = new List<string>();
    private List<string> paidForTest = new List<string>();
    private bool isWaitServer = false;

    public static GoePurchaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GoePurchaseManager)) as GoePurchaseManager;
            }
            // When no object in the scene has this component, one is made on a new GameObject, so
            // Instance never returns null.
            if (instance == null)
            {
                instance = new GameObject("GoePurchaseManager").AddComponent<GoePurchaseManager>();
            }
            return instance;
        }
    }

    /// <summary>
    /// 販売中の商品IDを登録する.
    /// </summary>
    public void AddProductIdToList(string productId)
    {
        if (!productIdList.Contains(productId))
        {
            productIdList.Add(productId);
        }
    }

    /// <summary>
    /// テスト専用: 次のこの商品の購入を支払い済みにする.
    /// </summary>
    public void SetPaidForTest(string productId)
    {
        // Duplicates are kept: adding an id twice marks its next two purchases as paid, since
        // BuyRequest removes one entry per call.
        paidForTest.Add(productId);
    }

    /// <summary>
    /// 購入. 結果は ResultCodeVal に入る.
    /// </summary>
    public IEnumerator BuyRequest(string productId)
    {
        // Reset first, so an s_Ok left from an earlier purchase is not read when this one stops
        // early.
        ResultCodeVal = ResultCode.e_Cancel;
        if (!paidForTest.Remove(productId))
        {
            GoeLogManager.Instance.Log("purchase stand-in: " + productId + " unpaid");
            yield break;
        }
        string purchase = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + System.Guid.NewGuid().ToString() + "\"}";
        isWaitServer = true;
        CallBack.NetWorkCallBack callBack = new CallBack.NetWorkCallBack(FinBuyItem);
        GalreBexVariable.Instance.BuyItemForAndroid(purchase, string.Empty, purchase, GoeUserStatusManager.Instance.GetFriendCode(), callBack);
        // Only FinBuyItem clears isWaitServer, so the coroutine waits for the server callback.
        while (isWaitServer)
        {
            yield return null;
        }
        // Cleared only on the paid path. An unpaid request leaves BuyNormalTicket as the caller
        // set it.
        BuyNormalTicket = false;
    }

    private void FinBuyItem(GalreBex.ErrorCode eCode)
    {
        ResultCodeVal = (eCode == GalreBex.ErrorCode.s_OK) ? ResultCode.s_Ok : ResultCode.e_Error;
        isWaitServer = false;
    }

    /// <summary>
    /// 未処理のレシートを受け取る. 代役のストアには未処理のレシートはない.
    /// </summary>
    public void ReceiptRequest()
    {
        GoeLogManager.Instance.Log("purchase stand-in: no pending receipts");
    }
}
