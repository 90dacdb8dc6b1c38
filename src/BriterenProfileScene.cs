/*
 * Drives a profile screen: it activates the horizontal or vertical status object to match the
 * screen aspect, fills it with data and fades in after a short wait. Invite and SNS popups slide
 * in through tweens behind a mask, and oldType records which popup is open, so the next tap or the
 * back button knows what to close. After the SNS check popup closes, friend results are shown one
 * category at a time, from 1 up to 3, and empty categories are skipped.
 */
using UnityEngine;
using System.Collections;

public class BriterenProfileScene : BriterenSceneBase
{

    /// <summary>
    /// Values start at 1; the ints passed to TapPopUpButton and stored in oldType are compared
    /// against casts of these members.
    /// </summary>
    public enum POPUPTYPE
    {
        MY_STATUS = 1,
        INVITE,
        SNS_CONNECT,
        HORNOR,
        NAMECHANGE,
    };

    public TweenPosition SNSTween;
    public TweenPosition InviteTween;

    public GoeProfileMyStatus MyStatus_H;
    public GoeProfileMyStatus MyStatus_V;
    public GoeProfilePopUpSNS SNS;
    public GoeProfileInviteList Invite;

    public UIPanel SNSPanel;
    public UIPanel InvitePanel;

    public GameObject MyGameObject_H;
    public GameObject MyGameObject_V;

    public TweenPosition ResultFriendTween;
    public UILabel ResultFriendLabel;
    public UILabel ResultTitleLabel;
    public UILabel ResultLabel;

    public Transform ListTransform;
    public UIPanel ListPanel;

    /// <summary>
    /// Friend result category now shown, from 1 to 3; CloseSNSCheckPopUp sets it to 1, and
    /// TapOkButton or an empty category advances it.
    /// </summary>
    private int NextResultType = 0;

    public BoxCollider maskBoxCollider;
    public UISlicedSprite maskSlicedSprits;

    public bool isTwitter = false;    
    /// <summary>
    /// True while the friend result sequence runs; the back button then acts as the OK button
    /// instead of leaving the scene.
    /// </summary>
    private bool isResultPopUp = false;
    
