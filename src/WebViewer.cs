using UnityEngine;

/// <summary>
/// The game's web view (news, lineups, help pages): StartWebView shows Url on the device and Close
/// ends it, calling back the screen that opened it. The page opens in the device's browser
/// (Application.OpenURL); UpdateinlineWebView keeps the view's frame at the screen's size.
/// </summary>
public class WebViewer : MonoBehaviour
{
	public string Url;

	/// <summary>
	/// Margins of the view on the screen, in pixels.
	/// </summary>
	public int marginTop = 80;
	public int marginBottom = 0;

	[HideInInspector]
	public Rect viewRect;

	private CallBack.WebViewCallBack closeCallBack = null;
	private bool isOpen = false;

	public void StartWebView(CallBack.WebViewCallBack cb)
	{
		closeCallBack = cb;
		isOpen = true;

		UpdateinlineWebView();
		Application.OpenURL(Url);
	}

	/// <summary>
	/// 画面回転時に表示領域を合わせる
	/// </summary>
	public void UpdateinlineWebView()
	{
		viewRect = new Rect(0, marginTop, Screen.width, Mathf.Max(0, Screen.height - marginTop - marginBottom));
	}

	/// <summary>
	/// Ends the view and tells the screen (once).
	/// </summary>
	public void Close()
	{
		if (!isOpen) return;
		isOpen = false;

		CallBack.WebViewCallBack cb = closeCallBack;
		closeCallBack = null;
		if (cb != null) cb();
	}

	/// <summary>
	/// Ends the view and removes it.
	/// </summary>
	public void CloseDestroy()
	{
		Close();
		Destroy(gameObject);
	}
}
