/*
 * Shows a text on a label for a set time, playing optional fade-in and fade-out tweens around the
 * wait, then clears and hides the label. DispMessage sets the text, color and visibility and
 * starts the labelEvent coroutine, which ends in EndEvent, while Start hides the label first
 * through Init. An inspector flag lets the sequence be triggered by hand with testTime.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 勇者名表示
/// フェードイン→待機→フェードアウトして消滅。
/// </summary>
public class GoeFreeLabelGUI : MonoBehaviour {

    public UILabel textLabel;
    public UITweener labelInTween;
    public UITweener labelOutTween;
    public GameObject myGameObject;

    // 色指定 デフォルトはwhite
    public Color textColor = Color.white;

    // テスト
    [SerializeField]
    private bool testFlag = false;
    [SerializeField]
    private float testTime = 1f;

    void Update () {
	
        // ボタンデバッグ
        if (testFlag)
        {
            // The flag is cleared before running, so one tick of it starts exactly one sequence.
            testFlag = false;
            TestLabelEvent();
        }

    }



    /// <summary>
    /// テスト実行
    /// </summary>
    public void TestLabelEvent()
    {
        StartCoroutine(labelEvent(testTime));
    }



    void Start()
    {
        myGameObject = gameObject;
        Init();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        textLabel.text = string.Empty;
        textLabel.enabled = false;
    }

    public void DispMessage(string text, float time)
    {
        DispMessage(text, time, textColor);
    }

    /// <summary>
    /// メッセージを指定時間表示します
    /// </summary>
    /// <param name="text"> 表示名 </param>
    /// <param name="time"> 表示時間（秒）。0以下の場合は待機時間なしになります。 </param>
    public void DispMessage(string text, float time, Color color)
    {
        textLabel.text = text;
        textLabel.color = color;
        textLabel.enabled = true;
        StartCoroutine(labelEvent(time));
    }

    /// <summary>
    /// ラベルの流れの実行
    /// </summary>
    private IEnumerator labelEvent(float wtime)
    {
         // フェードイン
         if (labelInTween)
         {
             // Reset rewinds the tween so it replays from its start each time.
             labelInTween.Reset();
             labelInTween.Play(true);
         }

        // オート待機
        if(wtime < 0.01f)
        {
            // 待機時間なし
        }
        else
        {
             yield return new WaitForSeconds(wtime);
        }

        // フェードアウト
        if (labelOutTween)
        {
            labelOutTween.Reset();
            labelOutTween.Play(true);
        }


        // 待機時間がない場合は、フェードアウト終わり待ち
        if(wtime < 0.01f)
        {
            yield return new WaitForSeconds(0.3f);
        }
        else
        {

             yield return new WaitForSeconds(1);
        }

        // ラベルを空欄にしておいて非表示
        EndEvent();
    }

    private void EndEvent()
    {
        textLabel.text = string.Empty;
        textLabel.enabled = false;
    }

}