    /// <summary>
    /// Last type passed to TapPopUpButton, or MY_STATUS after the SNS check closes; the back button
    /// only acts while it equals MY_STATUS.
    /// </summary>
    public int oldType;

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so the handler only receives the back key while
        // this object is enabled.
        BriterenInputManager.inputBackButtonEvent += TapBackButton;
    }

    void OnDisable()
    {
        BriterenInputManager.inputBackButtonEvent -= TapBackButton;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void SceneInit()
    {
        SetMyStatusEnable();
        SetMyData();

        // Both popup panels start hidden; TapPopUpButton enables at most one of them at a time.
        SNSPanel.enabled = false;
        InvitePanel.enabled = false;

        oldType = (int)POPUPTYPE.MY_STATUS;

        MaskEnabled(false);
        
        StartCoroutine(StartDrawScene());

        // Clearing SceneMove lets TapBackButton start a scene change.
        SceneMove = false;
    }

    /// <summary>
    /// シーンの破棄
    /// </summary>
    public override void SceneRelease()
    {
        GoeSceneManager.Instance.FinSceneRelease();
    }

    /// <summary>
    /// スクリーンの回転
    /// </summary>
    /// <param name="screenAspect"></param>
    public override void ChangeScreenRotation(GoeSceneManager.SCREEN_ACPECT screenAspect)
    {
        // On rotation the other layout becomes active and its data is reset with ResetData, not
        // loaded again with SetMyData.
        SetMyStatusEnable();

        SetMyResetData();
    }

    public IEnumerator StartDrawScene()
    {
        DrawAddScene();

        yield return new WaitForSeconds(0.01f);

        GoeFadeSingleton.Instance.FadeIn(GoeDynamicStatusManager.Instance.FadeTime);
    }

    public void EraseScene()
    {
        MyGameObject_H.SetActiveRecursively(false);
        MyGameObject_V.SetActiveRecursively(false);
        SNSPanel.enabled = false;
        InvitePanel.enabled = false;
    }

    /// <summary>
    /// ボタンタップ
    /// </summary>
    /// <param name="_type">POPUPTYPE型</param>
    public void TapPopUpButton(int _type)
    {
        // The first switch swaps panels and refreshes the chosen popup's content before it is
        // shown; the second plays tweens. For MY_STATUS the tween reversed depends on oldType, so
        // closing after INVITE plays InviteTween backwards.
        switch (_type)
        {
            case (int)POPUPTYPE.INVITE:
                SNSPanel.enabled = false;
                Invite.CreateinviteList();
                InvitePanel.enabled = true;
                break;
            case (int)POPUPTYPE.SNS_CONNECT:
                InvitePanel.enabled = false;
                SNS.UpdateSNSPopUp();
                SNSPanel.enabled = true;
                break;
        }

        switch (_type)
        {
            case (int)POPUPTYPE.INVITE:
                InviteTween.Play(true);
                MaskEnabled(true);
                break;
            case (int)POPUPTYPE.SNS_CONNECT:
                SNSTween.Play(true);
                MaskEnabled(true);
                break;
            case (int)POPUPTYPE.MY_STATUS:
                if (oldType == (int)POPUPTYPE.INVITE)
                {
                    InviteTween.Play(false);
                }
                else if (oldType == (int)POPUPTYPE.SNS_CONNECT)
                {
                    SNSTween.Play(false);
                }

                MaskEnabled(false);
                break;
        }

        // A value handled by neither switch, such as HORNOR, is still stored here, and the back
        // button then does nothing until MY_STATUS is passed.
        oldType = _type;
    }

    /// <summary>
    /// プロフィールデータの登録
    /// </summary>
    public void SetMyData()
    {
        //InitFlagをfalseに
        MyStatus_H.InitFlag = false;
        MyStatus_V.InitFlag = false;
        //データセット
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            // Only the layout matching the current aspect receives data; InitFlag stays false on
            // the other one.
            MyStatus_H.SetMyData();
        }
        else
        {
            MyStatus_V.SetMyData();
        }

    }

    public void SetMyStatusEnable()
    {
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            MyGameObject_H.SetActiveRecursively(true);
            MyGameObject_V.SetActiveRecursively(false);
        }
        else
        {
            MyGameObject_H.SetActiveRecursively(false);
            MyGameObject_V.SetActiveRecursively(true);
        }
    }

    public void SetMyResetData()
    {
        if (GoeSceneManager.Instance.ScreenAcpect == GoeSceneManager.SCREEN_ACPECT.HORIZONTAL)
        {
            MyStatus_H.ResetData();
        }
        else
        {
            MyStatus_V.ResetData();
        }
    }

    public void TapBackButton()
    {
        // Any of these three guards ends the call before the sound plays.
        if (GoePopUpManager.Instance.CheckDrawPopUp())
        {
            return;
        }

        if (SceneMove)
        {
            return;
        }

        if (oldType != (int)POPUPTYPE.MY_STATUS)
        {
            return;
        }
        GoeSoundManager2.Instance.PlayAssetSe("P_SE01_006", 1.0f, 1.0f);
        if (isResultPopUp)
        {
            TapOkButton();
        }
        else
        {
            StartCoroutine(ChangeScene());
            // Set just after the coroutine starts, so further presses during the fade cannot start
            // a second scene change.
            SceneMove = true;
        }
    }

    private IEnumerator ChangeScene()
    {
        // The scene is removed only after the blackout fade finishes.
        yield return StartCoroutine(GoeFadeSingleton.Instance.WaitBlackOut(GoeDynamicStatusManager.Instance.FadeTime));

        GoeSceneManager.Instance.RemoveScene();
    }

    public void MaskEnabled(bool flag)
    {
        // If either mask part is unassigned, the call does nothing.
        if (maskBoxCollider == null ||
            maskSlicedSprits == null)
        {
            return;
        }
        
        maskBoxCollider.enabled = flag;
        maskSlicedSprits.enabled = flag;
    }

    public void MaskSetPos(int z)
    {
        if (maskBoxCollider == null ||
            maskSlicedSprits == null)
        {
            return;
        }

        Vector3 pos = maskSlicedSprits.transform.localPosition;
        // Only depth changes; x and y keep their values.
        pos.z = z;
        maskSlicedSprits.transform.localPosition = pos;
    }

    public int GetOldType()
    {
        return oldType;
    }

    public void CloseSNSCheckPopUp()
    {
        // Starts the result sequence at category 1; the flag redirects the back button to
        // TapOkButton.
        isResultPopUp = true;
        NextResultType = 1;

        UpdateFriendResultList(NextResultType);
      
        SNSTween.Play(false);

        // Set directly rather than through TapPopUpButton, so the back button works again at once.
        oldType = (int)POPUPTYPE.MY_STATUS;
    }

    private void UpdateFriendResultList(int type)
    {
        if (isTwitter)
        {
            ResultTitleLabel.text = GoeDataTableManager.Instance.GetText(2014036);
        }
        else
        {
            ResultTitleLabel.text = GoeDataTableManager.Instance.GetText(2014037);
        }

        ArrayList result = null;
        if (isTwitter)
        {
            result = GoeUserStatusManager.Instance.GetOtherTwitterScreenName();
        }
        else
        {
            result = GoeUserStatusManager.Instance.GetFaceBookFriendName();
        }
        // Matched by index with result: list[cnt] holds the category of the friend named at
        // result[cnt].
        ArrayList list = GoeDynamicStatusManager.Instance.FriendResultList;

        int count = 0;
        string friendName = string.Empty;

        if (list != null)
        {
            for (int cnt = 0; cnt < list.Count; cnt++)
            {
                // Stops at the shorter list, so result is never indexed past its end.
                if (cnt >= result.Count)
                {
                    break;
                }

                if ((int)list[cnt] == type)
                {
                    // Each match adds the name inside an NGUI color span, then a text table string
                    // and a newline.
                    friendName += "[0a6eff]" + (string)result[cnt] + "[-]";
                    friendName += GoeDataTableManager.Instance.GetText(2014041);
                    friendName += "\n";
                    count++;
                }
            }

            // The body text id is offset by the category, e.g. type 2 reads 2014039.
            ResultLabel.text = GoeDataTableManager.Instance.GetText(2014037 + type);
        }

        if (count > 0)
        {
            ResultFriendLabel.text = friendName;
            ResultFriendTween.Play(true);
        }
        else
        {
            // Empty category: advance and recurse. Example: if categories 1 and 2 have no matches
            // and 3 has one, two recursive calls follow and category 3 is shown; if all are empty,
            // the mask is removed.
            NextResultType++;
            if (NextResultType <= 3)
            {
                UpdateFriendResultList(NextResultType);
            }
            else
            {
                EraseResultFriendTween();
            }
        }

        // Runs after every call, recursive ones included, and resets the list's position and clip
        // range.
        ListTransform.localPosition = new Vector3(0, 0, -100);
        ListPanel.clipRange = new Vector4(0, 60, 500,240);
    }

    private void EraseResultFriendTween()
    {
        isResultPopUp = false;
        MaskEnabled(false);
    }

    private void WaitResultFriendTween()
    {
        UpdateFriendResultList(NextResultType);
    }

    public void TapOkButton()
    {
        ResultFriendTween.Play(false);
        // Below 3 the next category follows; at 3 the sequence ends and the mask is removed.
        if (NextResultType < 3)
        {
            NextResultType++;
            
            // The next category is built 0.3 seconds after ResultFriendTween starts closing.
            Invoke("WaitResultFriendTween", 0.3f);
        }
        else
        {
            EraseResultFriendTween();
        }
    }
}
