/*
 * Plays a list of face changes on the parent's avatar. SetupElement finds the avatar, the first
 * RunElement starts a coroutine, and each list entry changes the face and waits its duration
 * before the next one. In Default mode the list plays once. In Loop mode it replays until keepTime
 * seconds have passed, or without end when keepTime is 0 or less. StopElement stops both
 * coroutines by name.
 */
using NorvaLix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region BriterenSkillExFaceElement2

/// <summary>
/// BriterenSkillExFaceElement2
/// </summary>
[AddComponentMenu("ZenviTia/Kerihime2/Skill/BriterenSkillExFaceElement2")]
public class BriterenSkillExFaceElement2 : BriterenSkillBaseElement2
{
    #region public 

    /// <summary>
    /// 表情変更の再生リストの要素
    /// </summary>
    [System.Serializable]
    public class FacePlaySet
    {
        public BriterenAvatar.LooksType toFace;
        /// <summary>
        /// Seconds passed to ChangeFace and also waited before the next entry.
        /// </summary>
        public float duration = 0f;
    }

    /// <summary>
    /// 変更したデータを元に戻すかどうかを設定する列挙型
    /// </summary>
    public enum ChangeMode
    {
        /// <summary>
        /// 持続時間が終わった場合に元に戻す
        /// </summary>
        Default = 0,

        /// <summary>
        /// keepTime中 持続的に戻すのを防ぐ
        /// </summary>
        Loop,
    }
    #endregion

    #region serializable fields

    public List<FacePlaySet> facePlayList = new List<FacePlaySet>();
    /// <summary>
    /// 変更した後のデータを継続するかどうか
    /// </summary>
    public ChangeMode changeMode;

    #endregion
    #region private fields

    private BriterenAvatar parentAvatar;
    #endregion
    #region public

    [System.NonSerialized] // clone 対象にしない
    private bool started = false;    // １度だけ実行用フラグ

    /// <summary>
    /// 使用する patch data の取得
    /// </summary>
    /// <param name="abnames"></param>
    public override void GetAssetBundles(ArrayList abnames)
    {
        base.GetAssetBundles(abnames);
    }

    /// <summary>
    /// Setupの状態
    /// </summary>
    public override void SetupElement()
    {
        base.SetupElement();
        if (parentBattleController != null)
        {
            parentAvatar = parentBattleController.gameObject.GetComponent<BriterenAvatar>();
        }
    }

    /// <summary>
    /// ElementでRunを行う
    /// </summary>
    public override void RunElement()
    {
        ChangeFace();
    }

    /// <summary>
    /// 表情の変更を行う
    /// </summary>
    private void ChangeFace()
    {
        // Without an avatar, started stays false, so a later run can still begin playback.
        if (parentAvatar == null)
        {
            return;
        }

        // Set on the first run that finds an avatar, so later runs do nothing.
        if (started)
        {
            return;
        }

        started = true;
        // Started by name so that StopElement can stop it by the same name.
        StartCoroutine("ExecChangeFace");
    }

    private IEnumerator ExecChangeFace()
    {
        switch (changeMode)
        {
            case ChangeMode.Default:
                StartCoroutine("PlayChangeFaceList");
                break;

            case ChangeMode.Loop:
                // endTime is fixed, but keepTime is read again at each check. With keepTime 3 at
                // Time.time 10, endTime is 13, and a pass that ends at 13 or later stops the loop.
                float endTime = keepTime + Time.time;
                while (Time.time < endTime || keepTime <= 0)
                {
                    yield return StartCoroutine("PlayChangeFaceList");
                    // Each pass is followed by a wait for the end of the frame, so even an empty
                    // list yields once per pass.
                    yield return new WaitForEndOfFrame();
                }
                break;
        }
    }

    private IEnumerator PlayChangeFaceList()
    {
        for (int i = 0; i < facePlayList.Count; i++)
        {
            FacePlaySet st = facePlayList[i];
            // Null entries are skipped without waiting.
            if (st == null)
            {
                continue;
            }

            parentAvatar.ChangeFace(st.toFace, st.duration);
            yield return new WaitForSeconds(st.duration);
        }
    }

    /// <summary>
    /// 停止
    /// </summary>
    public override void StopElement()
    {
        base.StopElement();
        // The names match those given to StartCoroutine. started stays true, so a later run does
        // not restart playback.
        StopCoroutine("ExecChangeFace");
        StopCoroutine("PlayChangeFaceList");
    }

    /// <summary>
    /// 終了
    /// </summary>
    public override void EndElement()
    {
        base.EndElement();
    }

    #endregion
}
#endregion
