/*
 * Shows a two-digit number picker made of reels and reports the chosen value back to a caller.
 * SetDramReel stores the limit, the starting value, the target object and the message name, splits
 * the starting value into one digit per reel, and plays the tween forward. TapOKButton reads the
 * reel indices into a number, clamps it to the limit and messages the target. TapCancelButton
 * restores the starting value and messages the target the same way. Both then clear the digit
 * list, close the material dialog and play the tween backward, and the receiver reads the result
 * through GetVal.
 */
using System;
using System.Collections;
using UnityEngine;

public class GoeDramReel : MonoBehaviour
{
    /// ドラムTween
    public TweenPosition DramReelTweeen               = null;





    /// ドラムプレハブ
    public GameObject ReelObjectPrefab                = null;

    /// ドラム格納オブジェクト
    public GameObject ReelObjectBase                  = null;

    /// Drum C#
    public GoeReelObject[] ReelScr                    = null;




    /// 親
    private GameObject Parent                         = null;

    /// 素材セットスクリプト
    public GoeMaterialSetDialog MaterialSet           = null;




    /// 最大値
    private int MaxNum                                = 0;

    /// 桁数
    private int digits                                = 0;

    /// OK時に返す値
    private int val                                   = 0;

    /// 開始時の値
    private int startval                              = 0;

    




    /// Widthは60
    public int ReelWidth                              = 60;

    /// ドラム表示
    public bool DrawDramReel                          = false;

    /// ファンクションネーム
    private string functionName                       = string.Empty;

    

    
    /// ドラム格納リスト
    private ArrayList ReelObjectList                  = new ArrayList();

    /// ドラムスクリプト格納リスト
    private ArrayList ReelObjectScrList               = new ArrayList();

    /// 数値が格納されたリスト
    private ArrayList NumberList                      = new ArrayList();













    /// <summary>
    /// ドラムを表示させる
    /// </summary>
    public void SetDramReel(int num, int drawnum, bool _iszero, GameObject _target, string _function)
    {
        // The limit is capped at 99 because only two reels are shown.
        MaxNum = num;
        if (MaxNum >= 100) {
	        MaxNum = 99;
        }


        // 最大値から桁数を求める
        digits = 2;

        // 親
        Parent = _target;

        // FunctionName
        functionName = _function;

        // 開始時の値セット
        startval = drawnum;


        // ドラム基準pos
        int _x = (digits - 1) * (ReelWidth / 2) * -1;
        

        // 数列作る
        string str = "1";
        for (int i = 0; i < digits - 1; i++) {
            str += "0";
        }
        // rnum is 10 here because digits is 2, so num / rnum is the tens digit of the requested
        // maximum. With num 45 it becomes 4 and goes to the first reel, while the second reel gets
        // 9.
        int rnum = int.Parse(str);
        rnum = num / rnum;

        
        if (!_iszero) {
            // The format becomes "{0:D2}", which pads the start value with a leading zero so each
            // reel gets a digit: 7 gives "07", so NumberList is filled with 0 and 7.
            string for_str = "{0:D%d}";
            for_str = for_str.Replace("%d", digits.ToString());
            string cnv_str = string.Format(for_str, drawnum);
            
            for(int i = 0; i < digits; i++) {
                char c = cnv_str[i];
                NumberList.Add(int.Parse(c.ToString()));
            }
        }


        // Drum Create
        for (int i = 0; i < digits; i++) {
            // When _iszero is set every reel starts at 0 and NumberList is not read.
            ReelScr[i].SetReel(_iszero ? 0 : (int)NumberList[i], i == 0 ? rnum : 9);
        }

        // Drum表示
        DrawDramReel = true;
        DramReelTweeen.Play (true);
    }



    public int GetVal()
    {
        // Holds the clamped OK result or, after cancel, the starting value, so a receiver can call
        // this when the message arrives.
        return val;
    }



    void Send(GameObject _target, string _function)
    {
        if (string.IsNullOrEmpty (_function)) {
            return;
        }
        if (_target == null) {
            return;
        }
        // The sender's own gameObject is passed as the message argument, and DontRequireReceiver
        // means a target without that method raises no error.
        _target.SendMessage(_function, gameObject, SendMessageOptions.DontRequireReceiver);
    }
    

    void ReleaseReel()
    {
        // SetDramReel appends digits and then reads indices 0 and 1, so leftover entries here
        // would be read again on the next open.
        NumberList.Clear ();
        DrawDramReel = false;
        if (MaterialSet != null) {
	        MaterialSet.CloseDramReelDialog();
        }
    }


    public void TapOKButton()
    {
        string str = string.Empty;

        for (int i = 0; i < digits; i++) {
            // Each reel's index is taken as one digit, tens first: indices 4 and 7 give "47",
            // which parses to 47 and is then clamped to MaxNum.
            str += ReelScr [i].GetNowIndex ().ToString ();
        }

        val = int.Parse(str);
        if (val > MaxNum) {
	        val = MaxNum;
        }

        // Send
        if (Parent != null) {
            Send(Parent, functionName);
        }

        // draw off
        ReleaseReel ();
        DramReelTweeen.Play (false);
    }



    public void TapCancelButton()
    {
        ReleaseReel();
        // val is reset before Send, so the receiver's GetVal returns the starting value.
        val = startval;
        if (Parent != null) {
	        Send(Parent, functionName);
        }
        DramReelTweeen.Play(false);
    }
}
