using UnityEngine;

/// <summary>
/// お得情報　お得な裏技リストスクリプト
/// </summary>
public class GoeOtherHowToPlayListObject : MonoBehaviour
{
	// 押せるまでの時間を追加
	private static float nextPushTime = 0;
	/// <summary>
	/// Cooldown in seconds after a help page closes before another entry can open one.
	/// </summary>
	private float nextPushTimeInterval = 0.8f;

	/// <summary>
	/// ヘルプリストラベル.
	/// </summary>
	public UILabel textNameLabel;

	/// <summary>
	/// お得な裏技TOP.
	/// </summary>
	public GoeOtherHowToPlay OtherHowToPlay;

	/// <summary>
	/// ヘルプID.
	/// </summary>
	private int TutorialId { get; set; }

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="tutorialId">Tutorial identifier.</param>
	/// <param name="title">Title.</param>
	public void Init(int tutorialId, string title)
	{
		//IDと名称初期代入
		TutorialId = tutorialId;
		textNameLabel.text = title;
	}

	/// <summary>
	/// ヘルプ表示.
	/// </summary>
	private void TapHowToPlay()
	{
		// nextPushTime is static, so the cooldown is shared by every entry, not per entry.
		if (nextPushTime > Time.time)
		{
			return;
		}

		//ヘルプポップアップ
		CallBack.TutorialCallBack fc = new CallBack.TutorialCallBack(FinDrawTutorials);

		GoePopUpManager.Instance.DrawHelp(TutorialId, fc);

		//SE
		GoeSoundManager2.Instance.PlayAssetSe("P_SE01_003", 1f, 1f);
	}

	/// <summary>
	/// 終了後種スト.
	/// </summary>
	private void FinDrawTutorials()
	{
		// The cooldown starts when the help page finishes, not when it was tapped.
		nextPushTime = Time.time + nextPushTimeInterval;
	}

}
